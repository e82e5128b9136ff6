/*
 * Shows the open portal object while its Activateable is on and hides it when off, passing that
 * object's collider and the state to UpdateAstarBounds; portalOpen needs a Collider2D.
 */
using UnityEngine;

[RequireComponent(typeof(Activateable))]
public class Portal : EntityInteractable
{
    public GameObject portalOpen;

    private Activateable activateable;

    public override void Awake()
    {
        base.Awake();
        activateable = GetComponent<Activateable>();
    }

    public void OnEnable()
    {
        activateable.OnActivate += OnActivate;
    }

    public void OnDisable()
    {
        activateable.OnActivate -= OnActivate;
    }

    private void OnActivate(bool activated, bool restore)
    {
        portalOpen.SetActive(activated);
        UpdateAstarBounds(portalOpen.GetComponent<Collider2D>(), activated);
    }
}
