/*
 * Turns finished book gestures into puzzle actions on nearby targets, and keeps a camera color
 * blend ready for the illusion view. GestureDetect hands each started gesture over as an
 * enumerator, and a coroutine steps through it once per frame. A final sample whose glyph check
 * passes is routed by shape to a handler, and the illusion, sequence and time handlers find their
 * targets through FindBookTarget. Node change events separately turn the book shake cue on or off.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using ZE;

[RequireComponent(typeof(GestureDetect))]
public class BookManager : MonoBehaviour
{
    public static BookManager Instance;

    public LayerMask interactableMask;

    /// <summary>
    /// Built once in Start and paused; it is not auto-killed, so it can be played forward and
    /// rewound repeatedly.
    /// </summary>
    public Tween bookEffectTween;
    public void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        AmplifyColorEffect colorEffect = Camera.main.GetComponent<AmplifyColorEffect>();
        // Blends BlendAmount to 1 over 0.2 seconds, and SetUpdate(true) runs it on unscaled time,
        // so it still moves while the time scale is zero.
        bookEffectTween = DOTween.To(() => colorEffect.BlendAmount, (blendValue) => colorEffect.BlendAmount = blendValue, 1, 0.2f).SetAutoKill(false).SetUpdate(true);
        bookEffectTween.Pause();
        // Reaching the end sets the Illusion layer bit in the camera's culling mask, and rewinding
        // clears only that bit, leaving the other layers as they were.
        bookEffectTween.OnComplete(() => Camera.main.cullingMask |= 1 << LayerMask.NameToLayer("Illusion"));
        bookEffectTween.OnRewind(() => Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("Illusion")));

        GM.Z.OnNodeChange += OnNodeChange;
        GestureDetect.OnBookGestureStarted += StartProcessGesture;
    }

    public void OnDestroy()
    {
        if (GM.Z != null)
            GM.Z.OnNodeChange -= OnNodeChange;
        // The gesture event is static and outlives this component, so it is unsubscribed whether
        // or not GM.Z exists.
        GestureDetect.OnBookGestureStarted -= StartProcessGesture;
    }

    private void OnNodeChange(Node nextNode, NodeChange state)
    {
        if(state == NodeChange.Start) ZoneUI.I.BookShakeOff();
        else if(state == NodeChange.End) BookShakeCheck();
    }

    public void BookShakeCheck()
    {
        // Objects whose bookTarget is None are skipped, and with no current objects Any returns
        // false, so the shake turns off.
        if(GM.Z.CurrentNodeObjects.Any(zo => zo.bookTarget != GestureShape.None && GM.SG.GetEvent("Glyph_" + zo.bookTarget)))
            ZoneUI.I.BookShakeOn();
        else
            ZoneUI.I.BookShakeOff();
    }

    private void StartProcessGesture(IEnumerator<GestureData> gestureRoutine)
    {
        StartCoroutine(BookGestureInputRoutine(gestureRoutine));
    }

    private IEnumerator BookGestureInputRoutine(IEnumerator<GestureData> gestureRoutine)
    {
        // Runs until the gesture enumerator ends, one sample per frame. Null and non-final samples
        // pass untouched, and only a final sample with a passing glyph check acts.
        while(gestureRoutine.MoveNext())
        {
            GestureData gData = gestureRoutine.Current;

            if (gData != null && gData.final && GM.SG.GetEvent("Glyph_" + gData.shape))
            {
                switch (gData.shape)
                {
                    case GestureShape.Illusion:
                        IllusionManip(gData);
                        break;

                    case GestureShape.Sequence:
                        SequenceManip(gData);
                        break;

                    case GestureShape.Time:
                        TimeManip(gData);
                        break;

                    case GestureShape.Navigation:
                        QuickTravelUI.I.Show();
                        break;
                }
            }

            yield return 0;
        }
    }

    private void IllusionManip(GestureData gdata)
    {
        // Passing true lets an illusion target be found even when its entity is disabled.
        BookIllusionTarget illusionTarget = FindBookTarget<BookIllusionTarget>(gdata.origin, true);
        if(illusionTarget)
        {
            // In the tutorial, the gesture hint dialogs are destroyed when ZoneManager.nextZone is
            // the named zone.
            if(GM.tutorial)
            {
                if (ZoneManager.nextZone == "Zone_Abandoned_Ward")
                {
                    foreach (DialogGestureAnimation dialog in FindObjectsOfType<DialogGestureAnimation>())
                        Destroy(dialog.gameObject);

                }
            }

            illusionTarget.IllusionManip();
        }
    }

    private void SequenceManip(GestureData gdata)
    {
        // Needs gdata.points to hold at least four points, one per target in gesture order; the
        // search stops at the first point with no target.
        const int SEQ_COUNT = 4;
        bool valid = true;

        BookSequenceTarget[] seqTargets = new BookSequenceTarget[SEQ_COUNT];
        for (int i = 0; i < SEQ_COUNT && valid; i++)
        {
            seqTargets[i] = FindBookTarget<BookSequenceTarget>(gdata.points[i], false);
            if (!seqTargets[i])
                valid = false;
        }

        if(valid)
        {
            bool seqValid = true;
            // Accepts seq 0,1,2,3 in gesture order, or else the reverse. For targets with seq
            // 3,2,1,0 the forward check fails, then seqTargets[3] is compared with 0 down to
            // seqTargets[0] with 3, and it passes. One target hit twice repeats a value and fails
            // both checks.
            for(int i = 0; i < SEQ_COUNT; i++)
                seqValid = seqValid && (int)seqTargets[i].seq == i;

            if(!seqValid)
            {
                seqValid = true;
                for (int i = 0; i < SEQ_COUNT; i++)
                    seqValid = seqValid && (int)seqTargets[SEQ_COUNT - 1 - i].seq == i;
            }

            if(seqValid)
            {
                if(GM.tutorial)
                {
                    if(ZoneManager.nextZone == "Zone_Library_Nine")
                    {
                        foreach(DialogGestureAnimation dialog in FindObjectsOfType<DialogGestureAnimation>())
                            Destroy(dialog.gameObject);
                    }
                }

                GM.S.PlayEffectOnce(GM.S.Lib.bookSolved);

                foreach (BookSequenceTarget target in seqTargets)
                    target.ValidSequence();
            }
        }
    }

    private void TimeManip(GestureData gdata)
    {
        BookTimeTarget timeTarget = FindBookTarget<BookTimeTarget>(gdata.origin, false);
        if(timeTarget)
        {
            if (GM.tutorial)
            {
                if (ZoneManager.nextZone == "Zone_Kindergarten_Delta")
                {
                    foreach (DialogGestureAnimation dialog in FindObjectsOfType<DialogGestureAnimation>())
                        Destroy(dialog.gameObject);

                }
            }
            timeTarget.TimeManip();
        }
    }

    /// <summary>
    /// Looks in a 2-unit circle on interactableMask for enabled components of type T, whose entity
    /// must be enabled unless illusion is true. Returns the one with entity.pos nearest to center,
    /// or null. OrderBy is stable, so a distance tie goes to the earlier collider.
    /// </summary>
    private T FindBookTarget<T>(Vector3 center, bool illusion) where T : EntityBehavior
    {
        List<T> targets = new List<T>();
        Collider2D[] colliders = Physics2D.OverlapCircleAll(center, 2f, interactableMask);
        foreach (Collider2D col in colliders)
        {
            T target = col.GetComponent<T>();
            if (target != null && target.enabled)
            {
                if(illusion || target.entity.enabled)
                {
                    targets.Add(target);
                }
            }
        }

        if (targets.Count > 0)
        {
            return targets.OrderBy(t => Vector3.Distance(center, t.entity.pos)).First();
        }

        return null;
    }
}
