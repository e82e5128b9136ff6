/*
 * Drives the title screen. Start syncs the sound and music icons, the language button and a
 * localized logo from current settings, then sets GM.state to Game and fades in. Language changes
 * are only staged in languageInd and applied by SettingsClose, which reloads the Title scene.
 * Reset needs a press and hold: ResetClickDown starts a five second countdown that Update ticks
 * and shows, and ResetClickUp cancels it by restoring the idle value 10.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TitleUI : MonoBehaviour {

    public static TitleUI I;

    public GameObject settingsPanel;
    public GameObject helpPanel;
    public TextMeshProUGUI languageButtonText;
    public TextMeshProUGUI resetConfirmText;
    public GameObject suPromoImg;
    public GameObject suPromoTxt;

    public Image logoImg;
    public Image musicButtonIcon;
    public Image soundButtonIcon;
    public Sprite musicOnSprite;
    public Sprite musicOffSprite;
    public Sprite soundOnSprite;
    public Sprite soundOffSprite;

    int languageInd;
    /// <summary>
    /// Together with resetTimer, this drives the countdown; 5 is the starting count written by
    /// ResetClickDown.
    /// </summary>
    int resetInt = 10;
    /// <summary>
    /// 10 is the idle value: Update counts down only while resetTimer is below 10.
    /// </summary>
    float resetTimer = 10f;

    TMP_FontAsset defaultFont;


    public void Awake () {
        I = this;
    }

    public void Start () {
        settingsPanel.SetActive(false);

        musicButtonIcon.sprite = SoundManager.MusicVolume > 0f ? musicOnSprite : musicOffSprite;
        soundButtonIcon.sprite = SoundManager.EffectVolume > 0f ? soundOnSprite : soundOffSprite;

        // languageInd starts at the active language and changes only through LanguageClick until
        // SettingsClose compares it again.
        languageInd = GM.L.Languages.IndexOf(GM.L.Language);
        defaultFont = languageButtonText.font;
        LocalizeTextFont.Localize(languageButtonText, GM.L.localizedFont ?? defaultFont, true);
        languageButtonText.text = GM.L.LanguageNames[languageInd];

        Sprite localizedLogo = Resources.Load<Sprite>("LocalizedLogos/Title_Logo_" + GM.L.Language);
        // If no logo exists for the current language code, Resources.Load returns null and the EN
        // logo is used.
        logoImg.sprite = localizedLogo ?? Resources.Load<Sprite>("LocalizedLogos/Title_Logo_EN");
        logoImg.SetNativeSize();
        logoImg.color = Color.white;

        // Special promo for US
        if (GM.L.Language == "EN") {
            suPromoImg.SetActive(true);
            suPromoTxt.SetActive(false);
        } else {
            suPromoImg.SetActive(false);
            suPromoTxt.SetActive(true);
        }

        GM.state = GM.GameState.Game;
        LoadingUI.FadeIn(0.3f, null);
    }

    public void Play () {
        GM.S.PlayClick();

        string zone = string.Empty;
        string entrance = string.Empty;
        
        // First time? Play intro cutscene
        if (!GM.SG.DialogPlayed("Intro1")) {
            // An unplayed Intro1 dialog means a fresh save, so the intro cutscene loads with an
            // empty entrance.
            zone = "Cutscene_Intro1";

        // End of game? Go back to barn.
        } else if (GM.SG.zone == "Cutscene_End") {
            // A save left at the end cutscene restarts in Zone_Barn with an empty entrance instead
            // of replaying the cutscene.
            zone = "Zone_Barn";

        // Otherwise load saved zone
        } else {
            zone = GM.SG.zone;
            entrance = GM.SG.zoneEntrance;
        }

        ZoneManager.LoadZone(zone, entrance);
    }

    public void SoundClick () {
        // When muting, the click plays before the volume drops; when unmuting, it plays after the
        // volume is restored, so it is heard both ways.
        if (SoundManager.EffectVolume > 0f) {
            GM.S.PlayClick();
            SoundManager.EffectVolume = 0f;
            soundButtonIcon.sprite = soundOffSprite;
        } else {
            SoundManager.EffectVolume = 1f;
            soundButtonIcon.sprite = soundOnSprite;
            GM.S.PlayClick();
        }
    }

    public void MusicClick () {
        GM.S.PlayClick();
        if (SoundManager.MusicVolume > 0f) {
            SoundManager.MusicVolume = 0f;
            musicButtonIcon.sprite = musicOffSprite;
        } else {
            SoundManager.MusicVolume = 1f;
            musicButtonIcon.sprite = musicOnSprite;
        }
    }

    public void Settings () {
        GM.S.PlayClick();
        settingsPanel.SetActive(true);
    }

    public void SettingsClose () {
        GM.S.PlayClick();
        settingsPanel.SetActive(false);

        // Comparing against the live language index means that cycling back to the original
        // language closes without a reload.
        if (languageInd != GM.L.Languages.IndexOf(GM.L.Language)) {
            GM.L.Language = GM.L.Languages[languageInd];
            SoundManager.VOEnabled = (GM.L.Language == "EN"); // Automatically turn on English VO
            ZoneManager.LoadScene("Title");
        }
    }

    public void Help () {
        GM.S.PlayClick();
        helpPanel.SetActive(true);
    }

    public void HelpClose () {
        GM.S.PlayClick();
        helpPanel.SetActive(false);
    }

    public void LanguageClick () {
        GM.S.PlayClick();

        languageInd++;
        // Wraps to 1, not 0, so cycling never lands on index 0; with 4 entries the order is 1, 2,
        // 3, 1.
        if (languageInd >= GM.L.Languages.Count) languageInd = 1;

        languageButtonText.text = GM.L.LanguageNames[languageInd];

        TMP_FontAsset localizedFont = GM.L.LoadLocalizedFont(GM.L.Languages[languageInd]) ?? defaultFont;
        LocalizeTextFont.Localize(languageButtonText, localizedFont, true);
    }

    public void CreditsClick () {
        GM.S.PlayClick();
        ZoneManager.LoadScene("Credits");
    }

    public void ResetClickUp () {
        GM.S.PlayClick();
        resetTimer = 10f;
        // Restores the plain confirm text, undoing the countdown digits written by Update.
        resetConfirmText.text = GM.L._("Menu.ResetConfirm");
    }

    public void ResetClickDown () {
        GM.S.PlayClick();
        // From 5, Update lowers resetInt each time the ceiling of resetTimer drops below it,
        // showing 4, 3, 2 and 1, and calls Reset once resetTimer goes negative.
        resetTimer = 5f;
        resetInt = 5;
    }

    void Reset () {
        GM.SG.Reset();
        ZoneManager.LoadScene("Title");
    }

    void Update () {
        // Escape closes the settings panel if it is open; otherwise it saves and quits.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (settingsPanel.activeSelf) {
                SettingsClose();
            } else {
                GM.SG.SaveToDisk();
                Application.Quit();
            }
        }

        // Reset button hold
        if (resetTimer<10f) {
            resetTimer -= Time.deltaTime;

            // Update reset text
            if (Mathf.CeilToInt(resetTimer) < resetInt) {
                resetInt--;
                // Every "5" in the confirm string is replaced with the current count.
                resetConfirmText.text = GM.L._("Menu.ResetConfirm").Replace("5", resetInt.ToString());
            }

            // Reset on timer done
            if (resetTimer < 0f) {
                Reset();
                // Returning to the idle value stops this countdown branch.
                resetTimer = 10f;
            }
        }
    }

    public void OnDestroy () {
        I = null;
    }
}
