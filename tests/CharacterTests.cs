using UnityEngine;
using Xunit;
using C = CharacterManager.Characters;

// Shared by the gesture, character and gem tests: the zone "Zone_Gems" (host/Jobs/CharactersZone.cs) and strokes.
public abstract class GemsZoneTest : GameTest
{
    // Enters the zone with its intro dialog already played and the given gems unlocked in the save.
    protected static void Enter(params C[] gems)
    {
        GM.SG.MarkDialogPlayed("GemsIntro");
        GM.SG.MarkDialogPlayed("GemSwitchTutorial");
        foreach (var g in gems) GM.SG.UnlockCharacter(g);
        EnterZone("Zone_Gems");
    }

    protected static CharacterEntity Get(C c) { return GM.C.Get(c); }

    // One finger through the points (x, y pairs), as the host's stroke/tap commands.
    protected static void Stroke(params float[] xy)
    {
        var pts = new Vector2[xy.Length / 2];
        for (int i = 0; i < pts.Length; i++) pts[i] = new Vector2(xy[2 * i], xy[2 * i + 1]);
        Commands.Stroke(pts);
    }

    protected static bool Saved(string e) { return GM.SG.GetEvent(e); }

    // An enemy standing (not spawned, so idle) in the first room.
    protected static Enemy AddEnemy(string name, float x, float y, float radius = 0.4f)
    {
        var holder = new GameObject("Holder");
        holder.SetActive(false);
        var e = CharactersZone.Enemy(name, holder.transform, new Vector2(x, y));
        e.GetComponent<CircleCollider2D>().radius = radius;
        e.transform.SetParent(GM.Z.zone[0, 0].nodeFolder);
        Object.Destroy(holder);
        Commands.Frame();
        return e;
    }
}

public class CharacterTests : GemsZoneTest
{
    [Fact]
    public void TapOnLeverWalksStevenIntoRangeAndPullsIt()
    {
        Enter();
        Stroke(3f, 7.5f);
        Assert.False(Saved("State_Gems_Lever"));
        Assert.True(RunUntil(() => System.Array.Exists(Get(C.Steven).GetComponents<AudioSource>(),
            a => a.isPlaying && a.clip.name.StartsWith("StevenWalk")), 1f));   // footsteps
        Assert.True(RunUntil(() => Saved("State_Gems_Lever"), 3f));
        Assert.InRange(Vector3.Distance(Get(C.Steven).pos, new Vector3(3f, 7.1f)), 0f, 0.8f);
    }

    // The shield line hits the enemy and Connie slashes it. Issue 14.7: when the first entity the shield hits is an enemy, a
    // farther enemy must not become Connie's target.
    [Fact]
    public void ConnieSlashesTheCloserOfTwoEnemies()
    {
        Enter();
        var s = Get(C.Steven).pos;
        var near = AddEnemy("Near", s.x + 4f, s.y);
        AddEnemy("Far", s.x + 3.65f, s.y + 0.62f, 0.2f);
        Stroke(s.x + 0.5f, s.y, s.x + 2.5f, s.y);
        var slash = Get(C.Connie).GetComponent<ConnieSlash>();
        var target = typeof(ConnieSlash).GetField("lastTarget", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        Assert.True(RunUntil(() => target.GetValue(slash) != null, 1f));
        Assert.Same(near, target.GetValue(slash));
        Assert.True(RunUntil(() => near.Health == 1, 2f), "health " + near.Health);
    }

    // Issue 14.1: hits lower Steven's health and stun him; at zero he dies and the zone reloads at full health.
    [Fact]
    public void HitsStunStevenAndDeathReloadsZone()
    {
        Enter();
        var steven = Get(C.Steven);
        steven.Hit(null, DamageType.Default, 5);
        Assert.Equal(7, steven.Health);
        Assert.Equal(7, GM.SG.GetItem("Steven_Health"));
        Assert.Contains("Stunned", Commands.State());
        steven.Hit(null, DamageType.Default, 7);
        Commands.Frame();
        Assert.True(steven == null);
        Assert.True(RunUntil(() => GM.state == GM.GameState.Loading, 2f));
        Assert.True(RunUntil(() => GM.state == GM.GameState.Game && Get(C.Steven) != null, 5f));
        Assert.Equal(12, Get(C.Steven).Health);
    }

    // Issue 23.3: a wait for an animation time ends when another animation replaces the one it waits on.
    [Fact]
    public void WaitForAnimTimeEndsWhenAnotherAnimationReplacesIt()
    {
        Enter();
        var steven = Get(C.Steven);
        bool done = false;
        System.Collections.IEnumerator Wait() { yield return steven.WaitForAnimTime(5f); done = true; }
        steven.PlayAnim("Hit", false, true);
        steven.StartCoroutine(Wait());
        steven.PlayAnim("Idle", true, true);
        Assert.True(RunUntil(() => done, 1f));
    }

    [Fact]
    public void HeartAndHealAuraRaiseHealthUpToMax()
    {
        Enter();
        var steven = Get(C.Steven);
        steven.Hit(null, DamageType.Default, 8);
        Object.Instantiate(Enemies.Heart(4), steven.pos, Quaternion.identity);
        Commands.Wait(0.5f);
        Assert.Equal(8, steven.Health);
        new GameObject("Aura").AddComponent<HealAura>();
        Commands.Wait(2.5f);
        Assert.Equal(11, steven.Health);
        Commands.Wait(5f);
        Assert.Equal(12, steven.Health);
    }

    [Fact]
    public void CircleBubblesPoofedEnemyAndTapPopsIt()
    {
        Enter();
        var enemy = AddEnemy("Enemy", 7f, 4.5f);
        enemy.Hit(null, DamageType.Default, 3);
        Stroke(7f, 3f, 8.5f, 4.5f, 7f, 6f, 5.5f, 4.5f, 7f, 3f, 8.5f, 4.5f);
        Commands.Wait(0.5f);
        var steven = Get(C.Steven).pos;
        Stroke(7f, 4.5f);
        Assert.True(RunUntil(() => enemy == null, 2f));
        Assert.Equal(steven, Get(C.Steven).pos);
    }
}
