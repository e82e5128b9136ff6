/*
 * Switches an object between a present version and a past version. Each flip enables the
 * enabledPast behaviours and disables the enabledPresent ones (or the reverse), cross-fades the
 * two sprites, and raises OnTime with the new value. Awake sets the present state with restore on,
 * so the fades take zero time and no sound plays.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class BookTimeTarget : BookTarget
{
    public MonoBehaviour[] enabledPast;
    public MonoBehaviour[] enabledPresent;

    public tk2dSprite presentSprite;
    public tk2dSprite pastSprite;
    
    public event Action<bool> OnTime;
    public bool past { get; set; }
    
    public override void Awake()
    {
        base.Awake();
        GetComponent<ZoneObject>().bookTarget = GestureShape.Time;

        past = false;
        UpdateTimeState(true);
    }

    void UpdateTimeState(bool restore) 
    {
        foreach (MonoBehaviour mb in enabledPast)
            mb.enabled = past;
        foreach (MonoBehaviour mb in enabledPresent)
            mb.enabled = !past;
        if (!restore) 
            GM.S.PlayEffectOnce(GM.S.Lib.time);
        presentSprite.DOFade(!past ? 1 : 0, !restore ? 0.2f : 0);
        pastSprite.DOFade(!past ? 0 : 1, !restore ? 0.2f : 0);
    }

    public virtual void TimeManip() 
    {
        past = !past;
        UpdateTimeState(false);
        if (OnTime != null)
            OnTime(past);
    }
}
