/*
 * Holds an on/off state that can be saved under a named event and reports each change through
 * OnActivate. Start waits one frame in DelayedStart, reads any saved value, replays it with
 * restore set so listeners can sync to it, and only then marks the component initialized.
 */
using System;
using System.Collections;
using UnityEngine;

public class Activateable : EntityBehavior
{
    public string saveStateEvent;
    
    public event Action<bool, bool> OnActivate;
    public bool activated { get; set; }
    protected bool initialized;

    public virtual void Start() 
    {
        StartCoroutine(DelayedStart());
    }

    IEnumerator DelayedStart() 
    {
        // wait 1 frame to make sure GameState is loaded before loading activated state from it
        yield return 0;
        if (!string.IsNullOrEmpty(saveStateEvent))
            activated = GM.SG.GetEvent(saveStateEvent, activated);
        Activate(activated, true);
        initialized = true;
    }
    
    public void ActivateToggle() 
    {
        Activate(!activated);
    }

    public virtual void Activate(bool on, bool restore = false) 
    {
        // Because restore forces the event even when the state is unchanged, the first replay
        // always reaches the listeners.
        if (activated != on || restore) 
        {
            activated = on;
            if (OnActivate != null) OnActivate(activated, restore);

            if (!string.IsNullOrEmpty(saveStateEvent))
                GM.SG.SetEvent(saveStateEvent, activated);
        }
    }
}
