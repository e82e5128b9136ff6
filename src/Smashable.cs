/*
 * Kills its entity when hit with Smash damage and records this under saveStateEvent. If the saved
 * event is set, Start smashes it again one frame later with a null source and death effects off,
 * so an object smashed earlier disappears quietly.
 */
using System.Collections;

public class Smashable : EntityBehavior 
{
    public string saveStateEvent;
    
    public void Start()
    {
        if (!string.IsNullOrEmpty(saveStateEvent))
            StartCoroutine(DelayedStartRestore());
    }
    
    IEnumerator DelayedStartRestore() 
    {
        yield return 0;
        if (GM.SG.GetEvent(saveStateEvent, false)) 
        {
            entity.deathEffectsEnabled = false;
            Hit (null, DamageType.Smash, 0);
        }
    }

    public override void Hit(Entity source, DamageType type, int value)
    {
        if (type == DamageType.Smash) 
        {
            entity.Death();
            if (!string.IsNullOrEmpty(saveStateEvent))
                GM.SG.SetEvent(saveStateEvent, true);
        }
    }
}
