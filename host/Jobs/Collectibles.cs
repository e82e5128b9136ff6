// Job 13's zone "Zone_Chests": chests holding a key, four yellow sigils, a pal, the costume chest and an item lying on
// the ground; the pals and items the pause screens list; the costume dialogs. Two rooms (16 x 9), entered at "Default".
using Spine.Unity;
using UnityEngine;

public static class Collectibles
{
    public static void Register()
    {
        Engine.RegisterScene("Zone_Chests", Zone_Chests);
        Build.Register("Dialogs/SkinsLocked", Assets.Line(Assets.Dialog("SkinsLocked"), "Steven: (locked: four sigils of each colour are needed)"));
        Build.Register("Dialogs/SkinsUnlocked", Assets.Line(Assets.Dialog("SkinsUnlocked"), "Steven: (a new costume)"));
    }

    // The pals the pals screen lists (a pal's id is the save event its chest sets).
    public static PalSpec[] Pals()
    {
        return new[] {
            new PalSpec { id = "Pal_Lion", name = "Pal.Lion", desc = "Pal.LionDesc", icon = Build.Sprite("PalLion") },
            new PalSpec { id = "Pal_Frog", name = "Pal.Frog", desc = "Pal.FrogDesc", icon = Build.Sprite("PalFrog") },
        };
    }

    // The items screen's list: the given ones and the shell lying in the chest zone.
    public static ItemSpec[] Items(ItemSpec[] items)
    {
        var all = new ItemSpec[items.Length + 1];
        items.CopyTo(all, 0);
        all[items.Length] = new ItemSpec { id = "Item_Shell", icon = Build.Sprite("ShellIcon"), max = 3 };
        return all;
    }

    // A chest holding an item ("Key", "Sigil_<Colour>", "Pal_<Name>" or another item id); opened by Steven's interact.
    public static Chest Chest(string name, Transform parent, Vector2 pos, string item, string saveEvent)
    {
        var go = Puzzles.Obj(name, parent, pos, "Interactable");
        go.AddComponent<ActivateableInteract>().saveStateEvent = saveEvent;
        go.AddComponent<ZoneObject>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.8f);
        Build.Child("Skeleton", go.transform).AddComponent<SkeletonAnimation>();
        var itemSprite = Build.Sprite2D<tk2dSprite>("Item", go.transform);
        itemSprite.color = Color.clear;
        var c = go.AddComponent<Chest>();
        c.spSecondary = new tk2dSprite[0];
        c.item = item;
        c.chestOpenSnds = Build.Clips("ChestOpen", 1);
        return c;
    }

    public static void Zone_Chests()
    {
        var settings = Scenes.ZoneGrid(2, 1, 16f, 9f);
        settings.zone[0, 0].chest = true;
        Scenes.Entrance("Default", new Vector2(8f, 4.5f));
        var r0 = settings.zone[0, 0].nodeFolder;

        Chest("Chest_Key", r0, new Vector2(2f, 7f), "Key", "State_CH_Key");
        for (int i = 0; i < 4; i++) Chest("Chest_Sigil" + i, r0, new Vector2(4f + 2f * i, 7f), "Sigil_Yellow", "State_CH_Sigil" + i);
        Chest("Chest_Pal", r0, new Vector2(13f, 7f), "Pal_Lion", null);

        // The costume chest: opens once all four colours have four sigils, then swaps the costume each time.
        var cos = Puzzles.Obj("Chest_Costume", r0, new Vector2(3f, 2f), "Interactable");
        cos.AddComponent<ActivateableInteract>();
        cos.AddComponent<ZoneObject>();
        cos.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.8f);
        Build.Child("Skeleton", cos.transform).AddComponent<SkeletonAnimation>();
        var skins = cos.AddComponent<ChestSkins>();
        skins.spSecondary = new tk2dSprite[0];
        skins.chestOpenSnds = Build.Clips("ChestOpen", 1);
        skins.zipSnd = Build.Clip("Zip");

        // A shell lying on the ground, picked up by interacting (saved).
        var shellGo = Puzzles.Obj("Shell", r0, new Vector2(13f, 2f), "Interactable");
        shellGo.AddComponent<ActivateableInteract>().saveStateEvent = "State_CH_Shell";
        shellGo.AddComponent<tk2dSprite>();
        shellGo.AddComponent<ZoneObject>();
        shellGo.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
        var shell = shellGo.AddComponent<InteractableItem>();
        shell.spSecondary = new tk2dSprite[0];
        shell.item = "Item_Shell";
        Build.Finish();
    }
}
