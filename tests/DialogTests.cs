/*
 * Drives the game through the zone "Zone_Dialogs" with simulated taps, frame steps and direct
 * ShowDialog calls, then checks the game state, save flags, character state machines and positions
 * once each cutscene ends. Each test starts from GameTest's reset engine and new save, so tests
 * that don't want the "Talk" cutscene mark it played before entering the zone. The helpers here
 * are polled through RunUntil: it advances frames until they hold or the time limit runs out.
 * State reads a private field by reflection, so it depends on CharacterEntity keeping a field
 * named "fsm" with a "State" property.
 */
using System.Linq;
using Fungus;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using C = CharacterManager.Characters;

// Dialogs and cutscenes: the zone "Zone_Dialogs", the book's zone and the flowcharts of host/Jobs/Dialogs.cs.
public class DialogTests : GameTest
{
    /// <summary>
    /// A tap is sent as a stroke of a single point at world coordinates (x, y).
    /// </summary>
    public static void Tap(float x, float y) { Commands.Stroke(new[] { new Vector2(x, y) }); }

    // The character's state machine state (CharacterEntity.fsm), by name.
    public static string State(CharacterEntity c)
    {
        // If the field is renamed, GetField returns null and this line throws instead of returning
        // a state.
        var fsm = typeof(CharacterEntity).GetField("fsm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c);
        // ToString gives the text that the tests compare against, such as "Inactive" or "Move".
        return fsm.GetType().GetProperty("State").GetValue(fsm).ToString();
    }

    /// <summary>
    /// Both conditions are needed: the dialog counts as over only when the state is back to Game
    /// and no Flowchart is left in the scene.
    /// </summary>
    public static bool Finished() { return GM.state == GM.GameState.Game && UnityEngine.Object.FindObjectOfType<Flowchart>() == null; }

    [Fact]
    public void WalkingIntoTheTriggerPlaysTheCutsceneOnceAndItsEnemyJoinsAfter()
    {
        EnterZone("Zone_Dialogs");
        // The zone starts with Steven and Connie; null slots in ActiveCharacters are skipped.
        Assert.Equal(new[] { "Steven", "Connie" }, Character.ActiveCharacters.Where(c => c != null).Select(c => c.name));
        // The object is kept inactive until the component's characters list is set, so the loader
        // sees "Connie" when it wakes; the count of 2 afterwards shows a character already present
        // is not added again.
        var more = new GameObject("MoreCharacters");
        more.SetActive(false);
        more.AddComponent<LoadDialogCharacters>().characters = new[] { "Connie" };
        more.SetActive(true);
        Assert.Equal(2, Character.ActiveCharacters.Count(c => c != null));
        var steven = GM.C.Get(C.Steven);
        var lion = GameObject.Find("Lion").GetComponent<DialogProp>();
        // Walking to (12, 4.5) takes Steven into the trigger of the "Talk" cutscene.
        Tap(12f, 4.5f);
        Assert.True(RunUntil(() => GM.state == GM.GameState.Dialog, 3f));
        // During the dialog Steven's state machine is held in "Inactive"; the last assertion
        // checks that he leaves it once combat starts.
        Assert.Equal("Inactive", State(steven));
        // The Crate disappearing shows that the flowchart ran its DestroyObject command; the test
        // allows up to 8 s for this.
        Assert.True(RunUntil(() => GameObject.Find("Crate") == null, 8f), "the dialog did not reach DestroyObject");
        Assert.Equal("Happy", steven.GetComponentInChildren<SkeletonAnimation>().skeleton.SkinName);
        Assert.True(steven.GetComponentInChildren<SkeletonAnimation>().skeleton.FlipX);
        // A 0.6 tolerance is used because the move ends near (6, 3) rather than exactly on it.
        Assert.True(Vector2.Distance(GM.C.Get(C.Connie).transform.position, new Vector2(6f, 3f)) < 0.6f);
        Assert.True(RunUntil(Finished, 3f));
        Assert.True(GM.SG.DialogPlayed("Talk"));
        Assert.Equal(new Vector3(15f, 7f, 0f), lion.transform.position);
        Assert.True(lion.GetComponentInChildren<SkeletonAnimation>().skeleton.FlipX);
        // Single also asserts that the dialog created exactly one Enemy.
        var melon = UnityEngine.Object.FindObjectsOfType<Enemy>().Single();
        Assert.Equal(new Vector3(12f, 2f, 0f), melon.transform.position);
        Assert.True(RunUntil(() => GM.Z.InCombat, 2f), "the enemy made by the dialog was not spawned after it");
        Assert.NotEqual("Inactive", State(steven));
    }

    [Fact]
    public void OnceOnlyDialogIsSkippedOnceItPlayedWhileARepeatableOnePlaysEachTime()
    {
        // Once "Talk" is saved as played, the zone disables its trigger, and ShowDialog with true
        // does nothing: the state stays Game and no Flowchart is created.
        GM.SG.MarkDialogPlayed("Talk");
        EnterZone("Zone_Dialogs");
        Assert.False(GameObject.Find("Talk_Trigger").GetComponent<Collider2D>().enabled);
        GM.D.ShowDialog("Talk", true);
        Assert.Equal(GM.GameState.Game, GM.state);
        Assert.Null(UnityEngine.Object.FindObjectOfType<Flowchart>());

        Tap(17f, 4.5f);
        // The first tap moves Steven into room 1; the test waits until the room change has
        // finished and play resumes.
        Assert.True(RunUntil(() => GM.Z.currentNodeX == 1 && GM.state == GM.GameState.Game, 6f));
        Commands.Wait(1f);
        // "Gift" is repeatable: each of the two taps on the sign plays it again and adds one
        // sigil, so after play n the count is n. The Paused state marks the item being shown after
        // the dialog.
        for (int n = 1; n <= 2; n++) {
            Tap(24f, 6f);
            Assert.True(RunUntil(() => GM.state == GM.GameState.Paused, 6f), "Gift did not play (time " + n + ")");
            Assert.Equal(n, GM.SG.GetItem(GM.ITEM_WHITE_SIGILS));
            ZoneUI.I.Pause();
            Commands.Wait(1f);
        }
    }

    // The save commands read the save into the flowchart's variables; the sigil is counted in both and shown after.
    [Fact]
    public void GiftReadsTheSaveIntoVariablesAndShowsTheSigilAfter()
    {
        // The save is seeded before entry so the flowchart's save commands have known values to
        // read: Pals 3, sigils 2.
        GM.SG.MarkDialogPlayed("Talk");
        GM.SG.SetItem("Pals", 3);
        GM.SG.SetItem(GM.ITEM_WHITE_SIGILS, 2);
        EnterZone("Zone_Dialogs");
        GM.D.ShowDialog("Gift", false);
        var f = UnityEngine.Object.FindObjectOfType<Flowchart>();
        var ints = f.GetComponents<IntegerVariable>().ToDictionary(v => v.Key, v => v.Value);
        var bools = f.GetComponents<BooleanVariable>().ToDictionary(v => v.Key, v => v.Value);
        Assert.Equal(3, ints["palsCount"]);
        // 2 saved + 1 from the gift = 3, already present in the flowchart variable right after
        // ShowDialog.
        Assert.Equal(3, ints[GM.ITEM_WHITE_SIGILS]);
        Assert.True(bools["barnVisited"]);
        // "Dialog_Talk" mirrors the MarkDialogPlayed call above.
        Assert.True(bools["Dialog_Talk"]);
        Assert.Equal(3, GM.SG.GetItem(GM.ITEM_WHITE_SIGILS));
        // showItem holds the sigil until it is shown; Paused below is that display after the
        // dialog.
        Assert.Equal(GM.ITEM_WHITE_SIGILS, GM.D.showItem);
        Assert.True(RunUntil(() => GM.state == GM.GameState.Paused, 3f), "the items were not shown after the dialog");
    }

    [Fact]
    public void FarewellUnlocksGarnetAndChangesZoneByTeleport()
    {
        GM.SG.MarkDialogPlayed("Talk");
        EnterZone("Zone_Dialogs");
        Tap(17f, 4.5f);
        Assert.True(RunUntil(() => GM.Z.currentNodeX == 1 && GM.state == GM.GameState.Game, 6f));
        // Tapping at x 33 enters the room whose entry plays "Farewell".
        Tap(33f, 4.5f);
        Assert.True(RunUntil(() => GM.C.Get(C.Garnet) != null, 8f), "Farewell did not play on entering the room");
        Assert.Equal(new Vector3(42f, 6f, 0f), GM.C.Get(C.Garnet).transform.position);
        Assert.True(GM.SG.CharacterUnlocked(C.Garnet));
        // The teleport points nextZone at the book's zone; a non-null zoneEntrance shows that the
        // new zone has loaded. Garnet is then checked to still exist after the change.
        Assert.True(RunUntil(() => ZoneManager.nextZone == Book.Zone && GM.state == GM.GameState.Game && GM.Z.zoneEntrance != null, 8f));
        Assert.NotNull(GM.C.Get(C.Garnet));
    }

    [Fact]
    public void PastDialogGoesBackToTitleKeepingTheSavedZone()
    {
        GM.SG.MarkDialogPlayed("Talk");
        EnterZone("Zone_Dialogs");
        GM.D.ShowDialog("Past", false);
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Title", 5f));
        // The return to Title leaves nextZone at this zone, so the saved zone is kept.
        Assert.Equal("Zone_Dialogs", ZoneManager.nextZone);
    }

    // A cutscene whose commands name missing things logs the errors and still runs to its end.
    [Fact]
    public void CommandsOnMissingThingsDoNotStallTheDialog()
    {
        // The "Broken" flowchart is built in code. Each command names a character, object or
        // position that this zone doesn't provide.
        var f = Assets.Dialog("Broken");
        Dialogs.Cmd<AnimateCharacter>(f, "character", C.Pearl, "animName", "Wave");
        Dialogs.Cmd<MoveCharacter>(f, "character", C.Pearl, "moveObjectName", "Nowhere");
        Dialogs.Cmd<AnimateProp>(f, "propName", "Nobody", "animName", "Roar");
        Dialogs.Cmd<AnimateProp>(f, "propName", "Crate", "animName", "Roar");
        Dialogs.Cmd<MoveProp>(f, "propName", "Nobody");
        Dialogs.Cmd<FollowCamera>(f, "followObjectName", "Nobody");
        Dialogs.Cmd<DestroyObject>(f, "objName", "Nobody");
        Dialogs.Cmd<CreateObject>(f, "createPosObjectName", "Nowhere");
        Dialogs.Cmd<CreateGestureAnimation>(f, "createPosObjectName", "Nowhere");
        Dialogs.Cmd<SetEventState>(f);
        // The conversation comes last, so reaching it and finishing shows that none of the
        // commands before it stalled the run.
        f.AddCommand<Conversation>("Start").ConversationText = "Steven: Still here.";
        // Without this, entering the zone would start the "Talk" cutscene.
        GM.SG.MarkDialogPlayed("Talk");
        EnterZone("Zone_Dialogs");
        Engine.RegisterResource("Dialogs/Broken", f);
        GM.D.ShowDialog("Broken", true);
        // The state is Dialog at once, so the flowchart really started before it ran to its end.
        Assert.Equal(GM.GameState.Dialog, GM.state);
        Assert.True(RunUntil(Finished, 3f));
        Assert.True(GM.SG.DialogPlayed("Broken"));
    }

    // A gem off screen is switched in at the spot, and the dialog goes on only once she has landed.
    [Fact]
    public void MovingAnInactiveGemWaitsForTheSwitch()
    {
        var f = Assets.Dialog("Switch");
        Dialogs.Cmd<MoveCharacter>(f, "character", C.Amethyst, "movePosition", new Vector2(6f, 3f));
        f.AddCommand<Conversation>("Start").ConversationText = "Amethyst: Here.";
        GM.SG.MarkDialogPlayed("Talk");
        // Garnet and Amethyst are unlocked so that Amethyst exists but isn't the active gem; she
        // becomes active through the switch.
        GM.SG.UnlockCharacter(C.Garnet);
        GM.SG.UnlockCharacter(C.Amethyst);
        EnterZone("Zone_Dialogs");
        Engine.RegisterResource("Dialogs/Switch", f);
        var text = Logged(log => {
            GM.D.ShowDialog("Switch", false);
            // Checked right after ShowDialog: the conversation line must not appear before the
            // switch has landed.
            Assert.DoesNotContain("Amethyst: Here.", log.ToString());
            Assert.True(RunUntil(Finished, 5f));
        });
        Assert.Contains("Amethyst: Here.", text);
        Assert.Same(GM.C.Get(C.Amethyst), GM.C.activeGem);
        Assert.True(Vector2.Distance(GM.C.activeGem.transform.position, new Vector2(6f, 3f)) < 0.6f);
    }

    // A prop without a skeleton plays its particles on "Start"/"Stop"; a skeleton prop goes back to idle after a one-shot.
    [Fact]
    public void PropsPlayTheirAnimationOrParticlesAndReturnToIdle()
    {
        GM.SG.MarkDialogPlayed("Talk");
        EnterZone("Zone_Dialogs");
        var lion = GameObject.Find("Lion").GetComponent<DialogProp>();
        var sk = lion.GetComponentInChildren<SkeletonAnimation>();
        // Before any command, the skeleton plays "Idle".
        Assert.Equal("Idle", sk.AnimationName);
        // With false, "Roar" plays once, and the prop then falls back to "Idle" on its own.
        lion.PlayAnim("Roar", false);
        Assert.True(RunUntil(() => sk.AnimationName == "Idle", 3f));
        lion.Move(new Vector3(13f, 4f), 3f);
        Commands.Wait(0.5f);
        Assert.Equal("Walk", sk.AnimationName);
        // Unity's Vector3 equality is approximate, so this compares arrival within a tiny
        // tolerance.
        Assert.True(RunUntil(() => lion.transform.position == new Vector3(13f, 4f), 1.5f));
        // The switch back to "Idle" shows up one frame after arrival.
        Commands.Frame();
        Assert.Equal("Idle", sk.AnimationName);

        var fire = new GameObject("Fire");
        fire.AddComponent<ParticleSystem>();
        var prop = fire.AddComponent<DialogProp>();
        // A frame passes so the new DialogProp starts before it is used; with no skeleton, "Start"
        // and "Stop" drive the ParticleSystem.
        Commands.Frame();
        prop.PlayAnim("Start", true);
        Assert.True(fire.GetComponent<ParticleSystem>().isPlaying);
        prop.PlayAnim("Stop", true);
        Assert.False(fire.GetComponent<ParticleSystem>().isPlaying);
    }

    // The test screen plays each dialog's conversations in turn, leaving out test, page and DEBUG dialogs.
    [Fact]
    public void DialogTestScreenPlaysEveryConversation()
    {
        Scenes.RegisterAll();
        // The test and page dialogs get marker lines, so the asserts below can check that the
        // screen left them out.
        Build.Register("Dialogs/TestDialog", Assets.Dialog("TestDialog")).AddCommand<Conversation>("Start").ConversationText = "A: test";
        Build.Register("Dialogs/Intro_Page", Assets.Dialog("Intro_Page")).AddCommand<Conversation>("Start").ConversationText = "A: page";
        var text = Logged(log => {
            Commands.Start("DialogTest");
            // The result is not asserted; the order checks below fail if "Past" was never reached.
            RunUntil(() => log.ToString().Contains("(Past, line 1)"), 60f);
        });
        Assert.DoesNotContain("A: test", text);
        Assert.DoesNotContain("A: page", text);
        Assert.DoesNotContain("(not played by the test screen)", text);
        int talk = text.IndexOf("Steven: (Talk, line 4)"), gift = text.IndexOf("Connie: (Gift, line 1)");
        // "Narrator:" must appear, and the Talk line must come before Gift's line, for example at
        // index 40 and 90.
        Assert.True(text.IndexOf("Narrator:") >= 0 && talk > 0 && gift > talk, text);
        Commands.Click("BackButton");
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Title", 2f));
    }

    // A tap on the sign while Steven is already walking turns the walk into the interaction: Gift plays.
    [Fact]
    public void TappingTheSignWhileWalkingPlaysItsDialog()
    {
        GM.SG.MarkDialogPlayed("Talk");
        EnterZone("Zone_Dialogs");
        Tap(17f, 4.5f);
        Assert.True(RunUntil(() => GM.Z.currentNodeX == 1 && GM.state == GM.GameState.Game, 6f));
        Commands.Wait(1f);
        // The tap at (30, 2) starts a walk; the check for "Move" confirms that Steven is walking
        // when the sign is tapped.
        Tap(30f, 2f);
        Commands.Wait(0.3f);
        Assert.Equal("Move", State(GM.C.Get(C.Steven)));
        Tap(24f, 6f);
        Assert.True(RunUntil(() => GM.state == GM.GameState.Dialog, 6f), "Gift did not play");
    }
}
