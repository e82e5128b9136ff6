/*
 * Drives a zone's pause menu, map, heart display and loading fade through clicks, key presses and
 * direct state changes, then checks game state, time scale, panel visibility and sprite names.
 * Each test begins by entering Zone_Chests through the GameTest base's EnterZone. The local Click
 * helper adds a frame after each click, and the heart test borrows Steven from PuzzleTests.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PauseHudTests : GameTest
{
    /// <summary>
    /// One frame follows each Commands.Click, so the assertions after it read the UI as it stands
    /// after that frame rather than straight after the click.
    /// </summary>
    static void Click(string name) { Commands.Click(name); Commands.Frame(); }

    [Fact]
    public void PauseMenuShowsTabsTogglesSoundAndGoesBackToTheTitle()
    {
        EnterZone("Zone_Chests");
        Click("PauseButton");
        Assert.Equal(GM.GameState.Paused, GM.state);
        // Pausing is checked both as GM.state and as a time scale of 0; the return to the title
        // later checks the scale back at 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(PauseUI.I.backpackPanel.activeInHierarchy);
        Assert.False(PauseUI.I.palsPanel.activeSelf);

        Click("PalsButton");
        Assert.True(PauseUI.I.palsPanel.activeInHierarchy);
        Assert.False(PauseUI.I.backpackPanel.activeSelf);
        Assert.False(PauseUI.I.palsUI.palSelection.gameObject.activeSelf);  // no pal unlocked yet

        // Music is toggled once to show the off state; sound is toggled twice to show it goes from
        // 0 back to 1 and its icon returns to SoundOn.
        Click("MusicButton");
        Assert.Equal(0f, SoundManager.MusicVolume);
        Assert.Equal("MusicOff", PauseUI.I.musicButtonIcon.sprite.name);
        Click("SoundButton");
        Assert.Equal(0f, SoundManager.EffectVolume);
        Click("SoundButton");
        Assert.Equal(1f, SoundManager.EffectVolume);
        Assert.Equal("SoundOn", PauseUI.I.soundButtonIcon.sprite.name);

        // The title button only opens the confirm panel; the scene changes after ConfirmButton,
        // and RunUntil allows up to 2 seconds for Title to become the active scene.
        Click("TitleButton");
        Assert.True(PauseUI.I.confirmPanel.activeSelf);
        Click("ConfirmButton");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Title", 2f));
    }

    [Fact]
    public void EscapeClosesTheConfirmPanelFirstThenTheMenu()
    {
        EnterZone("Zone_Chests");
        Commands.Run("key Escape");
        Assert.Equal(GM.GameState.Paused, GM.state);
        Click("TitleButton");
        // With the confirm panel open, this Escape closes only the panel and the game stays
        // paused; the next one unpauses, hides the pause UI and restores time scale 1.
        Commands.Run("key Escape");
        Assert.False(PauseUI.I.confirmPanel.activeSelf);
        Assert.Equal(GM.GameState.Paused, GM.state);
        Commands.Run("key Escape");
        Assert.Equal(GM.GameState.Game, GM.state);
        Assert.False(PauseUI.I.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    // Rooms not visited yet are grey on the map; the chest room shows its icon.
    [Fact]
    public void MapGreysRoomsNotVisitedAndShowsTheChestIcon()
    {
        EnterZone("Zone_Chests");
        var rooms = PauseUI.I.mapUI.roomsContainer;
        // Zone_Chests has two rooms on the map, one child each; child 1 is grey because Steven
        // starts in the other room.
        Assert.Equal(2, rooms.childCount);
        Assert.Equal(Color.grey, rooms.GetChild(1).GetComponent<Image>().color);
        Assert.Equal(1, PauseUI.I.mapUI.iconsContainer.childCount - 1);  // the chest room's icon beside Steven's marker
    }

    [Fact]
    public void HeartsFollowStevensHealthTwoQuartersAtATime()
    {
        EnterZone("Zone_Chests");
        var hud = ZoneUI.I;
        var steven = PuzzleTests.Steven;
        steven.Health = 5;
        Assert.Equal(3, System.Array.FindAll(hud.heartContainers, h => h.activeSelf).Length);  // 12 health: 3 hearts
        // Hearts fill by the even slots first, then the odd ones: 5 = full heart 0, a quarter of heart 2.
        Assert.Equal("Heart4", Fill(hud, 0));
        // Worked at health 5: slot 0 takes four quarters (Heart4), slot 1 stays empty (Heart0) and
        // the one quarter left goes to slot 2 (Heart1).
        Assert.Equal("Heart0", Fill(hud, 1));
        Assert.Equal("Heart1", Fill(hud, 2));
        // At 12 every one of the three hearts is full, so slot 1 now reads Heart4.
        steven.Health = 12;
        Assert.Equal("Heart4", Fill(hud, 1));
    }

    /// <summary>
    /// Reads the sprite name of the first child Image of heart container i; the names Heart0 to
    /// Heart4 in the asserts above give the quarters shown.
    /// </summary>
    static string Fill(ZoneUI hud, int i) { return hud.heartContainers[i].transform.GetChild(0).GetComponent<Image>().sprite.name; }

    [Fact]
    public void LoadingFadesInOnEnteringAndOutBeforeAReload()
    {
        EnterZone("Zone_Chests");
        var fade = Object.FindObjectOfType<LoadingUI>().fadeImg;
        // Half a second after entering, the fade image is fully transparent.
        Commands.Wait(0.5f);
        Assert.Equal(0f, fade.color.a);
        ZoneManager.ReloadZone();
        // 0.15 s into a reload the fade is partway (alpha between 0.2 and 0.8) and the state is
        // Loading; the game is expected back in Game within 3 seconds.
        Commands.Wait(0.15f);
        Assert.InRange(fade.color.a, 0.2f, 0.8f);
        Assert.Equal(GM.GameState.Loading, GM.state);
        Assert.True(RunUntil(() => GM.state == GM.GameState.Game, 3f));
    }
}
