using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
    // The enemy's state machine state (the state the game code keeps in its protected fsm).
    public static Enemy.States State(Enemy e)
    {
        var fsm = typeof(Enemy).GetField("fsm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(e);
        return (Enemy.States)fsm.GetType().GetProperty("State").GetValue(fsm);
    }

    public static T Find<T>(string name) where T : Component
    {
        return Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    static CharacterEntity Steven { get { return GM.C.Get(CharacterManager.Characters.Steven); } }

    [Fact]
    public void EnemyGoesAroundTheWallAttacksAndIsBeatenByBubblingItsGem()
    {
        EnterZone("Zone_Enemies");
        var e = Find<Enemy>("Enemy");
        var clear = Object.FindObjectOfType<ActivateableClearEnemies>();
        Assert.True(GM.Z.InCombat);

        // It starts behind the wall (x 7.5 to 8.5, y 2 to 7) and reaches Steven on the other side, passing around it.
        float maxY = 0, minY = 9;
        Assert.True(RunUntil(() => { maxY = Mathf.Max(maxY, e.pos.y); minY = Mathf.Min(minY, e.pos.y); return Steven.Health < Steven.maxHealth; }, 20f));
        Assert.True(maxY > 7f || minY < 2f);
        Assert.True(e.pos.x < 7.5f);
        Assert.False(clear.activated);
        // The walker led by PathingAILerp has gone around the wall to its target too.
        Assert.True(Vector3.Distance(GameObject.Find("Walker").transform.position, GameObject.Find("WalkerTarget").transform.position) < 0.1f);

        // Bubbled, the gem waits past its revive time; collected, the enemy's sound sources leave SoundManager's loop list.
        var loops = (List<AudioSource>)typeof(SoundManager).GetField("effectLoopSrcs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GM.S);
        var sources = e.GetComponents<AudioSource>();
        e.Hit(Steven, DamageType.Default, 2);
        Assert.Equal(Enemy.States.Poofed, State(e));
        Assert.True(GM.Z.InCombat);
        e.Bubble();
        Commands.Wait(7f);
        Assert.Equal(Enemy.States.Poofed, State(e));
        e.BubbleTap();
        Assert.True(RunUntil(() => e == null, 2f));
        Assert.DoesNotContain(loops, s => sources.Contains(s));
        Assert.False(GM.Z.InCombat);
        Assert.True(RunUntil(() => clear.activated, 2f));
    }

    // A move walks its whole path: to a target nearer than one path segment, and along the last segment of a longer path.
    [Fact]
    public void MoveEndsAtItsTarget()
    {
        EnterZone("Zone_Enemies");
        var e = Find<Enemy>("Enemy");
        Assert.True(RunUntil(() => State(e) == Enemy.States.Attacking, 5f));
        foreach (var step in new[] { new Vector3(0.3f, 0f), new Vector3(2f, 2f) }) {
            var target = e.pos + step;
            e.Move(target);
            Assert.True(RunUntil(() => State(e) == Enemy.States.Idle, 3f));
            Assert.True(Vector3.Distance(target, e.pos) < 0.1f, "stopped at " + e.pos + " for " + target);
        }
    }

    // Pushed farther than maxPathDistance off its path, a mover steers back at the power it steers along it.
    [Fact]
    public void MoverOffItsPathSteersBack()
    {
        EnterZone("Zone_Enemies");
        var prefab = Characters.Movement(2f);
        prefab.maxPathDistance = 0.5f;
        var body = new GameObject("Body");
        body.transform.position = new Vector3(2f, 1f);
        var p = body.AddComponent<Rigidbody2D>().AddChildPrefab(prefab);
        p.TargetPos = new Vector3(7f, 1f);
        p.canSearch = p.canMove = true;
        Assert.True(RunUntil(() => p.HasPath, 1f));
        p.canSearch = false;
        body.transform.position += Vector3.up;
        Commands.Wait(0.3f);
        Assert.InRange(body.transform.position.y, 0.5f, 1.55f); // back near maxPathDistance of its path (y 1)
    }

    [Fact]
    public void StunLastsByDamageTypeAndIsOnlyEverExtended()
    {
        EnterZone("Zone_Enemies");
        var e = Find<Enemy>("Enemy");
        e.maxHealth = e.Health = 10;
        Assert.True(RunUntil(() => State(e) == Enemy.States.Attacking, 5f));

        e.Hit(Steven, DamageType.Smash, 1);
        Assert.Equal(Enemy.States.Stunned, State(e));
        Commands.Wait(0.1f);
        e.Hit(Steven, DamageType.Default, 1); // a shorter stun keeps the 0.6 s
        Commands.Wait(0.4f);
        Assert.Equal(Enemy.States.Stunned, State(e));
        Assert.True(RunUntil(() => State(e) != Enemy.States.Stunned, 0.2f));

        e.Hit(Steven, DamageType.Shield, 1);
        Commands.Wait(0.3f);
        Assert.Equal(Enemy.States.Stunned, State(e));
        Assert.True(RunUntil(() => State(e) != Enemy.States.Stunned, 0.2f));

        e.Hit(Steven, DamageType.Throw, 1); // hurts without a stun
        Assert.NotEqual(Enemy.States.Stunned, State(e));
        Assert.Equal(6, e.Health);
    }

    [Fact]
    public void UnbubbledGemRevivesAtFullHealth()
    {
        EnterZone("Zone_Enemies");
        var e = Find<Enemy>("Enemy");
        Assert.True(RunUntil(() => State(e) == Enemy.States.Attacking, 5f));
        e.Hit(Steven, DamageType.Default, 5);
        Assert.Equal(0, e.Health);
        Assert.Equal(LayerMask.NameToLayer("EnemyGem"), e.gameObject.layer);
        e.Hit(Steven, DamageType.Default, 1); // a gem takes no hits
        Commands.Wait(5.5f);
        Assert.Equal(Enemy.States.Poofed, State(e));
        Assert.True(RunUntil(() => State(e) != Enemy.States.Poofed, 1f));
        Assert.Equal(e.maxHealth, e.Health);
        Assert.Equal(LayerMask.NameToLayer("Enemy"), e.gameObject.layer);
    }

    // Without a poof effect a beaten enemy still turns into its gem and revives, and one without a gem stage dies.
    [Fact]
    public void EnemyWithoutPoofEffectStillPoofs()
    {
        EnterZone("Zone_Enemies");
        var gem = Enemies.Setup<Enemy>(Build.Prefab("Gem"), 2, true);
        var plain = Enemies.Setup<Enemy>(Build.Prefab("Plain"), 2, false);
        gem.poofPrefab = plain.poofPrefab = null;
        gem = Object.Instantiate(gem);
        plain = Object.Instantiate(plain);
        Commands.Frame();
        gem.Hit(Steven, DamageType.Default, 2);
        plain.Hit(Steven, DamageType.Default, 2);
        Assert.Equal(Enemy.States.Poofed, State(gem));
        Assert.True(RunUntil(() => plain == null, 1f));
        Assert.True(RunUntil(() => State(gem) == Enemy.States.Attacking, 7f));
    }

    [Fact]
    public void SpawnerEnemyJumpsInByMovePosAndKeepsTheRoomInCombat()
    {
        EnterZone("Zone_Enemies", "Spawner");
        Assert.False(GM.Z.InCombat);
        Enemy e = null;
        Assert.True(RunUntil(() => (e = Object.FindObjectOfType<Enemy>()) != null, 3f));
        var start = e.pos;
        Assert.True(RunUntil(() => State(e) == Enemy.States.Attacking, 3f));
        Assert.True(Vector3.Distance(start + e.GetComponent<JumpSpawn>().movePos, e.pos) < 0.05f, "landed at " + e.pos + " from " + start);
        Assert.True(GM.Z.InCombat);
    }

    [Fact]
    public void BurrowedEnemyIsDazedOnlyBySmashOrPull()
    {
        EnterZone("Zone_Enemies", "Mixed");
        var b = Find<EnemyBurrower>("EnemyBurrower");
        Assert.True(RunUntil(() => State(b) == Enemy.States.Attacking, 5f));
        Commands.Wait(1.2f); // dug down
        b.Hit(Steven, DamageType.Default, 1);
        b.Hit(Steven, DamageType.Shield, 1);
        Assert.Equal(b.maxHealth, b.Health);
        Assert.Equal(Enemy.States.Attacking, State(b));
        b.Hit(Steven, DamageType.Pull, 1);
        Assert.True(RunUntil(() => State(b) == Enemy.States.Scanning, 2f)); // after digging up
        Assert.Equal(b.maxHealth, b.Health);
        Assert.True(RunUntil(() => State(b) == Enemy.States.Attacking, 4f));
    }

    [Fact]
    public void DeadEnemyDropsAZoneDropOnlyOnItsChanceAndTheHeartHealsSteven()
    {
        EnterZone("Zone_Enemies");
        var e = Find<Enemy>("Enemy");
        Assert.True(RunUntil(() => State(e) == Enemy.States.Attacking, 5f));
        int seed = 0;
        for (; seed < 100; seed++) { Random.InitState(seed); if (Random.value >= 0.1f) break; }
        Random.InitState(seed);
        Object.Instantiate(e).DebugKill(); // a roll of 0.1 or more drops nothing
        Commands.Frame();
        Assert.Null(Object.FindObjectOfType<Pickup>());

        for (seed = 0; seed < 100; seed++) { Random.InitState(seed); if (Random.value < 0.1f) break; }
        Random.InitState(seed);
        e.DebugKill();
        var heart = Object.FindObjectOfType<Pickup>();
        Assert.NotNull(heart);
        Steven.Hit(null, DamageType.Default, 3);
        int hurt = Steven.Health;
        heart.transform.position = Steven.pos;
        Assert.True(RunUntil(() => Steven.Health == hurt + heart.heal, 1f));
        Assert.Null(Object.FindObjectOfType<Pickup>());
    }

    [Fact]
    public void ChargedShockOrbBlastsOnAHitThenRestsForItsDowntime()
    {
        EnterZone("Zone_Enemies", "Mixed");
        var orb = Find<EnemyShockOrb>("EnemyShockOrb");
        Assert.True(RunUntil(() => State(orb) == Enemy.States.Attacking, 5f));
        Steven.transform.position = orb.pos + Vector3.right;
        int before = Steven.Health;
        orb.Hit(null, DamageType.Default, 0);
        Assert.Equal(before - orb.damage, Steven.Health);
        Commands.Wait(1f);
        Steven.transform.position = orb.pos + Vector3.right;
        before = Steven.Health;
        orb.Hit(null, DamageType.Default, 0); // still within its downtime: no blast
        Assert.Equal(before, Steven.Health);
    }

    [Fact]
    public void ChargeStopsAtAWallInItsWay()
    {
        EnterZone("Zone_Enemies", "Mixed");
        var c = Find<EnemyCharging>("EnemyCharging"); // at (76, 2), a wall from x 73.25 to 73.75 on its left
        Assert.True(RunUntil(() => State(c) == Enemy.States.Attacking, 5f));
        Steven.transform.position = new Vector2(71.5f, 2f);
        Assert.True(RunUntil(() => c.pos.x < 75f, 5f), "never charged");
        Commands.Wait(1f);
        Assert.InRange(c.pos.x, 73.75f + c.radius - 0.05f, 74.5f);
    }

    // The spawner destroys its enemies when Steven leaves its room: the rooms entered after are out of combat and their
    // room changes log no error.
    [Fact]
    public void LeavingTheSpawnersRoomLeavesNoCombatBehind()
    {
        EnterZone("Zone_Enemies", "Spawner");
        Assert.True(RunUntil(() => Object.FindObjectOfType<Enemy>() != null, 3f));
        foreach (var (x, room) in new[] { (49f, 3), (47f, 2) }) {
            DialogTests.Tap(x, 4.5f);
            var log = Logged(_ => Assert.True(RunUntil(() => GM.Z.currentNodeX == room && GM.state == GM.GameState.Game, 6f)));
            Assert.False(GM.Z.InCombat, "in combat in room " + room);
            Assert.DoesNotContain("ERROR", log);
            Commands.Wait(1f);
        }
    }
}
