/*
 * Runs the Moth boss in two phases. In the Attacking phase, the pillar manager's pattern runs and
 * orbs are summoned on a timer. Fire damage moves it to the Scanning phase, which clears other
 * enemies, stops the pillars and holds the camera on the moth. After a flap, Scanning blows every
 * character downward for three seconds before attacking again. A hit that leaves health at zero is
 * resolved at the start of Scanning by poofing instead of flapping. Death stops the pillars, kills
 * all enemies and opens the moth's dialog.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class Boss_Moth : Enemy
{
    [Header("Moth Attributes")]
    public Enemy orbPrefab;
    public float spawnTime;
    public GameObject teleportEffectPrefab;
    [Header("Moth Sounds")]
    public AudioClip flapSnd;
    public AudioClip hitSnd;
    public AudioClip summonSnd;

    private float spawnTimer;
    private float windTimer;
    private Activateable mothDeathDialog;

    public override void Start()
    {
        base.Start();
        mothDeathDialog = GameObject.Find("Boss_Moth2_Dialog").GetComponent<Activateable>();
        // The first orb comes one second into the first attack rather than after a full spawnTime.
        spawnTimer = 1;
        PlayInterruptableEffect(flapSnd, true);
    }

    protected override void Damage(Entity source, DamageType type, int dmg, bool soundOverride = false)
    {
        // Fire-attribute damage
        if (type == DamageType.Fire)
        {
            // Only fire damage counts, and it removes exactly one point whatever dmg is; other
            // damage types have no effect at all.
            Health -= 1;
            GM.S.PlayEffectOnce(hitSnd, 1);
            PlayAnim("Hit", false);
            AddAnim("Idle", true);
            fsm.ChangeState(States.Scanning);
        }
    }

    public override void Death()
    {
        base.Death();
        Boss_Moth_PillarsManager.I.StopPattern();

        // KILL ALL ORBS
        var orbs = GM.Z.AllEnemies.ToArray();
        foreach (var orb in orbs) orb.Death();

        // Open dialogue after self destruction
        mothDeathDialog.Activate(true);
    }

    protected override void DropPickups()
    {
        return;
    }

    public override IEnumerator Attacking_Enter()
    {
        StopPathing();

        // Toggle attack patterns
        Boss_Moth_PillarsManager.I.StartPattern();
        yield break;
    }

    public override void Attacking_Update()
    {
        // Create first orb quickly
        spawnTimer -= Time.deltaTime;

        // Summon orb on timer
        if (spawnTimer < 0)
        {
            // After the first orb, a new one is started every spawnTime seconds. Each takes 0.82
            // seconds from the teleport effect to appearing.
            spawnTimer = spawnTime;
            StartCoroutine(SummonRoutine());
        }
    }

    private IEnumerator SummonRoutine()
    {
        var summonPos = pos + Vector3.down * 2;
        GM.S.PlayEffectOnce(GM.S.Lib.teleport, 1);
        Instantiate(teleportEffectPrefab, summonPos, Quaternion.identity);
        yield return new WaitForSeconds(0.82f);
        GM.S.PlayEffectOnce(summonSnd, 1);
        var e = Instantiate(orbPrefab, summonPos, Quaternion.identity);
        e.Spawn();
    }

    public IEnumerator Scanning_Enter()
    {
        // KILL ALL ORBS
        var orbs = GM.Z.AllEnemies.ToArray();
        foreach (var orb in orbs)
        {
            if (orb != this) orb.Death();
        }

        // Focus camera on moth
        var preState = GM.state;
        // The game state is Dialog while the camera follows the moth. It returns to preState only
        // on the poof path; otherwise RestoreCameraAfterFlapRoutine sets it to Game.
        GM.state = GM.GameState.Dialog;
        GM.C.CamFollow(transform);

        // Toggle attack patterns
        Boss_Moth_PillarsManager.I.StopPattern();
        yield return WaitForAnim();

        // If moth health is zero, don't scan
        if (Health <= 0)
        {
            GM.state = preState;
            Poofed_Enter();
            yield break;
        }

        GM.S.PlayEffectOnce(attackSnd, 1);
        PlayAnim("Flap", false);
        AddAnim("Idle", true);

        // Reset camera after flapping
        StartCoroutine(RestoreCameraAfterFlapRoutine());

        // The wind lasts three seconds, and the next attack's first orb comes one second in.
        windTimer = 3;
        spawnTimer = 1;
    }

    private IEnumerator RestoreCameraAfterFlapRoutine()
    {
        // Restore camera
        yield return new WaitForSeconds(0.5f);
        Boss_Moth_PillarsManager.I.windParticles.Play();
        yield return WaitForAnim();

        GM.state = GM.GameState.Game;
        GM.C.ResetCamFollow();
    }

    public void Scanning_Update()
    {
        windTimer -= Time.deltaTime;
        if (windTimer < 0)
        {
            fsm.ChangeState(States.Attacking);
            Boss_Moth_PillarsManager.I.windParticles.Stop();
        }
    }

    /// <summary>
    /// On each physics step of Scanning, every character's rigidbody is pushed down with a force of
    /// 200.
    /// </summary>
    public void Scanning_FixedUpdate()
    {
        var characters = GM.C.GetAll();
        foreach (var character in characters)
            character.col.attachedRigidbody.AddForce(Vector2.down * 200);
    }
}
