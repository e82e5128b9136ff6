using LitJson;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LanguageManager
{
    #region Variables, Properties, Constructors
    /////////////////////////////////////////

    private string _language;

    public TMP_FontAsset localizedFont;

    private Dictionary<string, string> _dictionary;

    // Private constructor so external classes cannot instantiate another copy of this singleton!
    private LanguageManager() {
        // Runs during static initialization, so PlayerPrefs and Resources are used the first time
        // LanguageManager is touched.
        Load();
    }

    // Makes sure the class is instantiated immediately
    private static readonly LanguageManager _instance = new LanguageManager();

    // Singleton accessor
    public static LanguageManager Instance
    {
        get
        {
            return _instance;
        }
    }

    // Public property for current language.
    // Set to change the language and reload the dictionary
    public string Language
    {
        get
        {
            return _language;
        }
        set
        {
            // The setter saves and reloads, and Load reads the value back from PlayerPrefs.
            _language = value;
            PlayerPrefs.SetString("Language", _language);
            Load();
        }
    }

    // Public language lists
    public List<string> Languages { get; private set; }
    public List<string> LanguageNames { get; private set; }

    #endregion

    /// <summary>
    /// Gets the language based on the users OS language.
    /// </summary>
    /// <returns>The system language code</returns>
    private string GetSystemLanguage()
    {
        SystemLanguage SL = Application.systemLanguage;
        switch(SL)
        {
            case SystemLanguage.English: return "EN"; 
            case SystemLanguage.Italian: return "IT"; 
            case SystemLanguage.French: return "FR"; 
            case SystemLanguage.German: return "DE"; 
            case SystemLanguage.Spanish: return "ES"; 
            case SystemLanguage.Portuguese: return "PT";
            case SystemLanguage.Japanese: return "JA"; 
            case SystemLanguage.Korean: return "KO"; 
            case SystemLanguage.Russian: return "RU"; 
        }
        // Any unmapped OS language falls back to EN.
        return "EN";
    }

    /// <summary>
    /// Loads the localized font.
    /// </summary>
    /// <returns>The localized font.</returns>
    /// <param name="lang">Lang.</param>
    public TMP_FontAsset LoadLocalizedFont(string lang)
    {
        switch (lang)
        {
            case "JA": return Resources.Load<TMP_FontAsset>("LocalizedFonts/Japan SDF");
            case "KO": return Resources.Load<TMP_FontAsset>("LocalizedFonts/Korean SDF");
            case "RU": return Resources.Load<TMP_FontAsset>("LocalizedFonts/FREDFREDBURGER-BOLD SDF");
            default: { } break;
        }
        // A null font means the default font is kept.
        return null;
    }

    // Loads the a list of available languages and a dictionary of the current one
    private void Load()
    {
        //Get the user's preferred language from PlayerPrefs (if they've played before)
        //If the users hasnt pick a language, use the system language as default
        _language = PlayerPrefs.GetString("Language", GetSystemLanguage());

        //Load localized fonts if needed
        localizedFont = LoadLocalizedFont(_language);

        LoadDictionary();
    }

    private void LoadDictionary()
    {
        // Load all available languages
        var resourceFile = Resources.Load<TextAsset>("Translations/Translations");
        string dataAsJson = resourceFile.text;

        var loadedData = JsonMapper.ToObject(dataAsJson);

        // Row 1 of the table holds the language names, keyed by language code; its keys define the
        // available languages.
        Languages = new List<string>(loadedData[1].Keys);
        LanguageNames = new List<string>();
        foreach (string lang in Languages)
        {
            LanguageNames.Add(loadedData[1][lang].ToString());
        }

        // If the language doesn't exist, default to EN
        if (!Languages.Contains(Language))
        {
            Debug.LogError("Language not found.");
            // Picks index 1 of the language list, whatever that is, not EN by name. The setter
            // calls Load again, which rebuilds the dictionary, and then this call goes on to build
            // it once more.
            Language = Languages[1];
        }

        // Populate a dictionary for quick lookups
        _dictionary = new Dictionary<string, string>();
        for (int i = 0; i < loadedData.Count; i++)
        {
            string key = loadedData[i]["KEY"].ToString();
            // Rows with an empty KEY are left out. A duplicate key makes Dictionary.Add throw.
            if (key != string.Empty)
            {
                string value = loadedData[i][Language].ToString();
                _dictionary.Add(key, value);
            }
        }
    }

    // Returns the localized string for a given dictionary key
    public string GetString(string key)
    {
        string value;
        if (_dictionary.TryGetValue(key, out value))
        {
            return value;
        }
        else
        {
            Debug.LogError("Missing Key: " + key);
            // A missing key logs an error and returns an empty string, not the key.
            return string.Empty;
        }
    }

    // Returns whether a localized string exists for a given dictionary key
    public bool HasString(string key)
    {
        return _dictionary.ContainsKey(key);
    }

    //shorcut
    public string _(string key) { return GetString(key); }
}
