/*
 * A boss enemy driven by the Enemy state machine. In Scanning it follows Steven's x along a fixed
 * patrol line and picks a drop, kick or smash attack. While it is not Idle, hits only add to the
 * rest timer, and when that timer passes restInterval it goes Idle. A bomb hit during Idle stuns
 * it, which splits it into pieces. The pieces report back through PieceDied and Fuse: killing one
 * piece while more than one remain makes the others fuse back, and killing the last one ends the
 * fight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class Boss_RubyFusion : Enemy
{
    private enum Attacks
    {
        Kick,
        Smash,
        Drop
    }

    [Header("Ruby Attributes")]
    public float patrolSpeed;

    public float restInterval;
    public float restDuration;

    public float slamAnimDelay;
    public AudioClip fuseSnd;
    public AudioClip unfuseSnd;

    public float smashInterval;
    public float smashHitDelay;
    public BoxCollider2D smashHitCollider;
    public SkeletonAnimation smashShockwaveUp;
    public SkeletonAnimation smashShockwaveDown;

    public Boss_RubyCore corePrefab;
    public float dropInterval;
    public float dropHitRadius;
    public float dropHitDelay;
    /// <summary>
    /// Taken from the waypoint with index 10 in Start; its children are the drop patterns.
    /// </summary>
    Transform dropPatternContainer;
    int dropPatternIndex;
    Boss_RubyDropPattern[] dropPatterns;
    /// <summary>
    /// A pool of 15 guides, one per drop position, reused on every drop attack.
    /// </summary>
    CircleGuide[] dropGuides;

    [Header("Ruby Sounds")]
    public AudioClip[] kickSnds;
    public AudioClip slamSnd;
    public AudioClip tiredSnd;
    Attacks attackType;

    [Header("Ruby Split")]
    public string[] rubyPieceNames;
    public Boss_RubyPiece rubyPiecePrefab;
    Boss_RubyPiece[] rubyPieces;
    /// <summary>
    /// Counts living pieces across splits; a piece that dies is not respawned on later splits.
    /// </summary>
    int remainingPieces;
    public bool SplitEnded { get; private set; }

    Vector3[] patrol;
    CharacterEntity steven;
    Activateable rubyDeathDialog;
    float dropTimer;
    float smashTimer;
    /// <summary>
    /// Grows with time and hits during Scanning, and leads to Idle once it passes restInterval.
    /// </summary>
    float scanUntilRestTimer;
    int fuseCount;
    float restTimer;

    public override void Awake()
    {
        base.Awake();
        BombSpawner.Spawners_Activated = true;
    }

    public override void Start()
    {
        base.Start();
        StopPathing();

        patrol = new Vector3[2];
        var patrolWaypoints = FindObjectsOfType<Boss_Waypoint>();
        foreach (var wp in patrolWaypoints)
        {
            // Index 10 marks the pattern container; every other waypoint index goes into patrol,
            // which only holds indices 0 and 1.
            if (wp.wpIndex == 10)
                dropPatternContainer = wp.transform;
            else
                patrol[wp.wpIndex] = wp.transform.position;
        }

        rubyDeathDialog = GameObject.Find("Boss_Ruby2_Dialog").GetComponent<Activateable>();

        rubyPieces = new Boss_RubyPiece[rubyPieceNames.Length];
        remainingPieces = rubyPieceNames.Length;


        dropPatterns = dropPatternContainer.GetComponentsInChildren<Boss_RubyDropPattern>();
        // A drop pattern can use at most 15 positions, because DropAttackRoutine takes one guide
        // from here for each position.
        dropGuides = new CircleGuide[15];
        for (int i = 0; i < dropGuides.Length; i++)
        {
            var dropGuide = Instantiate(hitGuidePrefab);
            dropGuide.Init(dropHitRadius, dropHitDelay, guideColor);
            dropGuides[i] = dropGuide;
        }
        // Detached so the patterns stay where they are in the world and no longer follow their
        // former parent.
        dropPatternContainer.SetParent(null);
    }

    protected override void StartAI()
    {
        steven = GM.C.Get(CharacterManager.Characters.Steven);
        fsm.ChangeState(States.Scanning);
    }

    protected override void Damage(Entity source, DamageType type, int dmg, bool soundOverride = false)
    {
        // While resting, only a bomb matters, and it leads to the split; all other damage is
        // ignored.
        if (fsm.State == States.Idle)
        {
            if (source is Bomb)
                fsm.ChangeState(States.Stunned);
        }
        else
        {
            // Hits never reach the base Damage here, so they only bring rest closer: a smash adds
            // a full second and any other hit adds 0.1.
            if (type == DamageType.Smash)
                scanUntilRestTimer++;
            else
                scanUntilRestTimer += 0.1f;

            InteractFlash();
        }
    }

    public IEnumerator Scanning_Enter()
    {
        dropTimer = dropInterval;
        PlayAnim("Walk", true);
        yield break;
    }

    public void Scanning_Update()
    {
        scanUntilRestTimer += Time.deltaTime;
        // Subtracting rather than zeroing keeps the overshoot. With restInterval 8 and the timer
        // at 8.5, 0.5 carries into the next cycle.
        if (scanUntilRestTimer > restInterval)
        {
            scanUntilRestTimer -= restInterval;
            fsm.ChangeState(States.Idle);
            return;
        }

        // Checks run in a fixed order: rest first, then drop, kick and smash, so a due drop wins
        // over a kick even when Steven is in range.
        dropTimer -= Time.deltaTime;
        if (dropTimer < 0)
        {
            attackType = Attacks.Drop;
            fsm.ChangeState(States.Attacking);
            return;
        }

        if (Vector3.Distance(pos, steven.pos) < hitRange)
        {
            attackType = Attacks.Kick;
            fsm.ChangeState(States.Attacking);
            return;
        }

        smashTimer -= Time.deltaTime;
        // Once below zero the timer keeps falling until Steven is within hitRange on x alone; y is
        // ignored because the shockwaves travel vertically.
        if (smashTimer < 0)
        {
            var stevenPos = steven.pos;
            if (Mathf.Abs(stevenPos.x - pos.x) < hitRange)
            {
                attackType = Attacks.Smash;
                fsm.ChangeState(States.Attacking);
                return;
            }
        }
    }

    public void Scanning_FixedUpdate()
    {
        // Stops moving when already under Steven on the patrol line.
        if (Mathf.Abs(pos.x - steven.pos.x) < 0.1f && Mathf.Abs(pos.y - patrol[0].y) < 0.1f)
            return;

        var nextPos = pos;
        // The target stays on patrol[0]'s height, with x clamped between the two patrol points.
        nextPos.x = Mathf.Clamp(steven.pos.x, patrol[0].x, patrol[1].x);
        nextPos.y = patrol[0].y;

        // Step limited to patrolSpeed per second; for example, at speed 4 and a 0.02 s step it
        // moves at most 0.08 units.
        var delta = (Vector2)Vector3.ClampMagnitude(nextPos - pos, patrolSpeed * Time.deltaTime);
        rb.MovePosition(rb.position + delta);
    }

    public void Scanning_Exit()
    {
        PlayAnim("Idle", true);
    }

    public override IEnumerator Attacking_Enter()
    {
        switch (attackType)
        {
            case Attacks.Kick:
                attackRoutine = StartCoroutine(KickAttackRoutine());
                break;
            case Attacks.Smash:
                attackRoutine = StartCoroutine(SmashAttackRoutine());
                break;
            case Attacks.Drop:
                attackRoutine = StartCoroutine(DropAttackRoutine());
                break;
        }
        yield break;
    }

    public override void Attacking_Update()
    {
        // Returns to Scanning once the attack routine has been cleared.
        if (attackRoutine == null)
            fsm.ChangeState(States.Scanning);
    }

    IEnumerator KickAttackRoutine()
    {
        // Captured before the wait so the knockback points away from where the kick started.
        var attackPos = pos;

        GM.S.PlayEffectOnce(kickSnds);
        PlayAnim(steven.pos.x < pos.x ? "KickLeft" : "KickRight");
        AddAnim("Idle", true);

        hitGuide.Play(attackPos);
        yield return new WaitForSeconds(hitDelay);

        var kickHits = Physics2D.OverlapCircleAll(pos, hitRange, hitMask);

        foreach (var kickHit in kickHits)
        {
            var entity = kickHit.GetComponent<Entity>();
            // Knockback has length hitRange and points from the kick's start toward the entity.
            if (entity != null) entity.Hit(this, DamageType.Smash, damage, (entity.pos - attackPos).normalized * hitRange);
        }

        yield return new WaitForSeconds(0.5f);

        AttackDone();
    }

    IEnumerator SmashAttackRoutine()
    {
        // Waiting the difference first makes the shockwave come exactly smashHitDelay after the
        // attack begins.
        yield return new WaitForSeconds(smashHitDelay - slamAnimDelay);
        GM.S.PlayEffectOnce(slamSnd);
        PlayAnim("Slam");
        AddAnim("Idle", true);

        yield return new WaitForSeconds(slamAnimDelay);
        smashShockwaveUp.state.SetAnimation(0, "Slam", false);
        smashShockwaveDown.state.SetAnimation(0, "Slam", false);
        smashShockwaveUp.transform.localPosition = Vector3.up * 0.2f;
        smashShockwaveDown.transform.localPosition = Vector3.down * 0.2f;
        smashShockwaveUp.transform.DOLocalMoveY(10, 0.3f).SetEase(Ease.Linear);
        smashShockwaveDown.transform.DOLocalMoveY(-10, 0.3f).SetEase(Ease.Linear);

        // The hit is tested 0.15 s in, halfway through the shockwaves' 0.3 s travel.
        yield return new WaitForSeconds(0.15f);

        var bounds = smashHitCollider.bounds;
        var smashHits = Physics2D.OverlapBoxAll(bounds.center, bounds.size, 0, hitMask);

        foreach (var smashHit in smashHits)
        {
            var entity = smashHit.GetComponent<Entity>();
            if (entity != null) entity.Hit(this, DamageType.Smash, damage);
        }

        yield return WaitForAnim();
        AttackDone();
        // The interval restarts only after the slam animation ends, so it is measured from the end
        // of the attack.
        smashTimer = smashInterval;
    }

    IEnumerator DropAttackRoutine()
    {
        GM.S.PlayEffectOnce(slamSnd);
        PlayAnim("Slam");
        AddAnim("Idle", true);

        yield return new WaitForSeconds(slamAnimDelay);

        // Cycles through the patterns in order, wrapping at the end.
        var pattern = dropPatterns[dropPatternIndex++ % dropPatterns.Length];
        var patternPos = pattern.transform.position;
        
        int guideIndex = 0;
        foreach (var dropOffset in pattern.dropPositions)
        {
            var fallDelay = Random.Range(-0.2f, 0.2f);
            var core = Instantiate(corePrefab);
            // Each core starts 10 units above its target and 10 units nearer in z, then falls onto
            // it.
            core.transform.position = patternPos + dropOffset + new Vector3(0, 10, -10);
            // The fall length subtracts the random delay. With dropHitDelay 1 and fallDelay 0.1,
            // the fall starts at 0.1, lasts 0.7 and lands at 0.8, before the damage check at 1. On
            // landing, the core's Death plays its break.
            core.transform.DOMove(patternPos + dropOffset, dropHitDelay - fallDelay - 0.2f).SetDelay(fallDelay).SetEase(Ease.InExpo).OnComplete(core.Death);
            dropGuides[guideIndex++].Play(patternPos + dropOffset);
        }

        yield return new WaitForSeconds(dropHitDelay);

        foreach (var dropOffset in pattern.dropPositions)
        {
            // Damage is tested at every drop position after the full delay, not at the moment each
            // core lands.
            var dropHits = Physics2D.OverlapCircleAll(patternPos + dropOffset, dropHitRadius, hitMask);

            foreach (var dropHit in dropHits)
            {
                var entity = dropHit.GetComponent<Entity>();
                if (entity != null) entity.Hit(this, DamageType.Default, damage);
            }
        }
        
        yield return new WaitForSeconds(0.5f);

        AttackDone();
    }
    
    /// <summary>
    /// Empty, so ordinary stuns do nothing; this boss is stunned only by a bomb during Idle.
    /// </summary>
    protected override void Stun(float stunTime) {}

    public override void Stunned_Enter()
    {
        // The body cannot be hit while split; Stunned_Exit turns it back on.
        col.enabled = false;
        StartCoroutine(SplitRoutine());
    }

    /// <summary>
    /// Empty, so Stunned never ends on its own; FuseRoutine leaves it by switching to Scanning.
    /// </summary>
    public override void Stunned_Update() {}

    public void Stunned_Exit()
    {
        col.enabled = true;
        r.enabled = true;
        // A zero drop timer makes the first action after re-fusing a drop attack.
        dropTimer = 0;
        scanUntilRestTimer = 0;
    }

    IEnumerator SplitRoutine()
    {
        SplitEnded = false;
        GM.S.PlayEffectOnce(unfuseSnd);
        // The fuse animation runs backwards and is frozen 0.4 s in, while the sprite shakes for
        // 1.6 s before the flash hides the boss.
        PlayAnim("Fuse", false, playbackBackwards: true);

        yield return new WaitForSeconds(0.4f);
        skAnim.state.TimeScale = 0;
        yield return spTransform.DOShakePosition(duration: 1.6f, strength: Vector2.one * 0.1f, vibrato: 25, randomness: 90, snapping: false, fadeOut: false).WaitForCompletion();
        GM.C.CamFlash();
        r.enabled = false;
        skAnim.state.TimeScale = 1;

        for (int i = 0; i < rubyPieceNames.Length; i++)
        {
            // An empty name marks a piece killed in an earlier split, so its slot stays null and
            // is skipped.
            if (rubyPieceNames[i] != string.Empty)
            {
                // The normalized random direction places each piece 2 units from the boss.
                var piece = Instantiate(rubyPiecePrefab, tr.position + (Vector3)Random.insideUnitCircle.normalized * 2, Quaternion.identity);
                piece.Init_RubyPiece(this, i);
                rubyPieces[i] = piece;
            }
            else
                rubyPieces[i] = null;
        }
    }

    public void PieceDied(int pieceIndex)
    {
        // Once fusion has started or the fight is over, further piece deaths are ignored.
        if (SplitEnded)
            return;

        rubyPieceNames[pieceIndex] = string.Empty;
        remainingPieces--;
        // More than one left: the survivors fuse back and fuseCount restarts. Exactly one left:
        // nothing happens until it too is killed, which reaches zero and ends the fight.
        if (remainingPieces > 1)
        {
            fuseCount = 0;
            SplitEnded = true;
            for (int i = 0; i < rubyPieces.Length; i++)
            {
                if (i != pieceIndex && rubyPieces[i] != null)
                    rubyPieces[i].FuseStart();
            }
        }
        else if (remainingPieces == 0)
        {
            SplitEnded = true;
            Death();
        }
    }

    public void Fuse()
    {
        fuseCount++;
        // Runs once every surviving piece has arrived; remainingPieces already excludes the piece
        // whose death began the fusion.
        if (fuseCount == remainingPieces)
            StartCoroutine(FuseRoutine());
    }

    IEnumerator FuseRoutine()
    {
        foreach (var piece in rubyPieces)
        {
            if (piece != null)
                piece.Fuse();
        }

        yield return new WaitForSeconds(0.2f);
        GM.S.PlayEffectOnce(fuseSnd);

        yield return new WaitForSeconds(1);
        GM.C.CamFlash();
        r.enabled = true;
        // Forward, undoing the split; reset, as the split left Fuse the current animation.
        PlayAnim("Fuse", false, true);
        yield return WaitForAnim();

        // Leaving Stunned here runs Stunned_Exit, which restores the collider and the renderer.
        fsm.ChangeState(States.Scanning);
    }

    public override void Death()
    {
        base.Death();
        // The dialog object is found by name in Start.
        rubyDeathDialog.Activate(true);
    }

    /// <summary>
    /// Empty, so this boss drops no pickups.
    /// </summary>
    protected override void DropPickups() {}

    #region idle

    public override void Idle_Enter()
    {
        base.Idle_Enter();
        GM.S.PlayEffectOnce(tiredSnd);
        PlayAnim("Stunned", true);
        // Rests for restDuration seconds, then Idle_Update sends it back to Scanning.
        restTimer = restDuration;
    }

    public void Idle_Update()
    {
        restTimer -= Time.deltaTime;
        if (restTimer < 0)
            fsm.ChangeState(States.Scanning);
    }

    public void Idle_Exit()
    {
        PlayAnim("Idle", true);
    }

    #endregion
}
