/*
 * Base for per-entity components: finds its Entity among its parents in Awake, and Hit is a no-op
 * hook that Entity calls before health changes.
 */
using UnityEngine;

public class EntityBehavior : MonoBehaviour {
    [HideInInspector] public Entity entity;

    /*
        MonoBehaviour
    */
    public virtual void Awake() {
        entity = GetComponentInParent<Entity>();
    }

    /*
        Public methods
    */
    public virtual void Hit(Entity source, DamageType type, int value) {

    }
}
