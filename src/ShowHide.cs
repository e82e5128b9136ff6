/*
 * Shows or hides its whole GameObject from an Activateable, and invert flips the mapping.
 */
using UnityEngine;

[RequireComponent(typeof(Activateable))]
public class ShowHide:MonoBehaviour
{
    public bool On
    {
        get { return activateable.activated; }
    }

    public bool invert;

    private Activateable activateable;

    public void Awake ()
    {
        activateable = GetComponent<Activateable>();
    }

    public void Start()
    {
        // Subscribed from Start to OnDestroy rather than from OnEnable to OnDisable, because the
        // handler deactivates this object and must still hear the event that shows it again.
        activateable.OnActivate += OnActivate;
    }

    public void OnDestroy()
    {
        activateable.OnActivate -= OnActivate;
    }

    private void OnActivate(bool activated, bool restore)
    {
        bool renderOn = activated != invert;

        // Activating first and deactivating last keeps the children active while
        // GetComponentsInChildren gathers their colliders.
        if (renderOn)
            gameObject.SetActive(true);

        foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
            Entity.UpdateAstarBounds(col, renderOn);

        if(!renderOn)
            gameObject.SetActive(false);
    }
}
