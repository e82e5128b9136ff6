/*
 * Shows the plate pressed or raised according to its Activateable's state.
 */
using UnityEngine;

[RequireComponent(typeof(ActivateablePressure))]
public class PressurePlate : EntityInteractable
{
    public bool On
    {
        get { return activateable.activated; }
    }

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
        // The sprite changes only when OnActivate fires, restore or not; nothing sets it on
        // enable.
        UpdateSprite();
    }

    private void UpdateSprite()
    {
        sp.SetSprite(On ? "interactable_pressure_plate_down" : "interactable_pressure_plate_up");
    }
}
