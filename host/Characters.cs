// The character prefabs of the "Zone" scene (Steven, Connie, Garnet, Amethyst, Pearl, in id order) with their skills, the
// movement prefab and the small effect/guide prefabs the skills clone; blank art and sounds.
using Pathfinding;
using Spine.Unity;
using UnityEngine;

public static class Characters
{
    /// <summary>
    /// Builds one bitmask from layer names by passing them to LayerMask.GetMask. Mask("Enemy",
    /// "Obstacle") sets both layers' bits, so a query with it meets either layer.
    /// </summary>
    public static int Mask(params string[] layers) { return LayerMask.GetMask(layers); }

    // Indexed by CharacterManager.Characters.
    public static CharacterEntity[] All()
    {
        // Every call builds fresh prefabs, because each helper below calls Build.Prefab, which
        // makes a new GameObject. The array order must stay in step with the
        // CharacterManager.Characters ids that index it.
        return new CharacterEntity[] { Steven(), Connie(), Garnet(), Amethyst(), Pearl() };
    }

    /// <summary>
    /// Holds what every character shares: the Character layer, a 2D body, a circle collider of the
    /// given radius, a ZoneObject, a "Skeleton" child with its animation and a "Reflection" child
    /// with a sprite and animator. Then it adds the T component and fills the fields a scene file
    /// would serialize.
    /// </summary>
    static T Character<T>(string name, CharacterManager.Characters id, int maxHealth, float radius, float speed) where T : CharacterEntity
    {
        var go = Build.Prefab(name);
        go.layer = LayerMask.NameToLayer("Character");
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>().radius = radius;
        go.AddComponent<ZoneObject>();
        Build.Child("Skeleton", go.transform).AddComponent<SkeletonAnimation>();
        var reflection = Build.Child("Reflection", go.transform);
        reflection.AddComponent<tk2dSprite>();
        reflection.AddComponent<tk2dSpriteAnimator>();

        // Build.Prefab keeps the prefab's lifecycle from running, so these fields are already in
        // place when a clone's Awake first runs.
        var c = go.AddComponent<T>();
        c.id = id;
        c.maxHealth = maxHealth;
        c.shadow = Build.Sprite2D<tk2dSprite>("Shadow", go.transform);
        c.spSecondary = new tk2dSprite[0];
        // Effect returns the animator, so .gameObject is taken. Each character gets its own
        // teleport effect prefab.
        c.teleportEffectPrefab = Effect("TeleportEffect").gameObject;
        // The movement prefab carries this character's speed. Steven moves at 4 and the others at
        // 4.5.
        c.movementPrefab = Movement(speed);
        // Clips(name, 2) yields clips named name+"0" and name+"1", for example "StevenDeath0" and
        // "StevenDeath1". Build caches clips by name, so a repeated name returns the same clip.
        c.deathSnds = Build.Clips(name + "Death", 2);
        c.hitSnds = Build.Clips(name + "Hit", 2);
        return c;
    }

    /// <summary>
    /// Builds a separate prefab that holds path following at the given speed, with paths capped at
    /// 50 units. Its modifiers smooth paths into segments of at most 0.5 and raycast against the
    /// Obstacle layer.
    /// </summary>
    public static PathingRigidbodyLerp Movement(float speed)
    {
        var go = Build.Prefab("Movement");
        var p = go.AddComponent<PathingRigidbodyLerp>();
        p.speed = speed;
        p.maxPathDistance = 50f;
        go.AddComponent<SimpleSmoothModifier>().maxSegmentLength = 0.5f;
        go.AddComponent<Raycast2DModifier>().mask = Mask("Obstacle");
        return p;
    }

    // A one-shot sprite animation that removes itself when done (hit and teleport effects).
    public static tk2dSpriteAnimator Effect(string name)
    {
        var go = Build.Prefab(name);
        go.AddComponent<tk2dSprite>();
        var a = go.AddComponent<tk2dSpriteAnimator>();
        // playAutomatically makes a clone start its animation without any call.
        // AutoDestroySpriteAnim handles removal once the animation has played.
        a.playAutomatically = true;
        go.AddComponent<AutoDestroySpriteAnim>();
        return a;
    }

    /// <summary>
    /// Each call makes a new prefab, so Steven, Amethyst and Pearl each hold their own move guide.
    /// </summary>
    public static MoveGuide MoveGuide()
    {
        var go = Build.Prefab("MoveGuide");
        var g = go.AddComponent<MoveGuide>();
        g.moveCircle = Build.Sprite2D<tk2dSprite>("Circle", go.transform);
        return g;
    }

    /// <summary>
    /// The name parameter lets callers give a guide its own prefab name. Garnet's smash uses the
    /// default.
    /// </summary>
    public static CircleGuide CircleGuide(string name = "CircleGuide")
    {
        var go = Build.Prefab(name);
        var g = go.AddComponent<CircleGuide>();
        g.outerCircle = Build.Sprite2D<tk2dSprite>("Outer", go.transform);
        g.innerCircle = Build.Sprite2D<tk2dSprite>("Inner", go.transform);
        return g;
    }

    public static ArrowGuide ArrowGuide()
    {
        var go = Build.Prefab("ArrowGuide");
        var g = go.AddComponent<ArrowGuide>();
        g.arrow = Build.Sprite2D<tk2dSlicedSprite>("Arrow", go.transform);
        return g;
    }

    public static SkeletonAnimation SkeletonEffect(string name)
    {
        return Build.Prefab(name).AddComponent<SkeletonAnimation>();
    }

    public static Steven Steven()
    {
        // Steven has 12 health, a 0.3 collider radius and speed 4. Three skill components are then
        // added to the same object.
        var s = Character<Steven>("Steven", CharacterManager.Characters.Steven, 12, 0.3f, 4f);
        s.lowHealthSnd = Build.Clip("LowHealth");
        s.walkSnds = Build.Clips("StevenWalk", 2);
        s.walkWaterSnds = Build.Clips("StevenWalkWater", 2);

        var move = s.gameObject.AddComponent<StevenMoveInteractPop>();
        move.range = 0.8f;
        move.interactMask = Mask("Interactable");
        move.moveGuidePrefab = MoveGuide();
        move.popSnd = Build.Clip("Pop");
        move.interactSnd = Build.Clip("Interact");

        var bubble = s.gameObject.AddComponent<StevenBubble>();
        bubble.range = 10f;
        bubble.bubbleMask = Mask("EnemyGem");
        bubble.maxRadius = 3f;
        bubble.bubbleSnd = Build.Clip("Bubble");

        // The shield effect prefab keeps its trigger collider (radius 0.5) and skeleton on a
        // "Shield" child, not on the prefab's root.
        var shieldFx = Build.Prefab("ShieldEffect");
        var shield = Build.Child("Shield", shieldFx.transform);
        shield.AddComponent<SkeletonAnimation>();
        var shieldCol = shield.AddComponent<CircleCollider2D>();
        shieldCol.radius = 0.5f;
        shieldCol.isTrigger = true;
        // Despite the variable's name, this is the StevenShield skill. It hits Enemy and
        // Interactable layers out to range 6.
        var throwSkill = s.gameObject.AddComponent<StevenShield>();
        throwSkill.range = 6f;
        throwSkill.damage = 1;
        throwSkill.hitMask = Mask("Enemy", "Interactable");
        throwSkill.hitEffectPrefab = Effect("ShieldHit");
        throwSkill.shieldEffectPrefab = shieldFx;
        throwSkill.throwSnds = Build.Clips("ShieldThrow", 2);
        throwSkill.shieldBreakSnd = Build.Clip("ShieldBreak");
        return s;
    }

    public static Connie Connie()
    {
        // Connie has the same 12 health and 0.3 radius as Steven, but moves at 4.5.
        var c = Character<Connie>("Connie", CharacterManager.Characters.Connie, 12, 0.3f, 4.5f);
        c.walkSnds = Build.Clips("ConnieWalk", 2);
        c.walkWaterSnds = Build.Clips("ConnieWalkWater", 2);

        // The grass-clear trigger (tag GrassClear, radius 1) is a child of the character prefab,
        // so it is cloned with her. The slash skill is handed its collider.
        var area = Build.Child("GrassClearArea", c.transform);
        area.tag = "GrassClear";
        var areaCol = area.AddComponent<CircleCollider2D>();
        areaCol.radius = 1f;
        areaCol.isTrigger = true;
        var slash = c.gameObject.AddComponent<ConnieSlash>();
        slash.range = 4f;
        slash.hitMask = Mask("Enemy");
        slash.obstacleMask = Mask("Obstacle");
        slash.damage = 1;
        slash.knockback = 1f;
        slash.grassClearArea = areaCol;
        slash.dashSnd = Build.Clip("Dash");
        slash.attackSnds = Build.Clips("Slash", 2);
        slash.attackJumpSnds = Build.Clips("SlashJump", 2);
        slash.hitEffectPrefab = Effect("SlashHit");
        return c;
    }

    /// <summary>
    /// Shared by all three Gems: 8 health, a 0.4 radius, speed 4.5, a 1-unit melee range every 1
    /// second, and taunt clips named after the Gem.
    /// </summary>
    static T Gem<T>(string name, CharacterManager.Characters id) where T : CharacterGem
    {
        var g = Character<T>(name, id, 8, 0.4f, 4.5f);
        g.meleeRange = 1f;
        g.meleeInterval = 1f;
        g.tauntSnds = Build.Clips(name + "Taunt", 2);
        return g;
    }

    public static Garnet Garnet()
    {
        var g = Gem<Garnet>("Garnet", CharacterManager.Characters.Garnet);
        var pickup = g.gameObject.AddComponent<GarnetPickup>();
        pickup.range = 1f;
        pickup.pickUpMask = Mask("Throwable");
        pickup.pickupParent = Build.Child("PickupParent", g.transform).transform;
        pickup.liftSnds = Build.Clips("Lift", 2);
        pickup.throwSnd = Build.Clip("Throw");
        // GarnetThrow is fetched, not added, so it must already be on the object once Garnet has
        // been added. No line here adds it.
        var throwSkill = g.GetComponent<GarnetThrow>();
        throwSkill.range = 6f;
        throwSkill.damage = 2;
        throwSkill.throwSpeed = 12f;
        throwSkill.throwMask = Mask("Enemy", "Obstacle");
        throwSkill.pressureMask = Mask("Pressure");
        throwSkill.pitMask = Mask("Pit");
        // The smash strikes Enemy and Interactable layers within 1.5 units, 0.5 seconds after it
        // starts. It shows a red circle guide and a SmashAoE skeleton effect.
        var smash = g.gameObject.AddComponent<GarnetSmash>();
        smash.range = 1.5f;
        smash.smashMask = Mask("Enemy", "Interactable");
        smash.damage = 2;
        smash.hitDelay = 0.5f;
        smash.smashSnds = Build.Clips("Smash", 2);
        smash.smashGuidePrefab = CircleGuide();
        smash.guideColor = Color.red;
        smash.smashAoEPrefab = SkeletonEffect("SmashAoE");
        return g;
    }

    public static CharacterGem Amethyst()
    {
        // Amethyst uses the base CharacterGem type itself rather than a subclass. Its skills come
        // only from the components added below.
        var a = Gem<CharacterGem>("Amethyst", CharacterManager.Characters.Amethyst);
        var hitGo = Build.Child("RollHit", a.transform);
        // The roll's trigger radius of 0.6 matches rollHitRadius below. The HitCollider sits on
        // this same child.
        var hitCol = hitGo.AddComponent<CircleCollider2D>();
        hitCol.radius = 0.6f;
        hitCol.isTrigger = true;
        var roll = a.gameObject.AddComponent<AmethystRoll>();
        roll.range = 1f;
        roll.rollRange = 6f;
        roll.rollHitRadius = 0.6f;
        roll.obstacleMask = Mask("Obstacle");
        roll.hitMask = Mask("Enemy");
        roll.windMask = Mask("Wind");
        roll.damage = 1;
        roll.hitCollider = hitGo.AddComponent<HitCollider>();
        roll.spinSnd = Build.Clip("Spin");
        // The pull reaches Pullable and Throwable objects within 6 units. It also keeps a Pressure
        // mask, a move guide, a whip anchor child and two blank whip textures.
        var pull = a.gameObject.AddComponent<AmethystPull>();
        pull.range = 6f;
        pull.pullRange = 6f;
        pull.pullMask = Mask("Pullable", "Throwable");
        pull.pressureMask = Mask("Pressure");
        pull.pullSnds = Build.Clips("Pull", 2);
        pull.moveGuidePrefab = MoveGuide();
        pull.whipFollow = Build.Child("WhipFollow", a.transform).transform;
        pull.whipTexture = Build.Texture("Whip");
        pull.whipEndTexture = Build.Texture("WhipEnd");
        return a;
    }

    public static Pearl Pearl()
    {
        var p = Gem<Pearl>("Pearl", CharacterManager.Characters.Pearl);
        // The spear is a separate prefab with a trigger collider, a 2D body, a skeleton child and
        // the projectile component. The PearlSpear skill receives it as spearPrefab.
        var spearGo = Build.Prefab("Spear");
        spearGo.layer = LayerMask.NameToLayer("CharacterHit");  // what a character throws: it passes the characters
        Build.Child("Skeleton", spearGo.transform).AddComponent<SkeletonAnimation>();
        var spearCol = spearGo.AddComponent<CircleCollider2D>();
        spearCol.radius = 0.3f;
        spearCol.isTrigger = true;
        spearGo.AddComponent<Rigidbody2D>();
        var spearProjectile = spearGo.AddComponent<PearlSpearProjectile>();
        var spear = p.gameObject.AddComponent<PearlSpear>();
        spear.range = 8f;
        spear.throwRange = 8f;
        spear.hitMask = Mask("Enemy", "Interactable", "Obstacle");
        spear.damage = 1;
        spear.throwSnds = Build.Clips("SpearThrow", 2);
        spear.spearGuidePrefab = ArrowGuide();
        spear.moveGuidePrefab = MoveGuide();
        spear.hitEffectPrefab = Effect("SpearHit");
        spear.spearPrefab = spearProjectile;
        return p;
    }
}
