// Host content of the book job: a zone with a target for each glyph (an illusion wall, four torches in a sequence, a clock
// with a past), entered from the dialogs' zone; the quick-travel panel and the glyphs of the book are in the "Zone" scene.
using UnityEngine;

public static class Book
{
    public const string Zone = "Zone_Abandoned_Ward";

    public static void Register()
    {
        Engine.RegisterScene(Zone, BookZone);
    }

    // An interactable entity on the glyphs' layer with a blank sprite.
    static GameObject Target(string name, Transform room, Vector2 pos)
    {
        var go = Puzzles.Obj(name, room, pos);
        go.layer = LayerMask.NameToLayer("Interactable");
        go.AddComponent<CircleCollider2D>().radius = 0.5f;
        go.AddComponent<ZoneObject>();
        Build.Sprite2D<tk2dSprite>("Sprite", go.transform);
        go.AddComponent<EntityInteractable>().spSecondary = new tk2dSprite[0];
        return go;
    }

    // Three rooms (16 x 9) in a row: the glyphs dialog and an illusion wall; four torches lit in order by the Sequence glyph
    // (a Z through them); a clock whose past lets the "Past" dialog play when Steven walks past x = 44.
    public static void BookZone()
    {
        var settings = Scenes.ZoneGrid(3, 1, 16f, 9f);
        Scenes.Entrance("Default", new Vector2(3f, 4.5f));
        Transform r0 = settings.zone[0, 0].nodeFolder, r1 = settings.zone[1, 0].nodeFolder, r2 = settings.zone[2, 0].nodeFolder;

        var glyphs = Puzzles.Obj("Glyphs_Dialog", r0, new Vector2(8f, 4.5f));
        Dialogs.Trigger<ActivateableNodeEnter>(glyphs, "Glyphs", true).GetComponent<ActivateableNodeEnter>().onlyTriggerOnce = true;
        Target("Wall", r0, new Vector2(12f, 4.5f)).AddComponent<BookIllusionTarget>();

        var corners = new[] { new Vector2(19f, 7f), new Vector2(29f, 7f), new Vector2(19f, 2f), new Vector2(29f, 2f) };
        for (int i = 0; i < 4; i++) {
            var torch = Target("Torch" + i, r1, corners[i]);
            torch.AddComponent<Activateable>().saveStateEvent = "Torch" + i + "_Lit";
            torch.AddComponent<BookSequenceTarget>().seq = (BookSequence)i;
        }

        var clock = Target("Clock", r2, new Vector2(40f, 4.5f)).AddComponent<BookTimeTarget>();
        clock.presentSprite = Build.Sprite2D<tk2dSprite>("Present", clock.transform);
        clock.pastSprite = Build.Sprite2D<tk2dSprite>("Past", clock.transform);
        var past = Puzzles.Obj("Past_Trigger", r2, new Vector2(44f, 4.5f));
        Dialogs.WalkIn(past);
        clock.enabledPast = new MonoBehaviour[] { Dialogs.Trigger<ActivateableColliderTrigger>(past, "Past", false) };
        clock.enabledPresent = new MonoBehaviour[0];
        Build.Finish();
    }
}
