// Job 12's zone "Zone_Puzzles": switches of every Activateable kind and what they drive (doors, platforms, pegs, a wall,
// torches), saved states, keys, a pillar over a pit, bombs and their spawner, smashable rocks, grass and a tall obstacle.
// Rooms (16 x 9): (0,0) the switches, entered at "Default"; (1,0) pillar, bombs, rocks, grass and a torch lit on entering,
// entered at "East"; (0,1) an empty room above. Blank art, blank sounds.
using Spine.Unity;
using UnityEngine;

public static class Puzzles
{
    public static void Register()
    {
        Engine.RegisterScene("Zone_Puzzles", Zone_Puzzles);
    }

    static int Layer(string name) { return LayerMask.NameToLayer(name); }

    // An object in a room at a world point, on a layer.
    public static GameObject Obj(string name, Transform parent, Vector2 pos, string layer = "Default")
    {
        var go = Build.Child(name, parent);
        go.transform.position = pos;
        go.layer = Layer(layer);
        return go;
    }

    // A sprite entity: the project's Entity kind T with a sprite, a renderer, a zone object and a box collider.
    static T Ent<T>(string name, Transform parent, Vector2 pos, string layer, Vector2 size, bool trigger = false) where T : Entity
    {
        return Entity<T>(Obj(name, parent, pos, layer), size, trigger);
    }

    public static T Saved<T>(T a, string saveEvent) where T : Activateable { a.saveStateEvent = saveEvent; return a; }

    static Door Door(string name, Transform parent, Vector2 pos, Activateable trigger)
    {
        var d = Ent<Door>(name, parent, pos, "Obstacle", new Vector2(2f, 1f));
        Build.Sprite2D<tk2dSprite>("Bars", d.transform);
        d.trigger = trigger;
        d.openSnd = Build.Clip("DoorOpen");
        return d;
    }

    static Platform Platform(string name, Transform parent, Vector2 pos, Activateable trigger, bool startUp)
    {
        var go = Obj(name, parent, pos, "Obstacle");
        Build.Sprite2D<tk2dSprite>("Sprite", go.transform);  // what lowers (spTransform); the collider stays
        var p = Entity<Platform>(go, new Vector2(1.5f, 1.5f));
        p.trigger = trigger;
        p.startUp = startUp;
        p.toggleSnd = Build.Clip("PlatformToggle");
        return p;
    }

    static Peg Peg(string name, Transform parent, Vector2 pos, Activateable trigger, bool startUp)
    {
        var p = Ent<Peg>(name, parent, pos, "Obstacle", new Vector2(0.8f, 0.8f));
        p.trigger = trigger;
        p.startUp = startUp;
        p.upSnd = Build.Clip("PegUp");
        p.downSnd = Build.Clip("PegDown");
        return p;
    }

    // A crystal switch hit by shield, spear or smash; a timed one (ActivateableTimer) goes back after onTime.
    static HitSwitch HitSwitch(string name, Transform parent, Vector2 pos, string saveEvent, bool oneWay = false, float onTime = 0f)
    {
        var go = Obj(name, parent, pos, "Interactable");
        if (onTime > 0) go.AddComponent<ActivateableTimer>().onTime = onTime;
        else go.AddComponent<ActivateableHit>().oneWay = oneWay;
        Saved(go.GetComponent<Activateable>(), saveEvent);
        var h = Entity<HitSwitch>(go, new Vector2(0.8f, 0.8f));
        h.switchSnd = Build.Clip("Switch");
        h.glow = Build.Child("Glow", go.transform).AddComponent<ParticleSystem>();
        return h;
    }

    static GameObject Beam(Transform parent)
    {
        return Build.Child("Beam", parent, false);
    }

    public static void Zone_Puzzles()
    {
        var settings = Scenes.ZoneGrid(2, 2, 16f, 9f);
        Scenes.Entrance("Default", new Vector2(8f, 4.5f));
        Scenes.Entrance("East", new Vector2(24f, 4.5f));
        var r0 = settings.zone[0, 0].nodeFolder;
        var r1 = settings.zone[1, 0].nodeFolder;

        // A hit switch (saved) opens a door.
        var hit = HitSwitch("HitSwitch", r0, new Vector2(2f, 7f), "State_PZ_HitSwitch");
        Door("Door_Hit", r0, new Vector2(2f, 8.5f), hit.GetComponent<Activateable>());

        // A key from the chest opens the key switch (saved), which opens a door.
        Collectibles.Chest("Chest_Key", r0, new Vector2(4f, 2f), "Key", "State_PZ_ChestKey");
        var keyGo = Obj("KeySwitch", r0, new Vector2(6f, 2f), "Interactable");
        Saved(keyGo.AddComponent<ActivateableInteractKey>(), "State_PZ_KeySwitch");
        var keySwitch = Entity<KeySwitch>(keyGo, new Vector2(0.8f, 0.8f));
        Door("Door_Key", r0, new Vector2(6f, 0.5f), keySwitch.GetComponent<Activateable>());

        // Two one-way crystals chained: when both are on, the wall (ShowHide, inverted) goes.
        var a = HitSwitch("Crystal_A", r0, new Vector2(10f, 7f), "State_PZ_CrystalA", true);
        var b = HitSwitch("Crystal_B", r0, new Vector2(12f, 7f), "State_PZ_CrystalB", true);
        var wall = Obj("Wall_Chain", r0, new Vector2(11f, 8.5f), "Obstacle");
        wall.AddComponent<ActivateableChain>().triggers = new Activateable[] { a.GetComponent<Activateable>(), b.GetComponent<Activateable>() };
        wall.AddComponent<BoxCollider2D>().size = new Vector2(4f, 1f);
        wall.AddComponent<ShowHide>().invert = true;

        // A timed crystal lowers a peg for three seconds.
        var timer = HitSwitch("TimerSwitch", r0, new Vector2(14f, 7f), null, false, 3f);
        Peg("Peg_Timer", r0, new Vector2(14f, 5.5f), timer.GetComponent<Activateable>(), true);

        // A pressure plate holding a block raises a platform.
        var plateGo = Obj("PressurePlate", r0, new Vector2(2f, 2f), "Pressure");
        var plate = Entity<PressurePlate>(plateGo, new Vector2(1.2f, 1.2f), true);
        Platform("Platform_Plate", r0, new Vector2(2f, 0.5f), plate.GetComponent<Activateable>(), false);
        Block("Block", r0, new Vector2(3.5f, 3.5f));

        // A pad that is on while Steven stands on it raises a platform.
        var pad = Obj("StepPad", r0, new Vector2(13f, 2f));
        pad.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
        pad.GetComponent<BoxCollider2D>().isTrigger = true;
        pad.AddComponent<ActivateableColliderTrigger>();
        Platform("Platform_Step", r0, new Vector2(14.5f, 2f), pad.GetComponent<Activateable>(), false);

        // A gear pad wound by Amethyst's roll raises a platform.
        var gearGo = Obj("GearPad", r0, new Vector2(10f, 2f), "Wind");
        gearGo.AddComponent<ActivateableWind>().windTime = 2f;
        var gear = Entity<GearPad>(gearGo, new Vector2(1f, 1f), true);
        Platform("Platform_Gear", r0, new Vector2(10f, 0.5f), gear.GetComponent<Activateable>(), false);

        // An obelisk turned by interacting (its trigger) or hitting; at Pink it opens a door.
        var obGo = Obj("Obelisk", r0, new Vector2(4f, 5f), "Interactable");
        obGo.AddComponent<Activateable>();
        var sk = Build.Child("Skeleton", obGo.transform).AddComponent<SkeletonAnimation>();
        sk.skeletonData = new Spine.SkeletonData();
        foreach (var n in new[] { "Blue", "Pink", "Yellow", "White" }) sk.skeletonData.Animations.Add(new Spine.Animation(n, 0.5f));
        var trig = Build.Child("ObeliskTrigger", obGo.transform);
        trig.layer = Layer("Interactable");
        trig.AddComponent<ActivateableInteract>();
        trig.AddComponent<CircleCollider2D>().radius = 0.5f;
        obGo.AddComponent<CircleCollider2D>().radius = 0.5f;
        obGo.AddComponent<ZoneObject>();
        var ob = obGo.AddComponent<Obelisk>();
        ob.spSecondary = new tk2dSprite[0];
        ob.interactTrigger = trig.GetComponent<ActivateableInteract>();
        ob.correctPos = Obelisk.ObeliskPosition.Pink;
        ob.chain = new Obelisk[0];
        ob.rotateSnd = Build.Clip("ObeliskRotate");
        Door("Door_Obelisk", r0, new Vector2(4f, 8.5f), obGo.GetComponent<Activateable>());

        // A lit torch imbues Pearl's spear with fire; a fire spear lights the unlit one (saved), which opens a door.
        ElementalTorch("Torch_Lit", r0, new Vector2(6f, 7f), true, null);
        var unlit = ElementalTorch("Torch_Unlit", r0, new Vector2(8f, 7f), false, "State_PZ_TorchUnlit");
        Door("Door_Fire", r0, new Vector2(8f, 8.5f), unlit.GetComponent<Activateable>());

        // A debug key (F9) toggles a peg.
        var dbg = Obj("DebugSwitch", r0, new Vector2(0.5f, 0.5f));
        dbg.AddComponent<ActivateableDebugKeyboard>().debugKey = KeyCode.F9;
        Peg("Peg_Debug", r0, new Vector2(1f, 4.5f), dbg.GetComponent<Activateable>(), false);

        // A checkpoint and a beacon (saved), lit by interacting.
        foreach (var name in new[] { "Checkpoint", "Beacon" }) {
            var go = Obj(name, r0, new Vector2(name == "Beacon" ? 14f : 12f, 4f), "Interactable");
            Saved(go.AddComponent<ActivateableInteract>(), name == "Beacon" ? "State_PZ_Beacon" : null);
            if (name == "Beacon") Entity<Beacon>(go, new Vector2(0.8f, 0.8f)).activatedBeam = Beam(go.transform);
            else Entity<Checkpoint>(go, new Vector2(0.8f, 0.8f)).activatedBeam = Beam(go.transform);
        }

        // A tall obstacle, faded out while the camera is in the room above.
        var tall = Obj("TallObstacle", r0, new Vector2(8f, 8.2f), "Obstacle");
        tall.AddComponent<tk2dSprite>();
        tall.AddComponent<BoxCollider2D>().size = new Vector2(3f, 1f);
        tall.AddComponent<TallObstacle>();

        // ---- room (1,0) ----
        // A pillar that falls over the pit when pulled (saved) or smashed.
        var pit = Obj("Pit", r1, new Vector2(22f, 6f), "Pit");
        pit.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        var pillarGo = Obj("Pillar", r1, new Vector2(20f, 6f), "Obstacle");
        pillarGo.AddComponent<tk2dSprite>();
        pillarGo.AddComponent<Renderer>();
        pillarGo.AddComponent<ZoneObject>();
        pillarGo.AddComponent<CircleCollider2D>().radius = 0.5f;
        var top = Obj("PillarTop", pillarGo.transform, new Vector2(20f, 7f), "Pullable");
        var topSprite = top.AddComponent<tk2dSprite>();
        top.AddComponent<Renderer>();
        top.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
        var pull = top.AddComponent<Pullable>();
        pull.saveStateEvent = "State_PZ_Pillar";
        pull.pullPoint = top.transform;
        var pillar = pillarGo.AddComponent<Pillar>();
        pillar.spSecondary = new tk2dSprite[0];
        pillar.topSprite = topSprite;
        pillar.pitCollider = pit.GetComponent<Collider2D>();
        pillar.deathSnds = Build.Clips("PillarFall", 1);

        // Bombs blow up rocks (Smashable, saved), switches and other bombs in their radius; a spawner refills them once
        // its activator (saved as State_BombSpawner) is on.
        var bomb = Bomb("BombPrefab", "Interactable", 0, 2f, 1f);  // in reach of Steven's shield; a hit sets off its delay
        var placed = Object.Instantiate(bomb.gameObject, r1);
        placed.name = "Bomb";
        placed.transform.position = new Vector2(20f, 2f);
        Rock("Rock", r1, new Vector2(21.5f, 1f), "State_PZ_Rock");
        Rock("Rock_Far", r1, new Vector2(20f, 4.5f), "State_PZ_RockFar");
        var spawnerGo = Obj("BombSpawner", r1, new Vector2(26f, 2f), "Interactable");
        var spawner = Entity<BombSpawner>(spawnerGo, new Vector2(1f, 1f));
        spawner.respawnDelay = 2f;
        spawner.bombPrefab = bomb;
        spawner.bombSpawnPoint = Build.Child("SpawnPoint", spawnerGo.transform).transform;
        Rock("Rock_Spawner", r1, new Vector2(27.2f, 2f), "State_PZ_RockSpawner");
        var actGo = Obj("BombSpawnerActivator", r1, new Vector2(28f, 4f), "Interactable");
        Saved(actGo.AddComponent<ActivateableInteract>(), "State_BombSpawner");
        Entity<BombSpawnerActivator>(actGo, new Vector2(0.8f, 0.8f)).inactiveColor = Color.grey;

        // Grass, cut by Steven's shield or Connie's dash and grown back when the room is shown again.
        for (int i = 0; i < 3; i++) {
            var g = Ent<Grass>("Grass" + i, r1, new Vector2(23f + i, 7.5f), "Interactable", new Vector2(0.8f, 0.8f), true);
            g.deathParticles = Build.Child("Cut", g.transform).AddComponent<ParticleSystem>();
        }

        // A torch lit while Steven is in the room (ActivateableNodeEnter).
        var roomTorchGo = Obj("Torch_Room", r1, new Vector2(30f, 8f), "Interactable");
        roomTorchGo.AddComponent<ActivateableNodeEnter>();
        TorchOn(roomTorchGo, false);

        Build.Finish();
    }

    // Adds the entity T to an object that may already hold its Activateable, with a sprite (unless it has one below it) and
    // a box collider.
    public static T Entity<T>(GameObject go, Vector2 size, bool trigger = false) where T : Entity
    {
        if (go.GetComponentsInChildren<tk2dSprite>(true).Length == 0) go.AddComponent<tk2dSprite>();
        go.AddComponent<Renderer>();
        go.AddComponent<ZoneObject>();
        var box = go.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = trigger;
        var e = go.AddComponent<T>();
        e.spSecondary = new tk2dSprite[0];
        e.deathSnds = Build.Clips(go.name + "Death", 1);
        return e;
    }

    static Torch TorchOn(GameObject go, bool lit)
    {
        var t = Entity<Torch>(go, new Vector2(0.6f, 0.6f));
        t.lit = lit;
        t.fireSprite = Build.Child("Fire", go.transform).AddComponent<SkeletonAnimation>();
        t.glowEffect = Build.Child("Glow", go.transform).AddComponent<ParticleSystem>();
        t.litSnd = Build.Clip("TorchLit");
        return t;
    }

    // A torch that a fire spear lights (an elemental activateable, saved under saveEvent) and that, lit, imbues passing
    // spears with fire.
    public static Torch ElementalTorch(string name, Transform parent, Vector2 pos, bool lit, string saveEvent, string layer = "Interactable")
    {
        return ElementalTorch(Obj(name, parent, pos, layer), lit, saveEvent);
    }

    // The same on go, a scene object or a prefab.
    public static Torch ElementalTorch(GameObject go, bool lit, string saveEvent = null)
    {
        var el = Saved(go.AddComponent<ActivateableElemental>(), saveEvent);
        el.activateElement = DamageType.Fire;
        el.spearMask = Characters.Mask("CharacterHit");
        var hc = Build.Child("HitCollider", go.transform);
        var hcCol = hc.AddComponent<CircleCollider2D>();
        hcCol.radius = 0.5f;
        hcCol.isTrigger = true;
        el.hitCollider = hc.AddComponent<HitCollider>();
        return TorchOn(go, lit);
    }

    // A block Garnet lifts and throws (and Amethyst pulls), heavy enough for pressure plates.
    static void Block(string name, Transform parent, Vector2 pos)
    {
        var blk = Ent<EntityInteractable>(name, parent, pos, "Throwable", new Vector2(0.8f, 0.8f));
        blk.gameObject.AddComponent<Rigidbody2D>();
        blk.gameObject.AddComponent<Throwable>();
    }

    static void Rock(string name, Transform parent, Vector2 pos, string saveEvent)
    {
        var rock = Ent<EntityInteractable>(name, parent, pos, "Interactable", new Vector2(0.8f, 0.8f));
        rock.gameObject.AddComponent<Smashable>().saveStateEvent = saveEvent;
    }

    // A bomb prefab: thrown or hit, it explodes after its delay (at once if that takes its health) and smashes the enemies
    // and interactables in its radius.
    public static Bomb Bomb(string name, string layer, int health, float radius, float delay)
    {
        var go = Build.Prefab(name);
        go.layer = Layer(layer);
        go.AddComponent<ZoneObject>();
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f); // Garnet's throw casts the box of what she holds
        go.AddComponent<ActivateableHit>().oneWay = true;
        go.AddComponent<Throwable>();
        Enemies.Skeleton(go.transform);
        var b = go.AddComponent<Bomb>();
        b.maxHealth = health;
        b.spSecondary = new tk2dSprite[0];
        b.damage = 2;
        b.explodeRadius = radius;
        b.explodeDelay = delay;
        b.explodeMask = Characters.Mask("Interactable", "Enemy");
        b.characterMask = Characters.Mask("Character");
        b.spawnSnd = Build.Clip("BombSpawn");
        b.chargeSnd = Build.Clip("BombCharge");
        b.bombEffectPrefab = Characters.Effect("BombEffect").gameObject;
        return b;
    }
}
