// Host content of the dialogs and cutscenes job: the dialog flowcharts (Resources "Dialogs/<name>"), built with the project's
// own Fungus commands, the zone "Zone_Dialogs" with their triggers and props, and the dialog test scene "DialogTest".
using Fungus;
using Spine.Unity;
using UnityEngine;
using ZE;

public static class Dialogs
{
    public static void Register()
    {
        Engine.RegisterScene("Zone_Dialogs", Zone_Dialogs);
        Engine.RegisterScene("DialogTest", DialogTest);
        Build.Register("Dialogs/Talk", Talk());
        Build.Register("Dialogs/Gift", Gift());
        Build.Register("Dialogs/Farewell", Farewell());
        Build.Register("Dialogs/Glyphs", Glyphs());
        Build.Register("Dialogs/Past", Past());
        Build.Register("Dialogs/DEBUG_Skip", Assets.Line(Assets.Dialog("DEBUG_Skip"), "Nobody: (not played by the test screen)"));
    }

    // Adds a command to the "Start" block and sets its serialized fields from name/value pairs.
    public static T Cmd<T>(Flowchart f, params object[] fields) where T : Command
    {
        var c = f.AddCommand<T>("Start");
        for (int i = 0; i < fields.Length; i += 2) Build.Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    // Room 0 of Zone_Dialogs, walked into: the cutscene commands on characters, props and the camera, and an enemy made.
    public static Flowchart Talk()
    {
        var f = Assets.Line(Assets.Dialog("Talk"), "Connie: (Talk, line 1)");
        Cmd<AnimateCharacter>(f, "character", CharacterManager.Characters.Steven, "animName", "Wave", "skinName", "Happy", "flipX", true);
        Cmd<MoveCharacter>(f, "character", CharacterManager.Characters.Connie, "movePosition", new Vector2(6f, 3f));
        Cmd<FollowCamera>(f, "followObjectName", "Lion");
        Cmd<MoveProp>(f, "propName", "Lion", "moveObjectName", "LionSpot", "speed", 4f);
        Cmd<AnimateProp>(f, "propName", "Lion", "animName", "Roar", "flipX", true);
        Assets.Line(f, "Lion: (Talk, line 2)\nSteven: (Talk, line 3)");
        Cmd<MoveCamera>(f, "movePosition", new Vector2(8f, 4.5f), "moveDuration", 0.5f);
        Cmd<Flash>(f);
        var melon = Enemies.Setup<Enemy>(Build.Prefab("Watermelon"), 1, false);
        melon.hitWindup = melon.hitDelay = melon.attackDelay = melon.walkDelay = 0f;
        Cmd<CreateObject>(f, "prefab", melon.gameObject, "createdObjectName", "Watermelon", "createPosObjectName", "Crate");
        Cmd<DestroyObject>(f, "objName", "Crate");
        return Assets.Line(f, "Steven: (Talk, line 4)");
    }

    // Room 1, tapped (again and again): save values read into variables, a sigil given and the items shown after.
    public static Flowchart Gift()
    {
        var f = Assets.Dialog("Gift");
        var sigils = f.AddVariable<IntegerVariable>(GM.ITEM_WHITE_SIGILS);
        f.AddVariable<BooleanVariable>("Dialog_Talk");
        Cmd<LoadSaveGameVariables>(f);
        Cmd<LoadItemCount>(f, "saveItemId", "Pals", "integerVariable", f.AddVariable<IntegerVariable>("palsCount"));
        Cmd<LoadEventState>(f, "saveEventId", "Zone_Barn", "booleanVariable", f.AddVariable<BooleanVariable>("barnVisited"));
        Cmd<IncrementItemCount>(f, "saveItemVar", sigils, "incAmount", 1);
        Cmd<ShowItems>(f);
        return Assets.Line(f, "Connie: (Gift, line 1)");
    }

    // Room 2, entered: Garnet joins, then off to the book's zone by teleport.
    public static Flowchart Farewell()
    {
        var f = Assets.Dialog("Farewell");
        Cmd<UnlockCharacter>(f, "character", CharacterManager.Characters.Garnet, "moveObjectName", "GarnetSpot");
        Assets.Line(f, "Garnet: (Farewell, line 1)");
        return Cmd<ZoneChange>(f, "zoneName", Book.Zone, "zoneEntranceName", "Default", "teleport", true).GetFlowchart();
    }

    // The book's zone, entered: the four glyphs learnt, the book shown in the dialog, a gesture hint, the book opened after.
    public static Flowchart Glyphs()
    {
        var f = Assets.Dialog("Glyphs");
        foreach (var shape in new[] { GestureShape.Illusion, GestureShape.Sequence, GestureShape.Time, GestureShape.Navigation })
            Cmd<SetEventState>(f, "saveEventVar", f.AddVariable<BooleanVariable>("Glyph_" + shape));
        Cmd<OpenBook>(f, "inDialog", true, "inDialogShowHide", true);
        Assets.Line(f, "Steven: (Glyphs, line 1)");
        Cmd<OpenBook>(f, "inDialog", true, "inDialogShowHide", false);
        Cmd<CreateGestureAnimation>(f, "prefab", GestureHint(), "gesture", DialogGestureAnimation.Gesture.Illusion, "createPosObjectName", "Wall");
        return Cmd<OpenBook>(f).GetFlowchart();
    }

    // The book's zone, only in the past: back to the title screen.
    public static Flowchart Past()
    {
        var f = Assets.Line(Assets.Dialog("Past"), "Steven: (Past, line 1)");
        return Cmd<ZoneChange>(f, "zoneName", "Title").GetFlowchart();
    }

    // The tutorial hint: a line drawn along the shape's points (here the Illusion triangle) again and again.
    public static DialogGestureAnimation GestureHint()
    {
        var go = Build.Prefab("GestureHint");
        var hint = go.AddComponent<DialogGestureAnimation>();
        hint.lineColor = Color.white;
        var shape = Build.Child("Illusion", go.transform);
        shape.AddComponent<DialogGestureShape>();
        foreach (var p in new[] { new Vector2(-2f, -1.5f), new Vector2(2f, -1.5f), new Vector2(0f, 2.5f), new Vector2(-2f, -1.5f) }) {
            var point = Build.Child("Point", shape.transform);
            point.transform.localPosition = p;
            point.AddComponent<DialogGesturePoint>();
        }
        return hint;
    }

    // A dialog started by the given Activateable on the object.
    public static DialogTrigger Trigger<A>(GameObject go, string dialog, bool once, bool repeatable = false) where A : Activateable
    {
        go.AddComponent<ZoneObject>();
        go.AddComponent<A>();
        var t = go.AddComponent<DialogTrigger>();
        t.spSecondary = new tk2dSprite[0];
        t.dialogName = dialog;
        t.dialogOnlyShowOnce = once;
        t.repeatable = repeatable;
        return t;
    }

    // A strip Steven walks through (a trigger collider the height of the room).
    public static void WalkIn(GameObject go)
    {
        var col = go.AddComponent<BoxCollider2D>();
        col.size = new Vector2(1f, 9f);
        col.isTrigger = true;
    }

    // Three rooms (16 x 9) in a row: Talk when walking past x = 10, Gift when tapping the sign, Farewell on entering the last.
    public static void Zone_Dialogs()
    {
        var settings = Scenes.ZoneGrid(3, 1, 16f, 9f);
        Scenes.Entrance("Default", new Vector2(4f, 4.5f));
        Transform r0 = settings.zone[0, 0].nodeFolder, r1 = settings.zone[1, 0].nodeFolder, r2 = settings.zone[2, 0].nodeFolder;

        var talk = Puzzles.Obj("Talk_Trigger", r0, new Vector2(10f, 4.5f));
        WalkIn(talk);
        Trigger<ActivateableColliderTrigger>(talk, "Talk", true);
        var lion = Puzzles.Obj("Lion", r0, new Vector2(13f, 7f)).AddComponent<DialogProp>();
        Build.Child("Skeleton", lion.transform).AddComponent<SkeletonAnimation>();
        lion.walkAnim = "Walk";
        lion.idleAnim = "Idle";
        Puzzles.Obj("LionSpot", r0, new Vector2(15f, 7f));
        Puzzles.Obj("Crate", r0, new Vector2(12f, 2f));

        var sign = Puzzles.Obj("Gift_Sign", r1, new Vector2(24f, 6f));
        sign.layer = LayerMask.NameToLayer("Interactable");
        sign.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
        Trigger<ActivateableInteract>(sign, "Gift", false, true);

        var farewell = Puzzles.Obj("Farewell_Dialog", r2, new Vector2(40f, 4.5f));
        Trigger<ActivateableNodeEnter>(farewell, "Farewell", true).GetComponent<ActivateableNodeEnter>().onlyTriggerOnce = true;
        Puzzles.Obj("GarnetSpot", r2, new Vector2(42f, 6f));
        Build.Finish();
    }

    // The dialog test screen: every dialog's conversations one after another, and a way back to the title.
    public static void DialogTest()
    {
        Build.MainCamera();
        var canvas = Scenes.Canvas("DialogTestCanvas");
        var ui = canvas.gameObject.AddComponent<DialogTestUI>();
        Build.Button("BackButton", canvas, ui.BackToTitle, "Menu.Back");
        Scenes.LoadingUI(canvas);
        Build.Finish();
    }
}
