// The enemies' zone "Zone_Enemies" and the enemy pieces (prefabs, guides, effects) the bosses' arenas reuse; blank art.
// Rooms 0, 2 and 4 of a row of five (16 x 9 each) hold the content, apart so that no spawner wakes beside another room:
// room 0 (entrance "Default"): an Enemy that walks in (MoveSpawn) behind a wall, a walker (PathingAILerp), ClearEnemies;
// room 2 ("Spawner"): an EnemySpawner of jumping enemies (JumpSpawn); room 4 ("Mixed"): the subtypes.
using Pathfinding;
using Spine.Unity;
using UnityEngine;

public static class Enemies
{
    public static void Register()
    {
        Engine.RegisterScene("Zone_Enemies", Zone_Enemies);
        Build.Register("Dialogs/BubbleTutorial", Assets.Line(Assets.Dialog("BubbleTutorial"), "Steven: (BubbleTutorial, line 1)"));
    }


    public static void Zone_Enemies()
    {
        var settings = Scenes.ZoneGrid(5, 1, 16f, 9f);
        settings.zoneDrops = new[] { Heart(2).gameObject };
        Scenes.Entrance("Default", new Vector2(2f, 4.5f));
        Scenes.Entrance("Spawner", new Vector2(34f, 4.5f));
        Scenes.Entrance("Mixed", new Vector2(66f, 4.5f));

        var r0 = settings.zone[0, 0].nodeFolder;
        Wall("Wall", r0, new Vector2(8f, 4.5f), new Vector2(1f, 5f));
        var e = Place(Basic("Enemy", r0), new Vector2(13f, 4.5f));
        e.gameObject.AddComponent<MoveSpawn>().movePos = new Vector3(-1f, 0f);
        Walker(r0, new Vector2(4f, 2f), new Vector2(13f, 7f));
        var clear = Build.Child("ClearEnemies", r0);
        clear.transform.position = new Vector2(8f, 8f);
        clear.AddComponent<ActivateableClearEnemies>();

        var r2 = settings.zone[2, 0].nodeFolder;
        var spawner = Build.Child("EnemySpawner", r2);
        spawner.transform.position = new Vector2(40f, 4.5f);
        spawner.AddComponent<ZoneObject>();
        var sp = spawner.AddComponent<EnemySpawner>();
        sp.enemyPrefab = Jumper();
        sp.spawnTime = 4f;

        var r4 = settings.zone[4, 0].nodeFolder;
        Place(Charging("EnemyCharging", r4), new Vector2(76f, 2f));
        Wall("Wall", r4, new Vector2(73.5f, 2f), new Vector2(0.5f, 2f));
        Place(Burrower("EnemyBurrower", r4), new Vector2(76f, 7f));
        Place(ShockOrb(Build.Child("EnemyShockOrb", r4)), new Vector2(72f, 4.5f));
        Place(Setup<EnemyBubbleTutorial>(Build.Child("EnemyBubbleTutorial", r4), 2, true), new Vector2(78f, 4.5f));
        var tut = Build.Child("BubbleTutorialDialog", r4);
        tut.transform.position = new Vector2(72f, 8f);
        tut.AddComponent<DialogTrigger>().dialogName = "BubbleTutorial";
        tut.GetComponent<DialogTrigger>().spSecondary = new tk2dSprite[0];
        Build.Finish();
    }

    // ---- pieces ----

    public static T Place<T>(T c, Vector2 pos) where T : Component
    {
        c.transform.position = pos;
        return c;
    }

    // An obstacle box the paths go around (Obstacle layer, in the A* graph, an RVO obstacle for avoiding agents).
    public static BoxCollider2D Wall(string name, Transform parent, Vector2 pos, Vector2 size)
    {
        var go = Build.Child(name, parent);
        go.layer = LayerMask.NameToLayer("Obstacle");
        go.transform.position = pos;
        var box = go.AddComponent<BoxCollider2D>();
        box.size = size;
        go.AddComponent<RVO2DBoxColliderObstacle>();
        return box;
    }

    // A plain mover led by PathingAILerp (on its child, moving the parent) to a target point.
    static void Walker(Transform parent, Vector2 from, Vector2 to)
    {
        var go = Build.Child("Walker", parent);
        go.transform.position = from;
        go.AddComponent<Rigidbody2D>();
        var target = Build.Child("WalkerTarget", parent);
        target.transform.position = to;
        var mover = Build.Child("Movement", go.transform);
        mover.AddComponent<Seeker>();
        mover.AddComponent<Raycast2DModifier>().mask = Characters.Mask("Obstacle");
        var ai = mover.AddComponent<PathingAILerp>();
        ai.target = target.transform;
        ai.speed = 3f;
    }

    public static GameObject Skeleton(Transform parent, string name = "Skeleton")
    {
        var go = Build.Child(name, parent);
        go.AddComponent<SkeletonAnimation>();
        go.AddComponent<Renderer>();
        return go;
    }

    // Adds the enemy parts to go: body, skeleton, movement, guides, poof and (with gem) the bubble of the gem stage.
    public static T Setup<T>(GameObject go, int health, bool gem, float radius = 0.4f) where T : Enemy
    {
        go.layer = LayerMask.NameToLayer("Enemy");
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>().radius = radius;
        go.AddComponent<ZoneObject>();
        Skeleton(go.transform);
        var e = go.AddComponent<T>();
        e.maxHealth = health;
        e.spSecondary = new tk2dSprite[0];
        e.movementPrefab = Characters.Movement(8f);
        e.range = 1f;
        e.hitWindup = 0.4f;
        e.hitDelay = 0.3f;
        e.attackDelay = 1.5f;
        e.damage = 1;
        e.hitMask = Characters.Mask("Character");
        e.walkDelay = 0.4f;
        e.hitGuidePrefab = Characters.CircleGuide("HitGuide");
        e.guideColor = Color.red;
        e.poofPrefab = Characters.SkeletonEffect("Poof");
        if (gem) e.bubblePrefab = Build.Prefab("Bubble").AddComponent<tk2dSprite>();
        e.attackSnd = Build.Clip(go.name + "Attack");
        e.walkSnd = Build.Clip(go.name + "Walk");
        e.hitSnds = Build.Clips(go.name + "Hit", 2);
        e.deathSnds = Build.Clips(go.name + "Death", 2);
        return e;
    }

    public static Enemy Basic(string name, Transform parent) { return Setup<Enemy>(Build.Child(name, parent), 2, true); }

    // The spawner's enemy: jumps in by movePos.
    public static Enemy Jumper()
    {
        var e = Setup<Enemy>(Build.Prefab("EnemyJumper"), 2, true);
        e.gameObject.AddComponent<JumpSpawn>().movePos = new Vector3(0f, 1f);
        return e;
    }

    public static EnemyCharging Charging(string name, Transform parent)
    {
        var e = Setup<EnemyCharging>(Build.Child(name, parent), 3, true);
        e.range = 5f;
        e.hitRange = 0.6f;
        e.hitDelay = 0.1f;
        e.chargeGuidePrefab = Characters.ArrowGuide();
        e.obstacleMask = Characters.Mask("Obstacle");
        var hit = Build.Child("HitCollider", e.transform);
        var c = hit.AddComponent<CircleCollider2D>();
        c.isTrigger = true;
        e.hitCollider = hit.AddComponent<HitCollider>();
        return e;
    }

    public static EnemyBurrower Burrower(string name, Transform parent)
    {
        var e = Setup<EnemyBurrower>(Build.Child(name, parent), 2, false);
        e.range = 5f;
        e.hitRange = 0.3f;
        e.beam = Build.Child("Beam", e.transform).AddComponent<SkeletonAnimation>();
        e.laserGuidePrefab = Characters.ArrowGuide();
        e.burrowSnd = Build.Clip("Burrow");
        e.uprootSnd = Build.Clip("Uproot");
        return e;
    }

    // A shock orb on go (a scene object, or a prefab for the moth's summons).
    public static EnemyShockOrb ShockOrb(GameObject go, int health = 2)
    {
        var e = Setup<EnemyShockOrb>(go, health, true);
        e.shockRange = 1.5f;
        e.shockDowntime = 3f;
        e.shockEffect = Build.Child("Shock", e.transform).AddComponent<SkeletonAnimation>();
        return e;
    }

    // A zone drop: a heart that heals Steven by heal on touch.
    public static Pickup Heart(int heal)
    {
        var go = Build.Prefab("Heart");
        var c = go.AddComponent<CircleCollider2D>();
        c.radius = 0.3f;
        c.isTrigger = true;
        Build.Sprite2D<tk2dSprite>("Sprite", go.transform);
        var p = go.AddComponent<Pickup>();
        p.heal = heal;
        p.expireTime = 8f;
        p.spSecondary = new tk2dSprite[0];
        return p;
    }
}
