/*
 * Loads a named zone at a named entrance when its Activateable turns on, either at once with the
 * transition sound or after a teleport delay. Turning off does nothing.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Activateable))]
public class ZoneTrigger : Entity
{
    [Header("Zone Trigger Propreties")]
    public string zoneName;
    public string zoneEntrance;

    public bool teleport;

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
        if (activated)
        {
            if(teleport)
            {
                StartCoroutine(TeleportRoutine(zoneName, zoneEntrance));
            }
            else
            {
                GM.S.PlayEffectOnce(GM.S.Lib.transition);
                ZoneManager.LoadZone(zoneName, zoneEntrance);
            }
        }
    }

    private IEnumerator TeleportRoutine(string zone, string entrance)
    {
        // GM.C.TeleportAll(false) runs first and the zone loads 1.2 seconds later; WaitForSeconds
        // uses scaled time, so a zero time scale holds back the load.
        GM.C.TeleportAll(false);
        yield return new WaitForSeconds(1.2f);
        ZoneManager.LoadZone(zone, entrance);
    }
}
