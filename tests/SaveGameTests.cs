/*
 * Writes progress through GM.SG, restarts, and reads it back with LoadSave, checking that items,
 * events, unlocked characters and zone fields keep only what SaveToDisk wrote, and that Reset
 * leaves a fresh save.
 */
using UnityEngine;
using Xunit;

public class SaveGameTests : GameTest
{
    [Fact]
    public void ProgressIsKeptAcrossRestarts()
    {
        GM.SG.SetItem("Key", 2);
        // IncItem adds one to the stored 2, so the save reads back 3.
        GM.SG.IncItem("Key");
        GM.SG.SetEvent("Glyph_Time", true);
        GM.SG.UnlockCharacter(CharacterManager.Characters.Pearl);
        GM.SG.zone = "Zone_Barn";
        GM.SG.zoneEntrance = "Default";
        GM.SG.lastGem = (int)CharacterManager.Characters.Pearl;
        GM.SG.SaveToDisk();

        Restart();
        var save = LoadSave();

        Assert.Equal(3, save.GetItem("Key"));
        Assert.True(save.GetEvent("Glyph_Time"));
        Assert.True(save.CharacterUnlocked(CharacterManager.Characters.Pearl));
        Assert.False(save.CharacterUnlocked(CharacterManager.Characters.Amethyst));
        Assert.Equal("Zone_Barn", save.zone);
        Assert.Equal("Default", save.zoneEntrance);
        Assert.Equal((int)CharacterManager.Characters.Pearl, save.lastGem);
    }

    [Fact]
    public void UnsavedChangesAreLostAndResetClearsTheSave()
    {
        GM.SG.SetItem("Key", 1);
        GM.SG.SaveToDisk();
        // The 5 is set after SaveToDisk and never written, so the restart loads 1.
        GM.SG.SetItem("Key", 5);
        Restart();
        Assert.Equal(1, LoadSave().GetItem("Key"));

        // No SaveToDisk follows Reset, yet the save loaded after the restart is cleared: no keys,
        // Steven unlocked and GM.ITEM_STEVEN_HEALTH at 100.
        GM.SG.Reset();
        Restart();
        var save = LoadSave();
        Assert.Equal(0, save.GetItem("Key"));
        Assert.True(save.CharacterUnlocked(CharacterManager.Characters.Steven));
        Assert.Equal(100, save.GetItem(GM.ITEM_STEVEN_HEALTH));
    }
}
