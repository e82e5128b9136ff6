// Host content of the debug tools job: the cheat panel (DebugUI) inside the pause screen and the debug text of the "Zone"
// scene, and a zone "Zone_Debug" with a switch toggled by a debug key (F1), whose changes the debug text shows.
using UnityEngine;
using UnityEngine.UI;

public static class DebugTools
{
    public static void Register()
    {
        Engine.RegisterScene("Zone_Debug", Zone_Debug);
    }

    // Called by Scenes.Zone with its canvas: the cheat panel's buttons (as wired in the scene) and the debug text.
    public static void Zone(RectTransform canvas)
    {
        var pause = canvas.Find("PauseUI");
        var panel = Build.Ui("DebugUI", pause);
        var ui = panel.gameObject.AddComponent<DebugUI>();
        ui.buttonPanel = Build.Ui("DebugButtons", panel);
        ui.palData = pause.Find("PalsPanel/PalsUI").GetComponent<PalsUI>().palData;
        // One jump button for each zone the host builds, so that a script reaches every job's content.
        foreach (var zone in new[] { "Zone_Barn", "Zone_Debug", "Zone_Gems", "Zone_Rooms", "Zone_Enemies", "Zone_Puzzles", "Zone_Chests",
                                     "Zone_Dialogs", "Zone_Abandoned_Ward", "Zone_Boss_Fable", "Zone_Boss_Jasper", "Zone_Boss_Moth", "Zone_Boss_Ruby" })
            Build.Button("DebugZone_" + zone, ui.buttonPanel, () => ui.Zone(zone));
        Build.Button("DebugUnlockCharacters", ui.buttonPanel, ui.UnlockAllCharacters);
        Build.Button("DebugUnlockCheckpoints", ui.buttonPanel, ui.UnlockAllCheckpoints);
        Build.Button("DebugUnlockPals", ui.buttonPanel, ui.UnlockAllPals);
        Build.Button("DebugAddKey", ui.buttonPanel, ui.AddKey);
        Build.Button("DebugUnlockGlyphs", ui.buttonPanel, ui.UnlockGlyphs);
        Build.Button("DebugResetData", ui.buttonPanel, ui.ResetData);

        var text = Build.Ui("DebugText", canvas);
        text.gameObject.AddComponent<DebugText>().txt = text.gameObject.AddComponent<Text>();
    }

    // One room (16 x 9) entered at "Default" with the debug switch; a developer's line shows its changes in the debug text.
    public static void Zone_Debug()
    {
        var settings = Scenes.ZoneGrid(1, 1, 16f, 9f);
        Scenes.Entrance("Default", new Vector2(8f, 4.5f));
        var sw = Build.Child("DebugSwitch", settings.zone[0, 0].nodeFolder).AddComponent<ActivateableDebugKeyboard>();
        sw.transform.position = new Vector2(12f, 4.5f);
        sw.debugKey = KeyCode.F1;
        sw.saveStateEvent = "Debug_Switch";
        sw.OnActivate += (on, restore) => { if (!restore) DebugText.Show("Debug_Switch " + (on ? "on" : "off"), 2f); };
        Build.Finish();
    }
}
