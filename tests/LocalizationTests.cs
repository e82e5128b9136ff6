using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// Job 5: the translations table, the language choice and its fallbacks, localized fonts and texts.
public class LocalizationTests : TitleTest
{
    const string RuFont = "FREDFREDBURGER-BOLD SDF";

    static TMP_Text LanguageText { get { return TitleUI.I.languageButtonText; } }

    // (The language button's font used to stay the default after a restart: it was set through the hidden settings panel.)
    [Fact]
    public void ALanguagePickedOnTheTitleTranslatesTextsAndFontsAndIsKeptAfterARestart()
    {
        ToTitle();
        var defaultFont = LanguageText.font;
        Commands.Click("SettingsButton");
        Commands.Click("LanguageButton");
        Commands.Click("LanguageButton");
        Assert.Equal("Русский", LanguageText.text);
        Assert.Equal(RuFont, LanguageText.font.name);
        Commands.Click("LanguageButton");
        Assert.Equal("English", LanguageText.text);
        Assert.Same(defaultFont, LanguageText.font);
        Commands.Click("LanguageButton");
        Commands.Click("LanguageButton");
        var title = TitleUI.I;
        Commands.Click("SettingsCloseButton");
        TitleReloaded(title);
        Assert.Equal("Играть", Label("PlayButton"));
        Assert.Equal("Title_Logo_EN", TitleUI.I.logoImg.sprite.name);
        Commands.Quit();

        RestartGame();
        Assert.Equal("RU", GM.L.Language);
        ToTitle();
        Assert.Equal("Играть", Label("PlayButton"));
        Assert.Equal(RuFont, LanguageText.font.name);
        Commands.Click("SettingsButton");
        Commands.Click("CreditsButton");
        Assert.True(RunUntil(() => Scene() == "Credits", 1f));
        Commands.Frame();
        Assert.All(GameObject.Find("CreditsContainer").GetComponentsInChildren<TextMeshProUGUI>(), t => Assert.Equal(RuFont, t.font.name));
    }

    // Without a saved choice the system language is used; one the table lacks falls back to its first language (English),
    // which is then kept over the system language; a missing key reads as empty.
    [Fact]
    public void SystemLanguageIsTheDefaultAndUnknownLanguagesAndKeysFallBack()
    {
        Engine.SystemLanguage = SystemLanguage.French;
        Reload(GM.L);
        ToTitle();
        Assert.Equal("Jouer", Label("PlayButton"));
        Assert.Equal("Title_Logo_FR", TitleUI.I.logoImg.sprite.name);

        Engine.SystemLanguage = SystemLanguage.Japanese;
        Reload(GM.L);
        Assert.Equal("EN", GM.L.Language);
        Assert.Null(GM.L.localizedFont);
        Assert.Equal("Play", GM.L._("Menu.Play"));
        Engine.SystemLanguage = SystemLanguage.French;
        Reload(GM.L);
        Assert.Equal("EN", GM.L.Language);

        Assert.False(GM.L.HasString("Menu.NoSuchKey"));
        Assert.Equal("", GM.L._("Menu.NoSuchKey"));
    }

    // In every language of the table, the title, its panels, the credits and a zone with its pause menu find all their keys.
    [Fact]
    public void EveryKeyTheScenesAskForIsInEveryLanguage()
    {
        var log = Logged(_ => {
            foreach (var lang in GM.L.Languages.Skip(1).ToList()) {
                GM.L.Language = lang;
                ToTitle();
                Commands.Click("SettingsButton");
                Commands.Click("HelpButton");
                Commands.Click("CreditsButton");
                Assert.True(RunUntil(() => Scene() == "Credits", 1f));
                EnterZone("Zone_Barn");
                Commands.Click("PauseButton");
                Commands.Wait(0.5f);
                Commands.Click("CloseButton");
            }
        });
        Assert.DoesNotContain("Missing Key", log);
    }

    // In Russian the localized font reaches every text of the title and the zone, hidden ones too; switched to English,
    // the language button gets its own font back.
    [Fact]
    public void LocalizedFontReachesEveryTextOfTheTitleAndTheZone()
    {
        GM.L.Language = "RU";
        ToTitle();
        Assert.All(GameObject.Find("TitleUI").GetComponentsInChildren<TextMeshProUGUI>(true), t => Assert.Equal(RuFont, t.font.name));
        Commands.Click("SettingsButton");
        Commands.Click("LanguageButton");
        Assert.Equal("English", LanguageText.text);
        Assert.Equal("Default SDF", LanguageText.font.name);
        EnterZone("Zone_Barn");
        Assert.All(GameObject.Find("ZoneCanvas").GetComponentsInChildren<TextMeshProUGUI>(true), t => Assert.Equal(RuFont, t.font.name));
    }
}
