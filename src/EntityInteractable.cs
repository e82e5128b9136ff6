/*
 * Adds nothing to Entity; all its behaviour comes from Entity.
 */
using UnityEngine;

public class EntityInteractable : Entity {
}
