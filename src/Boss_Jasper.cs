/*
 * Drives the Jasper boss through a state machine that alternates a spin attack along numbered
 * waypoints with a volley of thrown blocks. It switches to a stomp whenever Steven or the standing
 * block comes close. A scan with no throws left picks a random spin pattern and refills the throw
 * count, and later scans walk to the first waypoint and throw. The last block of a volley lands
 * beside Jasper and stays. Spinning into that block ends the attack and leaves Jasper resting in
 * Idle, the only state where damage lands. Death opens a dialog and drops nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class Boss_Jasper : Enemy, IHitColliderPassthrough
{
    [Header("Jasper Attributes")]
    public float restDuration;
    [Header("Jasper Sounds")]
    public AudioClip stunSnd;
    public AudioClip spinSnd;
    public AudioClip throwSnd;
    public AudioClip[] impactSnds;
    [Header("Stomp Attributes")]
    public SkeletonAnimation smashAoEPrefab;
    private SkeletonAnimation smashAoE;
    [Header("Throw Attributes")]
    public Throwable blockPrefab;
    public int numThrows;
    public Transform pickupParent;
    public float throwHitRadius;
    public float throwHitDelay;
    /// <summary>
    /// Extra seconds of fall, and of guide warning, given to the block that stays on the field.
    /// </summary>
    private const float lastThrowDelay = 1;
    /// <summary>
    /// One guide per normal throw, indexed by how many throws of the volley have already been made.
    /// </summary>
    private CircleGuide[] throwGuides;
    private CircleGuide lastThrowGuide;
    [Header("Spin Attributes")]
    public LayerMask obstacleMask;
    public HitCollider hitCollider;
    public float spinSpeed;
    public float spinWindup;
    public SpinPattern[] spinPatterns;

    /// <summary>
    /// Throws left in the current volley; zero makes the next scan choose a spin instead.
    /// </summary>
    private int throwCount = 0;
    /// <summary>
    /// The block left standing by a volley, or null. Jasper stomps when near it, and a spin that
    /// strikes it ends the attack.
    /// </summary>
    private Throwable blockActive;
    private int spinCount = 0;
    private int spinPattern = 0;
    /// <summary>
    /// Waypoint positions in wpIndex order. Spin patterns number them from 1, and the first one is
    /// also where throws are made.
    /// </summary>
    private Vector3[] spinWaypoints;
    private Attacks attackType;
    private Steven steven;
    private Activateable jasperDeathDialog;

    private Tween spinTween;
    /// <summary>
    /// Counts down the rest in Idle; Stunned_Update reads it to choose the state after a stun.
    /// </summary>
    private float restTimer;

    public override void Awake()
    {
        base.Awake();

        // Create smash sprite
        smashAoE = Instantiate(smashAoEPrefab);
        smashAoE.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        // Advances the smash animation state by ten seconds before its first use.
        smashAoE.state.Update(10);
    }

    public override void Start()
    {
        base.Start();
        pathing.allowPartial = true;
        jasperDeathDialog = GameObject.Find("Boss_Jasper2_Dialog").GetComponent<Activateable>();

        // Jasper is faster
        pathing.speed *= 4;

        // Init waypoints
        var waypoints = FindObjectsOfType<Boss_Waypoint>();
        // Sorting by wpIndex makes the array order match the 1-based numbers in spin patterns,
        // whatever order FindObjectsOfType returns.
        spinWaypoints = waypoints.OrderBy(wp => wp.wpIndex).Select(wp => wp.transform.position).ToArray();

        // Init hit collider
        hitCollider.Init(this, hitMask);

        // init throw indicators
        throwGuides = new CircleGuide[numThrows];
        for (int i = 0; i < throwGuides.Length; i++)
        {
            throwGuides[i] = Instantiate(hitGuidePrefab);
            throwGuides[i].Init(throwHitRadius, throwHitDelay, guideColor);
        }

        // The kept block gets its own guide, whose delay includes lastThrowDelay to match its
        // longer fall.
        lastThrowGuide = Instantiate(hitGuidePrefab);
        lastThrowGuide.Init(throwHitRadius, throwHitDelay + lastThrowDelay, guideColor);
    }

    protected override void StartAI()
    {
        fsm.ChangeState(States.Scanning);
    }

    protected override void Damage(Entity source, DamageType type, int dmg, bool soundOverride = false)
    {
        // Damage counts only while Jasper rests in Idle. In every other state the hit is dropped
        // entirely, including the flash and sound.
        if (fsm.State == States.Idle)
        {
            Health -= dmg;

            if (Health <= 0)
            {
                Health = 0;
                fsm.ChangeState(States.Poofed);
            }
            else
            {
                InteractFlash();
                if (!soundOverride) GM.S.PlayEffectOnce(GM.S.Lib.hit, 1);
                // A zero-damage hit still flashes and sounds but does not replay the hit
                // animation.
                if (dmg > 0)
                {
                    PlayAnim("Hit", false, true);
                    AddAnim("Stun", true);
                }
            }
        }
    }

    private bool CheckStomp()
    {
        // The block check uses a range 0.3 units shorter than the one used for Steven.
        if (Vector3.Distance(pos, steven.pos) < hitRange
            || (blockActive != null && Vector3.Distance(pos, blockActive.transform.position) < hitRange - 0.3f))
        {
            attackType = Attacks.Stomp;
            fsm.ChangeState(States.Attacking);
            return true;
        }

        return false;
    }

    public override void Move_Update()
    {
        if (CheckStomp()) return;

        if (moveComplete)
            fsm.ChangeState(States.Scanning);
        else
            MoveAnimation();
    }

    public void Scanning_Enter()
    {
        steven = (Steven)GM.C.Get(CharacterManager.Characters.Steven);
        PlayAnim("Idle", true);
    }

    public void Scanning_Update()
    {
        // Attack if fully charged
        if (throwCount > 0)
        {
            // Move to attack position
            if (Vector3.Distance(pos, spinWaypoints[0]) > hitRange)
            {
                if (CheckStomp()) return;
                Move(spinWaypoints[0]);
            }
            else
            {
                attackType = Attacks.Throw;
                fsm.ChangeState(States.Attacking);
            }
        }
        else
        {
            // Refilling the throw count here makes spins and volleys alternate, with stomps
            // possible in between. For example, with numThrows of 3, one spin is followed by a
            // volley of three blocks, then another spin.
            attackType = Attacks.Spin;
            spinPattern = UnityEngine.Random.Range(0, spinPatterns.Length);
            throwCount = numThrows;
            fsm.ChangeState(States.Attacking);
        }
    }

    public override IEnumerator Attacking_Enter()
    {
        StopPathing();
        PlayAnim("Idle", true);

        switch (attackType)
        {
            case Attacks.Stomp:
                attackRoutine = StartCoroutine(StompAttackRoutine());
                break;
            case Attacks.Throw:
                attackRoutine = StartCoroutine(ThrowAttackRoutine());
                break;
            case Attacks.Spin:
                attackRoutine = StartCoroutine(SpinAttackRoutine());
                break;
        }

        yield break;
    }

    public override void Attacking_Update()
    {
        // Null when routine is finished
        if (attackRoutine == null)
            fsm.ChangeState(States.Scanning);
    }

    private IEnumerator StompAttackRoutine()
    {
        // Start attack animation
        var attackPos = pos;
        PlayAnim("Groundpound", false);
        AddAnim("Idle", true);
        hitGuide.Play(attackPos);
        yield return new WaitForSeconds(0.2f);

        // Play attack sound
        GM.S.PlayEffectOnce(attackSnd, 1);
        // Together with the 0.2 seconds above, the damage lands hitDelay seconds after the stomp
        // starts.
        yield return new WaitForSeconds(hitDelay - 0.2f);

        // Attack after delay
        var stompHits = Physics2D.OverlapCircleAll(pos, hitRange, hitMask);
        foreach (var hit in stompHits)
        {
            var entity = hit.GetComponent<Entity>();
            if (entity != null)
                entity.Hit(this, DamageType.Smash, damage, (entity.pos - attackPos).normalized * hitRange);
        }

        // Knock off block
        if (blockActive != null && Vector3.Distance(pos, blockActive.entity.pos) < hitRange)
        {
            blockActive.entity.Death();
        }

        // Animate smash sprite
        smashAoE.transform.position = pos;
        smashAoE.state.SetAnimation(0, "Slam", false);
        smashAoE.Update(0.01f);

        // Shake Camera
        GM.Z.ScreenShake(0.2f);

        // Result
        yield return new WaitForSeconds(0.5f);
        AttackDone();
    }

    private IEnumerator ThrowAttackRoutine()
    {
        // Each pass waits 1.1 seconds before the drop starts. The drop is a tween that is not
        // awaited, so the next throw begins while the previous block is still falling.
        while (throwCount > 0)
        {
            // Play face animation
            Facing = Vector3.left;
            PlayAnim("Throw", false, true);
            GM.S.PlayEffectOnce(throwSnd, 1);

            // Throw after delay
            yield return new WaitForSeconds(0.1f);
            var block = Instantiate(blockPrefab);
            // The collider stays off while the block is carried and while it falls, so the block
            // only hits on landing.
            var bcol = (BoxCollider2D)block.entity.col;
            bcol.enabled = false;
            block.entity.transform.SetParent(pickupParent, false);
            block.entity.transform.localPosition = Vector3.back * 0.01f;
            block.entity.spTransform.localRotation = Quaternion.identity;
            yield return new WaitForSeconds(0.15f);

            // Stop face animation
            Facing = Vector3.right;
            yield return new WaitForSeconds(0.35f);
            block.entity.ResetParent();
            block.entity.ResetRotation();

            yield return block.transform.DOBlendableMoveBy(new Vector3(0, 10, -10), 0.5f).WaitForCompletion();

            // Only the final throw keeps its block, and only when no block is already standing;
            // that block drops on Jasper's own position instead of on Steven. lastBlock is a fresh
            // local on each pass, so each landing callback sees its own value.
            bool lastBlock = (throwCount == 1) && (blockActive == null);
            var targetPos = (!lastBlock ? steven.pos : pos);

            block.transform.position = targetPos + new Vector3(0, 10, -10);
            if (lastBlock) lastThrowGuide.Play(targetPos);
            else throwGuides[numThrows - throwCount].Play(targetPos);

            // The fall time matches the guide's delay: throwHitDelay, plus lastThrowDelay for the
            // kept block.
            block.transform.DOMove(targetPos, throwHitDelay + (!lastBlock ? 0 : lastThrowDelay))
                .SetEase(Ease.InQuad)
                .OnComplete(
                    () =>
                    {
                        // Reenable collider
                        bcol.enabled = true;

                        // Hit everything it's landed on
                        var hitCols = Physics2D.OverlapBoxAll(bcol.bounds.center, bcol.bounds.size*1.5f, 0, hitMask);
                        foreach (var col in hitCols)
                        {
                            var ent = col.GetComponent<CharacterEntity>();
                            if (ent != null)
                                ent.Hit(this, DamageType.Default, damage);
                        }

                        // Play impact sound
                        GM.S.PlayEffectOnce(impactSnds, 1);

                        // Destroy block or mark as active
                        if (lastBlock)
                        {
                            Entity.UpdateAstarBounds(bcol, true);
                            blockActive = block;
                        }
                        else
                        {
                            bcol.enabled = false;
                            block.entity.Death();
                        }
                    });

            // The count drops as soon as the fall is started, without waiting for the landing.
            throwCount--;
        }

        // Inactive
        yield return new WaitForSeconds(0.5f);
        AttackDone();
    }

    private IEnumerator SpinAttackRoutine()
    {
        // Pattern entries are 1-based waypoint numbers; an entry of 1 means spinWaypoints[0].
        var pattern = spinPatterns[spinPattern].pattern;

        // Attack only routine
        spinCount = 0;
        GM.S.PlayEffectOnce(attackSnd, 1);
        yield return StartCoroutine(SpinStart());

        // Start loop
        PlayInterruptableEffect(spinSnd, true, 1);
        while (spinCount < pattern.Length)
        {
            // Move to next position
            var wp = spinWaypoints[pattern[spinCount] - 1];
            spinCount++;
            // A waypoint already within radius of Jasper is skipped with no dash and no pause, but
            // it still counts as a step.
            if (Vector3.Distance(pos, wp) > radius)
            {
                // Attack position
                yield return StartCoroutine(SpinRoutine(wp));

                // Froze during attack
                PlayAnim("Spindash", false, true);
                skAnim.state.Update(1.5f);
                yield return new WaitForSeconds(0.2f);
            }
        }

        // Stop loop
        SpinEnd();
        InterruptEffect();

        // End attack only
        yield return new WaitForSeconds(0.5f);
        AttackDone();
    }

    private IEnumerator SpinStart()
    {
        PlayAnim("Spindash", false);
        yield return new WaitForSeconds(spinWindup);

        // Hit Steven if he's already in range
        var attackHits = Physics2D.OverlapCircleAll(pos, hitRange, hitMask);
        foreach (var c in attackHits)
        {
            OnHitColliderTriggerEnter2D(c);
        }

        // Let spin be interruptable afterward
        hitCollider.Enable();
    }

    private IEnumerator SpinRoutine(Vector3 attackPos)
    {
        // Start attack animation
        var attackDir = attackPos - pos;
        Facing = attackDir;

        // Account for obstacles
        Throwable hitBlock = null;
        // A circle cast of Jasper's radius along the path stops the dash at the first obstacle.
        // Only a Throwable obstacle ends the attack; any other one just shortens the dash.
        RaycastHit2D hit = Physics2D.CircleCast(pos, radius, attackDir, attackDir.magnitude, obstacleMask);
        if (hit.collider != null)
        {
            attackPos = hit.centroid;
            hitBlock = hit.collider.GetComponent<Throwable>();
        }

        // The tween is speed-based, so the dash takes distance divided by spinSpeed seconds.
        spinTween = transform.DOMove(attackPos, spinSpeed).SetSpeedBased().SetEase(Ease.Linear);
        yield return spinTween.WaitForCompletion();
        spinTween = null;

        // Jasper waits one physics step after arriving before acting on a struck block.
        yield return new WaitForFixedUpdate();

        if (hitBlock != null)
        {
            // Force end of attack
            spinCount = 100;
            AttackInterrupted();
            AttackDone();

            // Stop effects
            SpinEnd();
            GM.S.PlayEffectOnce(impactSnds, 1);

            // Hit block
            hitBlock.entity.Death();
            blockActive = null;
            // Striking the block is the only path into Idle shown here. Clearing blockActive lets
            // the next volley leave a new block.
            fsm.ChangeState(States.Idle);
        }
    }

    private void SpinEnd()
    {
        PlayAnim("Idle", true);
        hitCollider.Disable();
    }

    /// <summary>
    /// Called by the hit collider during a spin, and directly by SpinStart for whatever is already
    /// in range; any Entity reached takes the default damage.
    /// </summary>
    public void OnHitColliderTriggerEnter2D(Collider2D collision)
    {
        var hitEntity = collision.GetComponent<Entity>();
        if (hitEntity != null)
            hitEntity.Hit(this, DamageType.Default, damage);
    }

    public override void Stunned_Update()
    {
        stunTimer -= Time.deltaTime;

        // Determine state by attack or not
        if (stunTimer < 0)
        {
            // If restTimer is already below zero when a stun ends, Jasper goes straight back to
            // Attacking with the last chosen attack. Otherwise it returns to Idle, whose entry
            // restarts the full rest.
            if (restTimer < 0)
            {
                fsm.ChangeState(States.Attacking);
            }
            else
            {
                fsm.ChangeState(States.Idle);
            }
        }
    }

    public override void Idle_Enter()
    {
        base.Idle_Enter();
        GM.S.PlayEffectOnce(stunSnd, 1);
        PlayAnim("Stun", true);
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

    public override void Death()
    {
        base.Death();

        // Open dialogue
        jasperDeathDialog.Activate(true);
    }

    /// <summary>
    /// Overridden empty so Jasper leaves no pickups.
    /// </summary>
    protected override void DropPickups()
    {
        return;
    }

    [Serializable]
    public class SpinPattern
    {
        public int[] pattern;

        public SpinPattern(int[] pattern)
        {
            this.pattern = pattern;
        }
    }

    private enum Attacks
    {
        Throw,
        Spin,
        Stomp
    }
}
