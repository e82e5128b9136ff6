/*
 * These tests press the cheat buttons through the same "click" command the host runs, and send
 * keys with "key" and "hold". DebugText reads the legacy UI Text on the object named "DebugText".
 * Each cheat is checked through the save, and the reset through a save loaded again from disk.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugToolTests : GameTest
{
    static void Click(string name) { Commands.Run("click " + name); }
    /// <summary>
    /// The component read is UnityEngine.UI.Text, not a TextMeshPro label.
    /// </summary>
    static string DebugText() { return GameObject.Find("DebugText").GetComponent<Text>().text; }

    // The cheat panel in the pause screen: keys, glyphs, pals, characters and checkpoints, a jump to a zone, a reset of the save.
    [Fact]
    public void CheatPanelUnlocksJumpsAndResets()
    {
        EnterZone("Zone_Debug");
        // The cheat buttons sit in the pause screen, which is why each group starts by clicking
        // PauseButton.
        Click("PauseButton");
        Click("DebugAddKey");
        Click("DebugUnlockGlyphs");
        Click("DebugUnlockPals");
        // One key, both glyphs and four pink sigils are expected. The "Pals" item must equal the
        // number of pal entries, each with its event set.
        Assert.Equal(1, GM.Z.Keys);
        Assert.True(GM.SG.GetEvent("Glyph_Time") && GM.SG.GetEvent("Glyph_Navigation"));
        Assert.Equal(4, GM.SG.GetItem("Sigil_Pink"));
        Assert.Equal(GM.SG.GetItem("Pals"), PalsUI.I.palData.pals.Length);
        Assert.All(PalsUI.I.palData.pals, p => Assert.True(GM.SG.GetEvent(p.id)));

        // Unlocking characters returns the game to Game state, so the pause screen is opened again
        // before each later cheat.
        Click("DebugUnlockCharacters");
        Assert.True(RunUntil(() => GM.state == GM.GameState.Game));
        Assert.True(GM.SG.CharacterUnlocked(CharacterManager.Characters.Garnet) && GM.SG.CharacterUnlocked(CharacterManager.Characters.Pearl));
        Click("PauseButton");
        Click("DebugUnlockCheckpoints");
        Assert.True(RunUntil(() => GM.state == GM.GameState.Game));
        Assert.True(GM.SG.GetEvent("Zone_Library_Nine") && GM.SG.GetEvent("Zone_Boss_Moth"));

        Click("PauseButton");
        // A zone button's name is "DebugZone_" followed by the zone name.
        Click("DebugZone_Zone_Barn");
        Assert.True(RunUntil(() => GM.state == GM.GameState.Game && ZoneManager.nextZone == "Zone_Barn"));
        Click("PauseButton");
        Click("DebugResetData");
        // The reset lands on the title with the time scale at 1. A save read again from disk no
        // longer holds the earlier unlocks.
        Assert.True(RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Title"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(LoadSave().GetEvent("Glyph_Time"));
        Assert.False(LoadSave().CharacterUnlocked(CharacterManager.Characters.Garnet));
    }

    // Left shift held unlocks only Amethyst.
    [Fact]
    public void ShiftUnlocksOnlyAmethyst()
    {
        EnterZone("Zone_Debug");
        Click("PauseButton");
        // Left shift is held before the click so that the character cheat sees it.
        Commands.Run("hold LeftShift");
        Click("DebugUnlockCharacters");
        Assert.True(GM.SG.CharacterUnlocked(CharacterManager.Characters.Amethyst));
        Assert.False(GM.SG.CharacterUnlocked(CharacterManager.Characters.Garnet) || GM.SG.CharacterUnlocked(CharacterManager.Characters.Pearl));
    }

    // The debug key toggles its switch, kept in the save over a reload; the debug text shows the change and clears after its
    // time, a later line restarting the count.
    [Fact]
    public void DebugKeyTogglesItsSavedSwitchAndDebugTextClears()
    {
        EnterZone("Zone_Debug");
        Commands.Run("key F1");
        Assert.True(GM.SG.GetEvent("Debug_Switch"));
        Assert.Equal("Debug_Switch on", DebugText());
        // 1.5 s later a new line shows for 1 s. It is still there at 0.7 s and cleared at 1.2 s.
        Commands.Wait(1.5f);
        global::DebugText.Show("again", 1f);
        Commands.Wait(0.7f);
        Assert.Equal("again", DebugText());
        Commands.Wait(0.5f);
        Assert.Equal("", DebugText());

        // After the reload, a short wait lets the saved switch be restored; it reads as activated,
        // and F1 turns it off.
        ZoneManager.ReloadZone();
        Assert.True(RunUntil(() => GM.state == GM.GameState.Game));
        Commands.Wait(0.1f);
        Assert.True(Object.FindObjectOfType<ActivateableDebugKeyboard>().activated);
        Commands.Run("key F1");
        Assert.False(GM.SG.GetEvent("Debug_Switch"));
        Assert.Equal("Debug_Switch off", DebugText());
    }
}
