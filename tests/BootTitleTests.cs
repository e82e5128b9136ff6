using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs 1 and 2: the boot to the title screen and the title menu. Shared helpers of the title and localization tests.
public class BootTitleTests : TitleTest
{
    [Fact]
    public void BootsThroughTheIntrosToTheTitleAndKeepsTheTermsAgreement()
    {
        Scenes.RegisterAll();
        Commands.Start();
        Assert.True(RunUntil(() => Scene() == "SN_Intro", 0.2f));
        var notice = GameObject.Find("Background").GetComponent<Image>();
        Commands.Wait(1.5f);
        Assert.Equal(Color.clear, notice.color);
        Assert.True(RunUntil(() => Scene() == "Title", 3.5f));
        Assert.True(RunUntil(() => GM.state == GM.GameState.Game, 0.5f));
        Assert.True(Shown("AgreeButton"));
        Commands.Click("AgreeButton");
        Assert.False(Shown("AgreeButton"));

        RestartGame();
        Commands.Start();
        Assert.True(RunUntil(() => Scene() == "Title" && GM.state == GM.GameState.Game, 6f));
        Assert.False(Shown("AgreeButton"));
        Assert.True(Shown("PlayButton"));
    }

    // A new game starts in the intro cutscene; after a restart Play continues in the saved zone at the saved entrance.
    [Fact]
    public void PlayStartsANewGameInTheIntroCutsceneAndContinuesInTheSavedZoneAfterARestart()
    {
        ToTitle();
        Commands.Click("PlayButton");
        Assert.True(RunUntil(() => GM.Z != null && ZoneManager.nextZone == "Cutscene_Intro1", 2f));
        Assert.True(RunUntil(() => GM.state == GM.GameState.Game && ZoneManager.nextZone == "Zone_Barn"));
        GM.SG.zoneEntrance = "Door";  // as if Steven had last come in by the barn's door
        Commands.Quit();

        RestartGame();
        ToTitle();
        Commands.Click("PlayButton");
        Assert.True(RunUntil(() => GM.Z != null && GM.state == GM.GameState.Game));
        Assert.Equal("Zone_Barn", ZoneManager.nextZone);
        Assert.Equal(2, GM.Z.currentNodeX);
    }

    // After the end of the game Play goes back to the barn's start, not to the saved entrance.
    [Fact]
    public void PlayAfterTheEndOfTheGameGoesBackToTheBarnsStart()
    {
        GM.SG.MarkDialogPlayed("Intro1");
        GM.SG.zone = "Cutscene_End";
        GM.SG.zoneEntrance = "Door";
        ToTitle();
        Commands.Click("PlayButton");
        Assert.True(RunUntil(() => GM.Z != null && GM.state == GM.GameState.Game));
        Assert.Equal("Zone_Barn", ZoneManager.nextZone);
        Assert.Equal(0, GM.Z.currentNodeX);
    }

    // Sound and music switch off; Escape closes the settings, then quits; a language picked applies only when the settings
    // close, and reloads the title.
    [Fact]
    public void SettingsToggleEscapeQuitsAndALanguageChangeReloadsTheTitle()
    {
        ToTitle();
        Commands.Click("SettingsButton");
        Commands.Click("SoundButton");
        Commands.Click("MusicButton");
        Assert.Equal("SoundOff", TitleUI.I.soundButtonIcon.sprite.name);
        Assert.Equal("MusicOff", TitleUI.I.musicButtonIcon.sprite.name);
        Assert.Equal(new[] { 0f, 0f }, new[] { SoundManager.EffectVolume, SoundManager.MusicVolume });
        Commands.Run("key Escape");
        Assert.False(Shown("SettingsPanel"));
        Assert.False(Engine.HasQuit);
        Commands.Run("key Escape");
        Assert.True(Engine.HasQuit);

        var title = TitleUI.I;
        Commands.Click("SettingsButton");
        Commands.Click("LanguageButton");
        Assert.Equal("EN", GM.L.Language);
        Commands.Click("SettingsCloseButton");
        TitleReloaded(title);
        Assert.Equal("FR", GM.L.Language);
        Assert.False(SoundManager.VOEnabled);
        Assert.Equal("Jouer", Label("PlayButton"));

        title = TitleUI.I;
        Commands.Click("SettingsButton");
        Commands.Click("SettingsCloseButton");
        Commands.Wait(1f);
        Assert.Same(title, TitleUI.I);
    }

    // The credits scroll while the pointer is up and go back to the title at their end.
    [Fact]
    public void HelpOpensAndClosesAndCreditsScrollBackToTheTitle()
    {
        ToTitle();
        Commands.Click("HelpButton");
        Assert.True(Shown("HelpPanel"));
        Commands.Click("HelpCloseButton");
        Assert.False(Shown("HelpPanel"));

        Commands.Click("SettingsButton");
        Commands.Click("CreditsButton");
        Assert.True(RunUntil(() => Scene() == "Credits", 1f));
        var lines = GameObject.Find("CreditsContainer").transform;
        Assert.Equal(94, lines.childCount);
        Assert.StartsWith("-- ", lines.GetChild(0).GetComponent<TextMeshProUGUI>().text);
        Engine.SetMouse(Vector3.zero, true);
        Commands.Wait(2f);
        Assert.Equal(0f, ((RectTransform)lines).anchoredPosition.y);
        Engine.SetMouse(Vector3.zero, false);
        Commands.Wait(1.5f);
        Assert.True(((RectTransform)lines).anchoredPosition.y > 0f);
        Assert.True(RunUntil(() => Scene() == "Title", 40f));
    }

    // Holding Reset counts down and wipes the save after 5 s (the terms stay accepted); letting go earlier cancels.
    [Fact]
    public void HoldingResetForFiveSecondsWipesTheSaveAndLettingGoCancels()
    {
        GM.SG.SetEvent("Zone_Test", true);
        GM.SG.SaveToDisk();
        ToTitle();
        Commands.Click("SettingsButton");
        Commands.Click("ResetButton", "ResetClickDown");
        Commands.Wait(3f);
        Assert.Equal("Hold for 2 seconds to reset", TitleUI.I.resetConfirmText.text);
        Commands.Click("ResetButton", "ResetClickUp");
        Assert.Equal("Hold for 5 seconds to reset", TitleUI.I.resetConfirmText.text);
        Commands.Wait(3f);
        Assert.True(GM.SG.GetEvent("Zone_Test"));

        var title = TitleUI.I;
        Commands.Click("ResetButton", "ResetClickDown");
        Commands.Wait(5.5f);
        Assert.False(GM.SG.GetEvent("Zone_Test"));
        Assert.False(LoadSave().GetEvent("Zone_Test"));
        TitleReloaded(title);
        Assert.False(Shown("AgreeButton"));
    }
}

// Title and localization tests: each starts in the system language (English) and leaves it so.
public abstract class TitleTest : GameTest
{
    protected TitleTest() { Reload(GM.L); }

    public override void Dispose()
    {
        PlayerPrefs.DeleteKey("Language");
        Reload(GM.L);
        base.Dispose();
    }

    // The language and save singletons read PlayerPrefs again, as they do when the program starts.
    protected static void Reload(object singleton)
    {
        singleton.GetType().GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(singleton, null);
    }

    protected static void RestartGame()
    {
        Restart();
        Reload(GM.SG);
        Reload(GM.L);
        Scenes.RegisterAll();
    }

    // The title screen with the terms accepted.
    protected static void ToTitle()
    {
        Scenes.RegisterAll();
        Commands.Start("Title");
        Commands.Frame();
        Assert.Equal(GM.GameState.Game, GM.state);
        if (Shown("AgreeButton")) Commands.Click("AgreeButton");
    }

    // Waits for a new title screen to replace the old one and start.
    protected static void TitleReloaded(TitleUI old)
    {
        Assert.True(RunUntil(() => TitleUI.I != null && TitleUI.I != old, 2f), "the title did not reload");
        Commands.Frame();
    }

    protected static string Scene() { return SceneManager.GetActiveScene().name; }
    protected static bool Shown(string name) { return GameObject.Find(name) != null; }
    protected static string Label(string button) { return GameObject.Find(button).GetComponentInChildren<TextMeshProUGUI>().text; }
}
