/*
 * Shows the activatedBeam object while the Activateable component is activated, and plays the
 * checkpoint effect only for live activations, not ones restored from saved state. Awake caches
 * the component before OnEnable subscribes to its OnActivate event.
 */
using UnityEngine;
using UnityEngine.Events;


[RequireComponent(typeof(ActivateableInteract))]
public class Beacon : EntityInteractable
{
    [Header("Beacon Properties")]
    public GameObject activatedBeam;

    private Activateable activateable;

    public override void Awake()
    {
        base.Awake();
        activateable = GetComponent<Activateable>();
        if (string.IsNullOrEmpty(activateable.saveStateEvent))
        {
            Debug.LogError("Beacon has no save state.", this);
        }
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
        // When restore is true the state comes from saved data, so the beam is updated without
        // playing the effect.
        if (!restore)
            GM.S.PlayEffectOnce(GM.S.Lib.checkpoint, 1f);

        UpdateSprite();
    }

    private void UpdateSprite()
    {
        activatedBeam.SetActive(activateable.activated);
    }
}
