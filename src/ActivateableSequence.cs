/*
 * Adds nothing to Activateable and behaves just like the base component.
 */
using UnityEngine;

public class ActivateableSequence : Activateable 
{

}
