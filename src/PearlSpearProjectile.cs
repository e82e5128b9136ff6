/*
 * A spear body that forwards every trigger contact, together with its current element, to the
 * callback given in Launch. Launch resets the element and animation to Default on each throw, and
 * Imbue switches both until the next Launch.
 */
using UnityEngine;

public class PearlSpearProjectile : MonoBehaviour
{
    System.Action<Collider2D, DamageType> spearHitCallback;
    Spine.Unity.SkeletonAnimation skAnim;

    public DamageType element {get; private set;}

    public void Awake () {
        skAnim = GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
    }

    public void Launch (Vector3 startPos, Vector3 direction, System.Action<Collider2D, DamageType> callback) {
        transform.position = startPos;
        transform.rotation = Quaternion.FromToRotation(Vector3.right, direction);

        element = DamageType.Default;
        skAnim.state.SetAnimation(0, "Default", true);

        spearHitCallback = callback;
    }

    public void OnTriggerEnter2D (Collider2D coll) {
        // Launch must run before any contact, because the callback is only assigned there.
        spearHitCallback(coll, element);
    }

    public void Imbue (DamageType imbueElement) {
        element = imbueElement;
        skAnim.state.SetAnimation(0, "Imbued", true);
    }
}
