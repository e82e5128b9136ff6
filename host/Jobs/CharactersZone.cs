// Jobs 7-9's zone "Zone_Gems": four rooms (16 x 9) in a row, entered at "Default" in room (0,0). Room (0,0): the intro dialog
// that unlocks and spawns the gems (Fungus UnlockCharacter), a lever, a block and a pressure plate, a rock, a hook, a gear pad,
// a lit fire torch and an unlit one; room (1,0): two enemies that drop hearts; room (3,0): a heal aura (it heals while its
// room is active, so it is kept away from the enemies). Blank art, blank sounds.
using Fungus;
using UnityEngine;

public static class CharactersZone
{
    public static void Register()
    {
        Engine.RegisterScene("Zone_Gems", Zone_Gems);
        Build.Register("Dialogs/GemsIntro", GemsIntro());
        Build.Register("Dialogs/GemSwitchTutorial", Assets.Line(Assets.Dialog("GemSwitchTutorial"), "Steven: (draw a gem's shape to call that gem)"));
    }

    // The gems' intro: each is unlocked in the save and spawned beside the entrance; Garnet last, so she is the active gem.
    static Flowchart GemsIntro()
    {
        var f = Assets.Dialog("GemsIntro");
        Assets.Line(f, "Steven: (the gems come)");
        var gems = new[] { CharacterManager.Characters.Pearl, CharacterManager.Characters.Amethyst, CharacterManager.Characters.Garnet };
        for (int i = 0; i < gems.Length; i++) {
            var u = f.AddCommand<UnlockCharacter>("Start");
            Build.Set(u, "character", gems[i]);
            Build.Set(u, "movePosition", new Vector2(4.5f, 3.5f + i));
        }
        return Assets.Line(f, "Garnet: (we are with you)");
    }

    // The barn's way to this zone: a zone trigger Steven walks into.
    public static void Exit(Vector2 pos)
    {
        var go = Build.Root("Exit_Zone_Gems");
        go.transform.position = pos;
        var col = go.AddComponent<BoxCollider2D>();
        col.size = new Vector2(1f, 2f);
        col.isTrigger = true;
        go.AddComponent<ActivateableColliderTrigger>();
        var t = go.AddComponent<ZoneTrigger>();
        t.spSecondary = new tk2dSprite[0];
        t.zoneName = "Zone_Gems";
        t.zoneEntrance = "Default";
    }

    // An enemy that walks to Steven and hits him, poofs into a gem at zero health and can be bubbled.
    public static Enemy Enemy(string name, Transform parent, Vector2 pos)
    {
        var e = Enemies.Setup<Enemy>(Puzzles.Obj(name, parent, pos), 3, true);
        e.range = 0.9f;
        e.hitWindup = 0.3f;
        e.hitDelay = 0.2f;
        e.walkDelay = 0.3f;
        return e;
    }

    public static void Zone_Gems()
    {
        var settings = Scenes.ZoneGrid(4, 1, 16f, 9f);
        settings.zoneDrops = new[] { Enemies.Heart(4).gameObject };
        Scenes.Entrance("Default", new Vector2(3f, 4.5f));
        var r0 = settings.zone[0, 0].nodeFolder;
        var r1 = settings.zone[1, 0].nodeFolder;
        var r3 = settings.zone[3, 0].nodeFolder;

        var intro = Puzzles.Obj("GemsIntro_Dialog", r0, new Vector2(8f, 4.5f), "Default");
        intro.AddComponent<ActivateableNodeEnter>().onlyTriggerOnce = true;
        var dialog = intro.AddComponent<DialogTrigger>();
        dialog.dialogName = "GemsIntro";
        dialog.dialogOnlyShowOnce = true;

        // What Steven's tap uses, Garnet smashes, Amethyst whips and winds.
        Puzzles.Entity<EntityInteractable>(Puzzles.Obj("Lever", r0, new Vector2(3f, 7.5f), "Interactable"), new Vector2(0.8f, 0.8f))
            .gameObject.AddComponent<ActivateableInteract>().saveStateEvent = "State_Gems_Lever";
        Puzzles.Entity<EntityInteractable>(Puzzles.Obj("Rock", r0, new Vector2(6f, 7.5f), "Interactable"), new Vector2(0.8f, 0.8f))
            .gameObject.AddComponent<Smashable>().saveStateEvent = "State_Gems_Rock";
        var hook = Puzzles.Entity<EntityInteractable>(Puzzles.Obj("Hook", r0, new Vector2(9f, 7.5f), "Pullable"), new Vector2(0.6f, 0.6f));
        var pull = hook.gameObject.AddComponent<Pullable>();
        pull.saveStateEvent = "State_Gems_Hook";
        pull.pullPoint = Build.Child("PullPoint", hook.transform).transform;
        var gear = Puzzles.Obj("GearPad", r0, new Vector2(12f, 7.5f), "Wind");
        Puzzles.Saved(gear.AddComponent<ActivateableWind>(), "State_Gems_Gear").windTime = 0.5f;
        Puzzles.Entity<GearPad>(gear, new Vector2(1f, 1f), true);

        // Garnet lifts the block and throws it onto the plate (Amethyst can whip it there too).
        var block = Puzzles.Entity<EntityInteractable>(Puzzles.Obj("Block", r0, new Vector2(6f, 2f), "Throwable"), new Vector2(0.8f, 0.8f));
        block.gameObject.AddComponent<Rigidbody2D>();
        block.gameObject.AddComponent<Throwable>();
        var plate = Puzzles.Obj("PressurePlate", r0, new Vector2(10f, 2f), "Pressure");
        Puzzles.Saved(plate.AddComponent<ActivateablePressure>(), "State_Gems_Plate");
        Puzzles.Entity<PressurePlate>(plate, new Vector2(1.2f, 1.2f), true);

        // Pearl's spear passes the lit torch (fire) and lights the unlit one.
        Puzzles.ElementalTorch("Torch_Lit", r0, new Vector2(10f, 5f), true, null, "Torch");
        Puzzles.ElementalTorch("Torch_Unlit", r0, new Vector2(13f, 5f), false, "State_Gems_Torch", "Torch");

        Enemy("Enemy_A", r1, new Vector2(26f, 3f));
        Enemy("Enemy_B", r1, new Vector2(26f, 6f));

        var aura = Puzzles.Entity<EntityInteractable>(Puzzles.Obj("HealAura", r3, new Vector2(56f, 7f), "Default"), new Vector2(2f, 2f), true);
        aura.gameObject.AddComponent<HealAura>();
        Build.Finish();
    }
}
