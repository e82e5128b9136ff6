/*
 * Runs a trap near the Fable boss that shows a looping circular gesture guide as a Vectrosity
 * line. Bubbling the trap raises a shield and hides the guide. A hit from the boss while shielded
 * pops the shield and restarts the guide, and a hit without the shield is passed on to the boss
 * through OnTrapHit. Hits from any other source are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Vectrosity;

public class Boss_Fable_Trap : Entity, IBubbleTarget
{
    private Boss_Fable fable;
    private bool shieldIntact;

    public AudioClip bubbleSnd;
    public AudioClip popSnd;

    public Color lineColor;
    private VectorLine line;
    private List<Vector3> waypoints;
    private const float drawSpeed = 20f;
    private Coroutine drawRoutine;
    private Tween drawTween;

    public void Start()
    {
        fable = FindObjectOfType<Boss_Fable>();

        // Initialize shield
        shieldIntact = false;
        spColor = Color.clear;

        // Init waypoints
        Vector3 origin = transform.position + new Vector3(-0.35f, -0.3f);
        Vector3 dist = Vector3.left * 3;
        Quaternion qAA = Quaternion.AngleAxis(10, Vector3.back);
        waypoints = new List<Vector3>(37);
        for (int i = 0; i <= 36; i++)
        {
            waypoints.Add(origin + dist);
            dist = qAA * dist;
        }

        // Init line
        line = new VectorLine("GestureAnimationLineFable", new List<Vector3>(), drawSpeed, LineType.Continuous);
        line.color = lineColor;
        line.joins = Joins.Weld;
        line.continuousTexture = true;
        line.textureScale = 2;
        line.endCap = "GestureLineCap";

        ShowGuide();
    }

    private void ShowGuide()
    {
        line.active = true;
        drawRoutine = StartCoroutine(DrawRoutine());
    }

    private void HideGuide()
    {
        // The tween drawing the tip runs apart from the routine, so it is killed with it.
        if (drawRoutine != null)
        {
            StopCoroutine(drawRoutine);
            drawTween.Kill();
        }
        drawRoutine = null;
        line.active = false;
    }

    private IEnumerator DrawRoutine()
    {
        // The last point is the moving tip, tweened along one chord and re-appended at each
        // waypoint. At 20 units per second, each 10-degree chord of about 0.52 units takes roughly
        // 0.026 seconds, so a lap lasts about a second before the pauses.
        while (true)
        {
            line.points3.Clear();
            line.points3.Add(waypoints[0]); // Place starting point
            line.points3.Add(waypoints[0]); // Place ending point
            line.Draw3DAuto(); // Create points array after adding start & end points
            for (int i = 1; i < waypoints.Count; i++)
            {
                int pointIndex = i; // Capture loop var for closure
                var t = drawTween = DOTween.To(() => line.points3[pointIndex], point => line.points3[pointIndex] = point,
                    waypoints[pointIndex], drawSpeed).SetSpeedBased().SetEase(Ease.Linear);
                // SetUpdate(true) and the realtime waits keep the guide animating even when
                // Time.timeScale is zero.
                yield return t.SetUpdate(true).WaitForCompletion();
                if (i < waypoints.Count - 1) line.points3.Add(waypoints[pointIndex]); // Add new point
            }

            // Delay before hiding
            yield return new WaitForSecondsRealtime(0.2f);

            // Finish up
            line.points3.Clear();
            line.StopDrawing3DAuto();
            yield return new WaitForSecondsRealtime(0.1f);
        }
    }

    protected override void Damage(Entity source, DamageType type, int dmg, bool soundOverride = false)
    {
        if (source != fable) return;

        if (shieldIntact)
        {
            GM.S.PlayEffectOnce(popSnd, 1);
            sp.color = Color.clear;
            shieldIntact = false;
            ShowGuide();
        }
        else
        {
            fable.OnTrapHit();
        }
    }

    public void Update()
    {
        // The line turns transparent while a gesture is being detected and gets its color back
        // afterwards.
        if (line.isAutoDrawing)
            line.color = GestureDetect.detectInProgress ? Color.clear : lineColor;
    }

    public override void Death()
    {
        base.Death();
        HideGuide();
    }

    public void OnDestroy()
    {
        // The guide's line and its drawing go with the trap, whether it dies or its scene unloads.
        HideGuide();
        VectorLine.Destroy(ref line);
    }

    public Vector3 BubblePos { get { return pos; } }

    public void BubbleTap()
    {
        return;
    }

    public void Bubble()
    {
        if (!shieldIntact)
        {
            GM.S.PlayEffectOnce(bubbleSnd, 1);
            sp.color = Color.white;
            shieldIntact = true;
            HideGuide();
        }
    }
}
