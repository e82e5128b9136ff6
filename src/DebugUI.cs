/*
 * Debug menu actions that change the save data directly and then refresh whatever shows that data:
 * a zone reload, the pals list or the book check. ResetData wipes the save and returns to the
 * title scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugUI : MonoBehaviour {

    public static DebugUI I;

    public RectTransform buttonPanel;
    public PalsSpec palData;

    public void Awake()
    {
        I = this;
    }
	
    public void Zone(string zoneName)
    {
        ZoneManager.LoadZone(zoneName, string.Empty);
    }

    public void UnlockAllCharacters()
    {
        // Holding left Shift unlocks only Amethyst; otherwise Amethyst, Garnet and Pearl are all
        // unlocked.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            GM.SG.UnlockCharacter(CharacterManager.Characters.Amethyst);
        }
        else
        {
            GM.SG.UnlockCharacter(CharacterManager.Characters.Amethyst);
            GM.SG.UnlockCharacter(CharacterManager.Characters.Garnet);
            GM.SG.UnlockCharacter(CharacterManager.Characters.Pearl);
        }
        ZoneManager.ReloadZone();
    }

    public void UnlockAllCheckpoints()
    {
        // Sets an event for every zone key in ZONE_MAP_NAMES. QuickTravelButton reads these same
        // events to decide which zones count as visited.
        foreach (var pair in GM.ZONE_MAP_NAMES)
        {
            GM.SG.SetEvent(pair.Key, true);
        }
        GM.SG.SetEvent("Glyph_Navigation", true);
        ZoneManager.ReloadZone();
    }

    public void UnlockAllPals()
    {
        // Four of each sigil colour is enough to light every child in that colour's row in
        // ItemsUI.Show, because the last two children both need more than three.
        GM.SG.SetItem(GM.ITEM_BLUE_SIGILS, 4);
        GM.SG.SetItem(GM.ITEM_WHITE_SIGILS, 4);
        GM.SG.SetItem(GM.ITEM_PINK_SIGILS, 4);
        GM.SG.SetItem(GM.ITEM_YELLOW_SIGILS, 4);

        foreach (var pal in palData.pals)
        {
            GM.SG.SetEvent(pal.id, true);
        }
        
        // Recounts unlocked pals so ITEM_PALS_COUNT matches the events set above.
        PalsUI.I.UpdatePals();
    }

    public void AddKey()
    {
        GM.Z.Keys += 1;
    }
    
    public void UnlockGlyphs()
    {
        GM.SG.SetEvent("Glyph_Illusion", true);
        GM.SG.SetEvent("Glyph_Sequence", true);
        GM.SG.SetEvent("Glyph_Time", true);
        GM.SG.SetEvent("Glyph_Navigation", true); 
        GM.B.BookShakeCheck();
    }

    public void ResetData()
    {
        GM.SG.Reset();
        ZoneUI.I.Pause();
        ZoneManager.LoadScene("Title");
    }

    public void OnDestroy()
    {
        I = null;
    }
}
