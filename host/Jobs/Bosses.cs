// The bosses' arenas "Zone_Boss_Fable", "Zone_Boss_Jasper", "Zone_Boss_Moth" and "Zone_Boss_Ruby": one room of 32 x 18
// each, entered at "Default" (16, 2), with what each boss's code looks up (waypoints, drop patterns, pillars, beams,
// torches, its prefabs), its end dialog object "Boss_<Name>2_Dialog" (a dialog that records the event "Boss_<Name>")
// and a BossRoomExit shown once that event is saved. Blank art.
using System.Collections.Generic;
using Fungus;
using Spine.Unity;
using UnityEngine;

public static class Bosses
{
    public static void Register()
    {
        foreach (var n in new[] { "Fable", "Jasper", "Moth", "Ruby" }) {
            var f = Assets.Line(Assets.Dialog("Boss_" + n + "2"), n + ": (the boss's end dialog is not shipped)");
            Build.Set(f.AddCommand<SetEventState>("Start"), "saveEventVar", f.AddVariable<BooleanVariable>("Boss_" + n));
            Build.Register("Dialogs/Boss_" + n + "2", f);
        }
        Engine.RegisterScene("Zone_Boss_Fable", Fable);
        Engine.RegisterScene("Zone_Boss_Jasper", Jasper);
        Engine.RegisterScene("Zone_Boss_Moth", Moth);
        Engine.RegisterScene("Zone_Boss_Ruby", Ruby);
    }


    // The room, its entrance, the end dialog object and the exit; returns the room's folder.
    static Transform Arena(string name)
    {
        var settings = Scenes.ZoneGrid(1, 1, 32f, 18f);
        Scenes.Entrance("Default", new Vector2(16f, 2f));
        var room = settings.zone[0, 0].nodeFolder;
        var dialog = Build.Child("Boss_" + name + "2_Dialog", room);
        dialog.transform.position = new Vector2(16f, 9f);
        var trigger = dialog.AddComponent<DialogTrigger>();
        trigger.dialogName = "Boss_" + name + "2";
        trigger.dialogOnlyShowOnce = true;
        trigger.spSecondary = new tk2dSprite[0];
        var exit = Build.Child("BossRoomExit", room);
        exit.transform.position = new Vector2(16f, 17f);
        exit.AddComponent<BossRoomExit>().bossEventState = "Boss_" + name;
        return room;
    }

    static void Waypoints(Transform parent, params Vector2[] at)
    {
        for (int i = 0; i < at.Length; i++) {
            var w = Build.Child("Waypoint" + i, parent);
            w.transform.position = at[i];
            var wp = w.AddComponent<Boss_Waypoint>();
            wp.wpIndex = i;
            wp.ps = w.AddComponent<ParticleSystem>();
        }
    }

    static Boss_RubyDropPattern DropPattern(Transform parent, Vector2 pos, params Vector2[] drops)
    {
        var go = Build.Child("DropPattern", parent);
        go.transform.position = pos;
        var p = go.AddComponent<Boss_RubyDropPattern>();
        p.dropPositions = new List<Vector3>();
        foreach (var d in drops) p.dropPositions.Add(d);
        return p;
    }

    // The arenas' bomb: Garnet lifts it; landing, it goes off at once.
    static Bomb Bomb(string name)
    {
        return Puzzles.Bomb(name, "Throwable", 1, 1.5f, 0.5f);
    }

    // ---- Fable: steal phase (pull the book back), bomb phase (a bomb of its own drops), duplicate phase (fire) ----

    public static void Fable()
    {
        var room = Arena("Fable");
        // A ring around the centre (16, 9), near enough to its torch there for a spear lit on the way.
        Waypoints(room, new Vector2(11.5f, 9f), new Vector2(13.5f, 13f), new Vector2(18.5f, 13f), new Vector2(20.5f, 9f),
            new Vector2(18.5f, 5f), new Vector2(13.5f, 5f));
        DropPattern(room, Vector2.zero, new Vector2(8f, 6f), new Vector2(12f, 11f), new Vector2(16f, 6f),
            new Vector2(20f, 11f), new Vector2(24f, 6f));

        var f = Enemies.Setup<Boss_Fable>(Build.Child("Boss_Fable", room), 2, false, 0.6f);
        f.transform.position = new Vector2(16f, 12f);
        f.damage = 1;
        var book = Build.Child("Book", f.transform);
        book.layer = LayerMask.NameToLayer("Pullable");
        book.AddComponent<CircleCollider2D>().radius = 0.5f;
        book.AddComponent<Pullable>().pullPoint = book.transform;
        f.gameObject.AddComponent<ParticleSystem>();
        f.shieldSprite = Build.Sprite2D<tk2dSprite>("Shield", f.transform);
        f.teleportEffectPrefab = Characters.Effect("TeleportEffect").gameObject;
        var summon = Enemies.Setup<Enemy>(Build.Prefab("FableSummon"), 1, true);
        f.summonPrefabs = new Enemy[] { summon };
        f.shieldSnd = Build.Clip("FableShield");
        f.loseShieldSnd = Build.Clip("FableLoseShield");
        f.bookStealSnds = Build.Clips("BookSteal", 2);
        f.bookLoseSnds = Build.Clips("BookLose", 2);

        var dup = Enemies.Setup<Boss_Fable_Duplicate>(Build.Prefab("FableDuplicate"), 1, false, 0.6f);
        dup.illusionAnim = Build.Child("Illusion", dup.transform).AddComponent<SkeletonAnimation>();
        f.duplicatePrefab = dup;
        var torch = Build.Prefab("FableTorch");
        torch.layer = LayerMask.NameToLayer("Torch");  // the book finds it (a Sequence target), while spears and throws pass over it
        f.torchPrefab = Puzzles.ElementalTorch(torch, true);
        var proj = Build.Prefab("FableProjectile");
        proj.AddComponent<Rigidbody2D>();
        var pc = proj.AddComponent<CircleCollider2D>();
        pc.radius = 0.3f;
        pc.isTrigger = true;
        var p = proj.AddComponent<Boss_Fable_Projectile>();
        p.speed = 5f;
        p.freq = 4f;
        p.amp = 0.5f;
        p.launchSnd = Build.Clip("FableLaunch");
        f.duplicateProjectile = p;
        f.bombPrefab = Bomb("Bomb");
        f.enemyBombPrefab = Bomb("EnemyBomb");
        f.teleportSnd = Build.Clip("FableTeleport");
        Build.Finish();
    }

    // ---- Jasper: spins along patterns and throws blocks; running into a block stuns it, and only then it takes hits ----

    public static void Jasper()
    {
        var room = Arena("Jasper");
        Waypoints(room, new Vector2(16f, 12f), new Vector2(5f, 15f), new Vector2(27f, 15f), new Vector2(27f, 6f), new Vector2(5f, 6f));

        var j = Enemies.Setup<Boss_Jasper>(Build.Child("Boss_Jasper", room), 3, false, 0.8f);
        j.transform.position = new Vector2(16f, 12f);
        j.hitRange = 2f;
        j.hitDelay = 0.6f;
        j.damage = 1;
        j.restDuration = 4f;
        j.stunSnd = Build.Clip("JasperStun");
        j.spinSnd = Build.Clip("JasperSpin");
        j.throwSnd = Build.Clip("JasperThrow");
        j.impactSnds = Build.Clips("JasperImpact", 2);
        j.smashAoEPrefab = Characters.SkeletonEffect("JasperSmash");
        j.numThrows = 3;
        j.pickupParent = Build.Child("PickupParent", j.transform).transform;
        j.throwHitRadius = 1f;
        j.throwHitDelay = 1f;
        j.obstacleMask = Characters.Mask("Obstacle", "Throwable");
        var hit = Build.Child("HitCollider", j.transform);
        var hc = hit.AddComponent<CircleCollider2D>();
        hc.radius = 1f;
        hc.isTrigger = true;
        j.hitCollider = hit.AddComponent<HitCollider>();
        j.spinSpeed = 8f;
        j.spinWindup = 0.5f;
        j.spinPatterns = new[] { new Boss_Jasper.SpinPattern(new[] { 2, 3, 4, 5, 1 }), new Boss_Jasper.SpinPattern(new[] { 4, 2, 3, 5, 1 }) };

        // The block Jasper throws: it lands as an obstacle in its spin's way, and Garnet can lift and throw it.
        var block = Build.Prefab("Block");
        block.layer = LayerMask.NameToLayer("Throwable");
        block.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
        block.AddComponent<Rigidbody2D>();
        Build.Sprite2D<tk2dSprite>("Sprite", block.transform);
        var be = block.AddComponent<Entity>();
        be.maxHealth = 1;
        be.spSecondary = new tk2dSprite[0];
        j.blockPrefab = block.AddComponent<Throwable>();
        Build.Finish();
    }

    // ---- Moth: fire hurts it; between its wind phases the pillars fire beams and set the torches' sequence ----

    public static void Moth()
    {
        var room = Arena("Moth");
        var mgrGo = Build.Child("PillarsManager", room);
        var mgr = mgrGo.AddComponent<Boss_Moth_PillarsManager>();
        mgr.beamSnd = Build.Clip("MothBeam");
        mgr.beamInterval = 3f;
        mgr.entranceFloorSprite = Build.Sprite2D<tk2dSprite>("EntranceFloor", mgrGo.transform);
        mgr.windParticles = mgrGo.AddComponent<ParticleSystem>();
        // Pillar 0 stands by the moth; pillars 1-4 at the corners of a box (top left, top right, bottom left, bottom right),
        // each with its torch (torches[k] belongs to pillar k + 1, as the patterns count) below it. Blank pillars: no collider.
        var at = new[] { new Vector2(16f, 17f), new Vector2(11f, 13f), new Vector2(21f, 13f), new Vector2(11f, 6f), new Vector2(21f, 6f) };
        mgr.pillars = new Boss_Moth_Pillar[at.Length];
        mgr.torches = new ActivateableElemental[4];
        for (int i = 0; i < at.Length; i++) {
            var pillar = Build.Child("Pillar" + i, room);
            pillar.transform.position = at[i];
            Enemies.Skeleton(pillar.transform);
            mgr.pillars[i] = pillar.AddComponent<Boss_Moth_Pillar>();
            if (i > 0) {
                var torch = Puzzles.ElementalTorch("Torch" + (i - 1), room, at[i] + Vector2.down, false, null, "Torch");
                torch.gameObject.AddComponent<BookSequenceTarget>();
                mgr.torches[i - 1] = torch.GetComponent<ActivateableElemental>();
            }
        }
        // A beam between each pair of pillars, its trigger box along the line between them.
        for (int a = 0; a < at.Length; a++)
            for (int b = a + 1; b < at.Length; b++) {
                var beam = Build.Child("Beam" + a + b, room);
                var mid = (at[a] + at[b]) / 2f;
                beam.transform.position = mid;
                var box = Build.Child("Hit", beam.transform).AddComponent<BoxCollider2D>();
                box.isTrigger = true;
                box.size = new Vector2(Mathf.Max(0.5f, Mathf.Abs(at[a].x - at[b].x)), Mathf.Max(0.5f, Mathf.Abs(at[a].y - at[b].y)));
                Enemies.Skeleton(beam.transform);
                var bm = beam.AddComponent<Boss_Moth_Beam>();
                bm.pillarA = a;
                bm.pillarB = b;
                bm.windupTime = 0.8f;
            }
        // A Z and an N through the torches: the beams trace the order that the book's Sequence glyph must follow.
        mgr.pillarPatterns = new[] { new Boss_Moth_PillarsManager.PillarPattern(new[] { 1, 2, 3, 4 }),
            new Boss_Moth_PillarsManager.PillarPattern(new[] { 1, 3, 2, 4 }) };

        var m = Enemies.Setup<Boss_Moth>(Build.Child("Boss_Moth", room), 3, false, 0.8f);
        m.transform.position = new Vector2(16f, 15f);
        m.orbPrefab = Enemies.ShockOrb(Build.Prefab("MothOrb"), 1);
        m.spawnTime = 6f;
        m.teleportEffectPrefab = Characters.Effect("TeleportEffect").gameObject;
        m.flapSnd = Build.Clip("MothFlap");
        m.hitSnd = Build.Clip("MothHit");
        m.summonSnd = Build.Clip("MothSummon");
        Build.Finish();
    }

    // ---- Ruby: follows along its row and attacks; tired, a bomb splits it into pieces that flee; beat every piece ----

    public static void Ruby()
    {
        var room = Arena("Ruby");
        var r = Enemies.Setup<Boss_RubyFusion>(Build.Child("Boss_Ruby", room), 1, false, 0.9f);
        r.transform.position = new Vector2(16f, 13f);
        Waypoints(room, new Vector2(5f, 13f), new Vector2(27f, 13f));
        var container = Build.Child("DropPatterns", r.transform);
        container.transform.localPosition = Vector3.zero;
        container.AddComponent<Boss_Waypoint>().wpIndex = 10;
        DropPattern(container.transform, new Vector2(16f, 6f), new Vector2(-6f, 0f), new Vector2(0f, 2f), new Vector2(6f, 0f));
        DropPattern(container.transform, new Vector2(16f, 8f), new Vector2(-3f, -3f), new Vector2(3f, -3f));

        r.hitRange = 1.5f;
        r.hitDelay = 0.6f;
        r.damage = 1;
        r.patrolSpeed = 3f;
        r.restInterval = 8f;
        r.restDuration = 4f;
        r.slamAnimDelay = 0.3f;
        r.fuseSnd = Build.Clip("RubyFuse");
        r.unfuseSnd = Build.Clip("RubyUnfuse");
        r.smashInterval = 3f;
        r.smashHitDelay = 0.8f;
        var smash = Build.Child("SmashHit", r.transform).AddComponent<BoxCollider2D>();
        smash.isTrigger = true;
        smash.size = new Vector2(1.5f, 18f);
        r.smashHitCollider = smash;
        r.smashShockwaveUp = Build.Child("ShockwaveUp", r.transform).AddComponent<SkeletonAnimation>();
        r.smashShockwaveDown = Build.Child("ShockwaveDown", r.transform).AddComponent<SkeletonAnimation>();
        var core = Build.Prefab("RubyCore");
        var rc = core.AddComponent<Boss_RubyCore>();
        rc.sp = Build.Sprite2D<tk2dSprite>("Sprite", core.transform);
        rc.ps = core.AddComponent<ParticleSystem>();
        var main = rc.ps.main;
        main.loop = false;
        main.duration = 0.5f;
        rc.breakSnd = Build.Clip("CoreBreak");
        r.corePrefab = rc;
        r.dropInterval = 6f;
        r.dropHitRadius = 1f;
        r.dropHitDelay = 1.2f;
        r.kickSnds = Build.Clips("RubyKick", 2);
        r.slamSnd = Build.Clip("RubySlam");
        r.tiredSnd = Build.Clip("RubyTired");
        r.rubyPieceNames = new[] { "A", "B", "C" };
        r.rubyPiecePrefab = Enemies.Setup<Boss_RubyPiece>(Build.Prefab("RubyPiece"), 1, false);

        // Bombs for the player: a spawner that refills one at a time (switched on by Ruby).
        var spawnerGo = Build.Child("BombSpawner", room);
        spawnerGo.transform.position = new Vector2(4f, 3f);
        spawnerGo.layer = LayerMask.NameToLayer("Interactable");
        var spawner = spawnerGo.AddComponent<BombSpawner>();
        spawner.spSecondary = new tk2dSprite[0];
        spawner.respawnDelay = 2f;
        spawner.bombPrefab = Bomb("Bomb");
        spawner.bombSpawnPoint = Build.Child("SpawnPoint", spawnerGo.transform).transform;
        spawner.bombSpawnPoint.position = new Vector2(5f, 3f);
        Build.Finish();
    }
}
