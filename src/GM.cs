/*
 * Static hub shared by the managers: the global GameState, zone name tables, save item key
 * constants and shortcuts to the manager singletons. The shortcuts read each Instance on every
 * call, so they return null while that manager is not loaded. SG instead keeps the SaveGame
 * instance taken once at static initialization.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GM
{
    /// <summary>
    /// CharacterManager acts only in Game and Book; Steven's death sets Transition and a running
    /// dialog sets Dialog.
    /// </summary>
    public static GameState state;
    
    public static bool tutorial;
    public static readonly string[] WATER_LEVELS = new string[] { "Zone_Arcane_Acropolis", "Zone_Library_Nine", "Zone_Test" };
    public static readonly string[] FOUNTAIN_LEVELS = new string[] { "Zone_Rose_Fountain", "Zone_Rose_Fountain_2", "Zone_Rose_Fountain_3", "Zone_Rose_Fountain_4" };

    /// <summary>
    /// Boss and fountain zones reuse the name key of an area zone, and the cave zones share
    /// Zone.Unknown.
    /// </summary>
    public static readonly Dictionary<string, string> ZONE_MAP_NAMES = new Dictionary<string, string>(){
        {"Zone_Abandoned_Ward", "Zone.AbandonedWard"}, {"Zone_Arcane_Acropolis", "Zone.ArcaneAcropolis"}, {"Zone_Barn", "Zone.Barn"},
        {"Zone_Beach", "Zone.BeachCityBeach"}, {"Zone_Beach_City", "Zone.BeachCity"}, {"Zone_Buried_Bastion", "Zone.BuriedBastion"},
        {"Zone_Forgotten_Forest", "Zone.ForgottenForest"}, {"Zone_Kindergarten_Delta", "Zone.KindergartenDelta"}, {"Zone_Library_Nine", "Zone.LibraryNine"},
        {"Zone_Lost_Labyrinth", "Zone.LostLabyrinth"}, {"Zone_Mysterious_Tree", "Zone.MysteriousTree"}, {"Zone_Woods", "Zone.BeachCityWoods"},
        {"Zone_Cave_PeeDee", "Zone.Unknown"}, {"Zone_Cave_Puzzle1", "Zone.Unknown"}, {"Zone_Cave_Puzzle2", "Zone.Unknown"},
        {"Zone_Boss_Fable", "Zone.ForgottenForest"}, {"Zone_Boss_Jasper", "Zone.KindergartenDelta"}, {"Zone_Boss_Moth", "Zone.LibraryNine"}, {"Zone_Boss_Ruby", "Zone.AbandonedWard"},
        {"Zone_Rose_Fountain", "Zone.BuriedBastion"}, {"Zone_Rose_Fountain_2", "Zone.LostLabyrinth"}, {"Zone_Rose_Fountain_3", "Zone.ArcaneAcropolis"}, {"Zone_Rose_Fountain_4", "Zone.BeachCityWoods"}
    };

    public static readonly SaveGame SG = SaveGame.Instance;
	/// <summary>
	/// Keys for save items; ITEM_STEVEN_HEALTH is set to 100 on death and on entering the barn.
	/// </summary>
	public const string ITEM_WHITE_SIGILS = "Sigil_White";
	public const string ITEM_YELLOW_SIGILS = "Sigil_Yellow";
	public const string ITEM_BLUE_SIGILS = "Sigil_Blue";
    public const string ITEM_PINK_SIGILS = "Sigil_Pink";
    public const string ITEM_STEVEN_HEALTH = "Steven_Health";
	public const string ITEM_HEART_CONTAINER = "Heart_Container";
    public const string ITEM_PALS_COUNT = "Pals";
    public const string ITEM_COSTUME_SELECT = "Costume_Selected";

	public const string GATE_AA = "Gate_AA";
	public const string GATE_BB = "Gate_BB";
	public const string GATE_LL = "Gate_LL";

    public static SoundManager S { get { return SoundManager.Instance; } }
    public static LanguageManager L { get { return LanguageManager.Instance; } }
    public static ZoneManager Z { get { return ZoneManager.Instance; } }
    public static CharacterManager C { get { return CharacterManager.Instance; } }
    public static BookManager B { get { return BookManager.Instance; } }
    public static DialogManager D { get { return DialogManager.Instance; } }
    public static TimeManager T { get { return TimeManager.Instance; } }
    public enum GameState { Loading, Transition, Game, Book, Dialog, QuickTravel, Paused, Dead };
}
