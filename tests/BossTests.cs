/*
 * Each test enters one boss's zone through Boss<T> and drives the fight by calling Hit with chosen
 * damage types, instead of playing it through input. RunUntil then waits on health, enemy state or
 * spawned objects. AssertBeaten waits for the saved "Boss_" event that the end dialog leaves.
 * BombAt sets off a bomb on the boss as a thrown one would. Fable's test also re-enters the zone,
 * to check that the exit which Boss<T> found missing now exists.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BossTests : GameTest
{
    /// <summary>
    /// The character is looked up again on every access, so the property always reads the current
    /// object.
    /// </summary>
    static CharacterEntity Steven { get { return GM.C.Get(CharacterManager.Characters.Steven); } }

    /// <summary>
    /// Enters "Zone_Boss_" plus the name and asserts that no BossRoomExit is found yet. It then
    /// returns the first object of type T in the scene.
    /// </summary>
    static T Boss<T>(string name) where T : Enemy
    {
        EnterZone("Zone_Boss_" + name);
        Assert.False(GameObject.Find("BossRoomExit") != null);
        return Object.FindObjectOfType<T>();
    }

    static void AssertBeaten(string name)
    {
        // For "Fable" this waits for the event "Boss_Fable", allowing up to five seconds.
        Assert.True(RunUntil(() => GM.SG.GetEvent("Boss_" + name), 5f), "end dialog of " + name);
    }

    // A bomb of the player's set off against the boss, as a thrown bomb lands on it.
    static void BombAt(Bomb bomb, Enemy boss)
    {
        // Moving the bomb onto the boss first makes the hit land there, wherever the bomb was
        // dropped.
        bomb.transform.position = boss.pos;
        bomb.Hit(Steven, DamageType.Throw, 1);
    }

    [Fact]
    public void FableIsBeatenByPullingTheBookBackABombAndFireThenItsExitOpens()
    {
        var f = Boss<Boss_Fable>("Fable");
        var book = f.GetComponentInChildren<Pullable>();
        // Twenty seconds bound the wait for the book to become pullable.
        Assert.True(RunUntil(() => book.enabled, 20f), "the book is never pullable");
        Assert.False(ZoneUI.I.bookIcon.gameObject.activeSelf);
        f.Hit(Steven, DamageType.Smash, 5); // ordinary damage does nothing
        // Health stays at 2, so the Smash of 5 was ignored.
        Assert.Equal(2, f.Health);
        book.Pull(GM.C.Get(CharacterManager.Characters.Steven), false);
        Assert.True(ZoneUI.I.bookIcon.gameObject.activeSelf);

        Bomb bomb = null;
        // The bomb is matched by its clone name while the boss's collider is on. The assignment
        // inside the lambda keeps the match in bomb for the lines after it.
        Assert.True(RunUntil(() => f.col.enabled && (bomb = Object.FindObjectsOfType<Bomb>().FirstOrDefault(b => b.name == "Bomb(Clone)")) != null, 20f));
        // A dud off the grid (as a lift takes it) is no live dud: the next round drops a new one.
        var lifted = bomb;
        // Only the collider is switched off and the object stays in the scene. So the next search
        // has to exclude it explicitly with b != lifted.
        lifted.col.enabled = false;
        Assert.True(RunUntil(() => f.col.enabled && (bomb = Object.FindObjectsOfType<Bomb>().FirstOrDefault(b => b.name == "Bomb(Clone)" && b != lifted)) != null, 12f));
        BombAt(bomb, f);
        // A bomb costs one point: health goes from 2 to 1.
        Assert.True(RunUntil(() => f.Health == 1, 2f));
        f.Hit(Steven, DamageType.Fire, 1); // before its torch exists: no hit
        Assert.Equal(1, f.Health);

        // Only once both the duplicate and the torch exist does a fire hit count, taking health
        // from 1 to 0.
        Assert.True(RunUntil(() => Object.FindObjectOfType<Boss_Fable_Duplicate>() != null && Object.FindObjectOfType<Torch>() != null, 10f));
        f.Hit(Steven, DamageType.Fire, 1);
        Assert.Equal(0, f.Health);
        // Unity's overloaded == makes a destroyed object equal null, so this waits up to 12 s for
        // the boss to be destroyed.
        Assert.True(RunUntil(() => f == null, 12f));
        AssertBeaten("Fable");

        EnterZone("Zone_Boss_Fable");
        Assert.NotNull(GameObject.Find("BossRoomExit"));
    }

    [Fact]
    public void JasperTakesHitsOnlyWhileStunnedByRunningIntoABlock()
    {
        var j = Boss<Boss_Jasper>("Jasper");
        // The Smash of 1 while attacking leaves health at 3.
        Assert.True(RunUntil(() => EnemyTests.State(j) == Enemy.States.Attacking, 5f));
        j.Hit(Steven, DamageType.Smash, 1);
        Assert.Equal(3, j.Health);
        // Back in Idle after running into its block, Default damage counts: 3 - 2 leaves 1, and
        // the last hit of 1 destroys it.
        Assert.True(RunUntil(() => EnemyTests.State(j) == Enemy.States.Idle, 40f), "never ran into its block");
        j.Hit(Steven, DamageType.Default, 2);
        Assert.Equal(1, j.Health);
        j.Hit(Steven, DamageType.Default, 1);
        Assert.True(RunUntil(() => j == null, 1f));
        AssertBeaten("Jasper");
    }

    [Fact]
    public void MothFiresBeamPatternsAndIsHurtOnlyByFireEachHitStartingAWind()
    {
        var m = Boss<Boss_Moth>("Moth");
        var pillars = Boss_Moth_PillarsManager.I;
        // More than one Enemy in the scene means an orb has joined the moth.
        Assert.True(RunUntil(() => Object.FindObjectsOfType<Enemy>().Length > 1, 5f), "no orb summoned");
        // A fired pattern shows as a torch whose sequence is no longer BookSequence.First.
        Assert.True(RunUntil(() => pillars.torchesSeq.Any(t => t.seq != BookSequence.First), 5f), "no pattern fired");
        m.Hit(Steven, DamageType.Smash, 5);
        Assert.Equal(3, m.Health);

        // A fire hit costs one point whatever amount is passed: 5 takes health only from 3 to 2,
        // and the moth switches to Scanning.
        m.Hit(Steven, DamageType.Fire, 5);
        Assert.Equal(2, m.Health);
        Assert.Equal(Enemy.States.Scanning, EnemyTests.State(m));
        // One frame later only the moth is left and every torch is back at First.
        Commands.Frame();
        Assert.Single(Object.FindObjectsOfType<Enemy>());
        Assert.All(pillars.torchesSeq, t => Assert.Equal(BookSequence.First, t.seq));
        Assert.True(RunUntil(() => EnemyTests.State(m) == Enemy.States.Attacking, 5f));
        Assert.Equal(GM.GameState.Game, GM.state);

        // Two more fire hits take health from 2 to 1 to 0.
        m.Hit(Steven, DamageType.Fire, 1);
        Assert.True(RunUntil(() => EnemyTests.State(m) == Enemy.States.Attacking, 5f));
        m.Hit(Steven, DamageType.Fire, 1);
        Assert.True(RunUntil(() => m == null, 3f));
        AssertBeaten("Moth");
        Assert.False(GM.Z.InCombat); // its orbs went with it
    }

    [Fact]
    public void RubySplitsOnlyForABombWhileRestingAndDiesWithItsLastPiece()
    {
        var r = Boss<Boss_RubyFusion>("Ruby");
        Bomb bomb = null;
        // This first bomb lands before Ruby rests, so it neither stuns nor splits it.
        Assert.True(RunUntil(() => (bomb = Object.FindObjectOfType<Bomb>()) != null, 2f));
        BombAt(bomb, r);
        Commands.Wait(1f);
        Assert.NotEqual(Enemy.States.Stunned, EnemyTests.State(r));
        Assert.Empty(Object.FindObjectsOfType<Boss_RubyPiece>());

        // The expected piece count is 3 - round: three pieces in the first round and two in the
        // second.
        for (int round = 0; round < 2; round++) {
            Assert.True(RunUntil(() => EnemyTests.State(r) == Enemy.States.Idle, 12f), "never rested");
            Assert.True(RunUntil(() => (bomb = Object.FindObjectOfType<Bomb>()) != null, 3f));
            BombAt(bomb, r);
            Assert.True(RunUntil(() => Object.FindObjectsOfType<Boss_RubyPiece>().Length == 3 - round, 4f), "no split");
            Commands.Wait(0.2f);
            // FindObjectsOfType gives no set order, so pieces[0] is whichever piece comes first.
            var pieces = Object.FindObjectsOfType<Boss_RubyPiece>();
            pieces[0].Hit(Steven, DamageType.Default, 1);
            if (round == 0) {
                // The first piece down sends the other two back to fuse.
                Assert.True(RunUntil(() => EnemyTests.State(r) == Enemy.States.Scanning, 10f), "never fused again");
                // The filter drops pieces already destroyed, which compare equal to null, as well
                // as the piece just hit.
                Assert.Empty(Object.FindObjectsOfType<Boss_RubyPiece>().Where(p => p != null && p != pieces[0]));
            } else {
                // With one of two pieces down the fusion still exists; hitting the second piece
                // ends the fight.
                Assert.NotNull(r);
                pieces[1].Hit(Steven, DamageType.Default, 1);
            }
        }
        Assert.True(RunUntil(() => r == null, 2f));
        AssertBeaten("Ruby");
    }

    [Fact]
    public void RubysSplitPlaysFuseBackwards()
    {
        var r = Boss<Boss_RubyFusion>("Ruby");
        Assert.True(RunUntil(() => EnemyTests.State(r) == Enemy.States.Idle, 20f), "never rested");
        BombAt(Object.FindObjectOfType<Bomb>(), r);
        // GetCurrent(0) reads the entry now playing on track 0 of the Spine animation state.
        var entry = r.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().state.GetCurrent(0);
        Assert.Equal("Fuse", entry.Animation.Name);
        Assert.True(entry.Reverse);
    }
}
