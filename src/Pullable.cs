/*
 * Passes a pull on to OnPull listeners and records under saveStateEvent that it happened. If the
 * saved event is already set, Start replays the pull one frame later with no source and restore
 * on, so listeners can restore the pulled state.
 */
using System;
using System.Collections;
using UnityEngine;

public class Pullable : EntityBehavior 
{
    public string saveStateEvent;
    public Transform pullPoint;
    public event Action<CharacterEntity, bool> OnPull;
    
    public void Start() 
    {
        if (!string.IsNullOrEmpty(saveStateEvent))
            StartCoroutine(DelayedStartRestore());
    }

    IEnumerator DelayedStartRestore() 
    {
        yield return 0;
        if (GM.SG.GetEvent(saveStateEvent, false))
            Pull(null, true);
    }
    
	public void Pull(CharacterEntity pullSource, bool restore) 
	{
        if (OnPull != null) OnPull(pullSource, restore);

        if (!string.IsNullOrEmpty(saveStateEvent))
            GM.SG.SetEvent(saveStateEvent, true);
	}
}
