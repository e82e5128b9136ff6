/*
 * Detects hits through a trigger circle collider that stays off from Awake until Enable. Init
 * stores the owner, layer mask and optional radius. Each trigger entry on a layer in the mask is
 * forwarded to the owner.
 */
using UnityEngine;

public class HitCollider : MonoBehaviour {
    private CircleCollider2D circleCollider;
    private IHitColliderPassthrough passthrough;
    private LayerMask hitMask;

    /*
        MonoBehaviour
    */
    public void Awake() {
        circleCollider = GetComponent<CircleCollider2D>();
        circleCollider.enabled = false;
    }

    /*
        Public methods
    */
    public void Init(IHitColliderPassthrough owner, LayerMask mask, float radius = -1) {
        passthrough = owner;
        hitMask = mask;
        
        // Any radius of 0 or below, such as the default -1, keeps the collider's existing radius.
        if (radius > 0f)
            circleCollider.radius = radius;
    }

    public void Enable() {
        circleCollider.enabled = true;
    }

    public void Disable() {
        circleCollider.enabled = false;
    }

    public void OnTriggerEnter2D(Collider2D collision) {
        if (hitMask.IsInLayerMask(collision.gameObject.layer))
            passthrough.OnHitColliderTriggerEnter2D(collision);
    }
}
