/*
 * Empty base type shared by the book gesture targets; it adds nothing to EntityBehavior.
 */
using UnityEngine;

public class BookTarget : EntityBehavior 
{
    
}
