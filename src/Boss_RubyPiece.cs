/*
 * A piece spawned by the fusion boss's split. It never attacks; it runs between random points in
 * the current zone node. When poofed, it tells the fusion it died, unless fusion has already
 * begun, in which case it joins in instead. FuseStart moves it to Idle, where it walks to the
 * fusion body and calls the fusion's Fuse. The fusion then calls each piece's Fuse, which plays
 * the fuse animation, fades the piece out and kills it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Boss_RubyPiece : Enemy
{
    Boss_RubyFusion parentFusion;
    int pieceIndex;
    string pieceName;
    bool fuseStarted;
    bool readyToFuse;

    /// <summary>
    /// The piece's name is read from the fusion's list at this index and used as the skeleton skin.
    /// </summary>
    public void Init_RubyPiece(Boss_RubyFusion fusion, int rubyIndex)
    {
        pieceIndex = rubyIndex;
        pieceName = fusion.rubyPieceNames[rubyIndex];
        parentFusion = fusion;
        skAnim.skeleton.SetSkin(pieceName);
    }

    public override void Start()
    {
        base.Start();
        // Pieces move three times faster than the base pathing speed.
        pathing.speed *= 3;
        pathing.allowPartial = true;
        NewRunTarget();
        fsm.ChangeState(States.Scanning);
    }

    public override void Poofed_Enter()
    {
        // After the split has ended, a defeated piece does not die; it heads back to fuse instead.
        if (parentFusion.SplitEnded)
            FuseStart();
        else
        {
            parentFusion.PieceDied(pieceIndex);
            base.Poofed_Enter();
        }
    }

    protected override void DropPickups() {}

    public override IEnumerator Attacking_Enter()
    {
        // Any switch to Attacking goes straight back to Scanning, so pieces never attack.
        fsm.ChangeState(States.Scanning);
        yield break;
    }

    public IEnumerator Scanning_Enter()
    {
        pathing.canMove = pathing.canSearch = true;
        PlayAnim("Walk", true);
        yield break;
    }

    public void Scanning_Update()
    {
        if (pathing.OnLastWaypoint)
            NewRunTarget();
    }

    public void Scanning_Exit()
    {
        PlayAnim("Idle", true);
    }

    void NewRunTarget()
    {
        if (fuseStarted)
        {
            // FuseStart returns early while the flag is set, so the flag is cleared first to let
            // it run again.
            fuseStarted = false;
            FuseStart();
        }
        else
        {
            var rect = GM.Z.CurrentNode.NodeRect;
            // Picks a random point inside the current node's rectangle.
            pathing.TargetPos = new Vector3(Random.Range(rect.xMin, rect.xMax), Random.Range(rect.yMin, rect.yMax));
        }
    }

    public void FuseStart()
    {
        // Guards against repeated calls from the fusion and from Poofed_Enter, so fusion starts
        // only once.
        if (fuseStarted) return;
        fuseStarted = true;
        fsm.ChangeState(States.Idle);
        readyToFuse = false;
        StopPathing();
        // The piece cannot be hit while it walks back.
        col.enabled = false;
        PlayAnim("Walk", true);
    }

    #region idle

    /// <summary>
    /// Empty, so entering Idle does none of the base idle work.
    /// </summary>
    public override void Idle_Enter() {}

    public void Idle_FixedUpdate()
    {
        if (!readyToFuse)
        {
            var diff = (Vector2)(parentFusion.pos - pos);
            if (diff.magnitude > 0.5f)
            {
                // The step is capped at the remaining distance so the piece does not overshoot the
                // fusion.
                rb.MovePosition(rb.position + Vector2.ClampMagnitude(diff.normalized * Time.deltaTime * pathing.speed, diff.magnitude));

                Facing = diff.normalized;
            }
            else if (!readyToFuse)
            {
                // Set before reporting so the piece stops moving and calls the fusion's Fuse only
                // once.
                readyToFuse = true;
                PlayAnim("Idle", true);
                parentFusion.Fuse();
            }
        }
    }

    #endregion

    public void Fuse()
    {
        StartCoroutine(FuseRoutine());
    }

    IEnumerator FuseRoutine()
    {
        PlayAnim("Fuse");
        yield return WaitForAnim();
        yield return this.DOFade(0, 0.2f).SetEase(Ease.Linear).WaitForCompletion();
        // Dies only after the fuse animation and a 0.2 s fade have finished.
        Death();
    }

}
