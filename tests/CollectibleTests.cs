/*
 * These tests open chests and items in "Zone_Chests" and check the save, the pause screen's lists
 * and how the chests come back after a reload. Open calls Interact on a named ActivateableInteract
 * and waits for the reward screen to pause the game. Close clicks CloseButton and expects Game
 * state again one frame later. Enter waits briefly after loading so that saved states are in place
 * before any check.
 */
using UnityEngine;
using Xunit;

public class CollectibleTests : GameTest
{
    // Opens a chest as Steven's interact does and waits until its reward screen pauses the game.
    static void Open(string chest)
    {
        PuzzleTests.Get<ActivateableInteract>(chest).Interact();
        Assert.True(RunUntil(() => GM.state == GM.GameState.Paused, 3f), chest + " showed no reward");
    }

    static void Enter()
    {
        EnterZone("Zone_Chests");
        Commands.Wait(0.2f);  // saved states restored
    }

    static void Close()
    {
        Commands.Click("CloseButton");
        // The frame lets the close take effect before the state is checked.
        Commands.Frame();
        Assert.Equal(GM.GameState.Game, GM.state);
    }

    [Fact]
    public void FourSigilsOfAColourAddAHeartContainer()
    {
        Enter();
        var steven = PuzzleTests.Steven;
        // Three yellow sigils give no container yet, and max health stays at 12.
        for (int i = 0; i < 3; i++) { Open("Chest_Sigil" + i); Close(); }
        Assert.Equal(0, GM.SG.GetItem(GM.ITEM_HEART_CONTAINER));
        Assert.Equal(12, steven.maxHealth);

        // The fourth sigil gives a container: max health rises from 12 to 16 and health is filled
        // to 16.
        Open("Chest_Sigil3");
        Assert.Equal(4, GM.SG.GetItem(GM.ITEM_YELLOW_SIGILS));
        Assert.Equal(1, GM.SG.GetItem(GM.ITEM_HEART_CONTAINER));
        Assert.Equal(16, steven.maxHealth);
        Assert.Equal(16, steven.Health);
        // The backpack shows the full yellow row and the heart container in the first slot.
        var items = PauseUI.I.itemsUI;
        Assert.True(items.yellowSigils.GetChild(4).gameObject.activeSelf);
        Assert.False(items.pinkSigils.GetChild(0).gameObject.activeSelf);
        Assert.Equal(GM.ITEM_HEART_CONTAINER, items.itemSlots[0].id);
        Assert.Equal("x1", items.itemSlots[0].text.text);
        // This counts the active heart containers as the array length minus the inactive ones,
        // expecting four.
        Assert.Equal(4, ZoneUI.I.heartContainers.Length - System.Array.FindAll(ZoneUI.I.heartContainers, h => !h.activeSelf).Length);
    }

    [Fact]
    public void KeyAndPalChestsGiveOnceAndStayOpenAfterAReload()
    {
        Enter();
        Assert.True(PauseUI.I.mapUI.iconsContainer.GetChild(0).gameObject.activeSelf);  // the room's chest icon
        // The key chest is opened without Open's wait for a pause. The key count becomes 1 at once
        // and the map's chest icon, child 0, switches off.
        PuzzleTests.Get<ActivateableInteract>("Chest_Key").Interact();
        Assert.Equal(1, GM.Z.Keys);
        Assert.False(PauseUI.I.mapUI.iconsContainer.GetChild(0).gameObject.activeSelf);

        Open("Chest_Pal");
        Assert.True(GM.SG.GetEvent("Pal_Lion"));
        Assert.Equal(1, GM.SG.GetItem(GM.ITEM_PALS_COUNT));
        Assert.True(PauseUI.I.palsPanel.activeSelf);
        Assert.Equal("Pal_Lion", PauseUI.I.palsUI.palSelection.parent.GetComponent<PalsButtonUI>().Spec.id);
        Close();

        // After the reload the key count is still 1 and both chests are disabled, so nothing is
        // given a second time.
        PuzzleTests.Reload();
        Assert.Equal(1, GM.Z.Keys);
        Assert.False(PuzzleTests.Get<ActivateableInteract>("Chest_Key").enabled);
        Assert.False(PuzzleTests.Get<ActivateableInteract>("Chest_Pal").enabled);
        Assert.False(PauseUI.I.mapUI.iconsContainer.GetChild(0).gameObject.activeSelf);
        Commands.Wait(2f);
        Assert.Equal(GM.GameState.Game, GM.state);  // a restored chest shows no reward again
    }

    [Fact]
    public void ItemOnTheGroundIsTakenOnceAndListedWithItsMaximum()
    {
        Enter();
        Open("Shell");
        Assert.Equal(1, GM.SG.GetItem("Item_Shell"));
        // The item slot shows the count over its maximum, "1/3".
        Assert.Equal("1/3", PauseUI.I.itemsUI.itemSlots[0].text.text);
        Close();
        Commands.Frame();
        // One frame after closing, the Shell object is gone, and a reload does not bring it back.
        Assert.Null(GameObject.Find("Shell"));
        PuzzleTests.Reload();
        Assert.Null(GameObject.Find("Shell"));
        Assert.Equal(1, GM.SG.GetItem("Item_Shell"));
    }

    [Fact]
    public void CostumeChestNeedsFourSigilsOfEachColourThenSwapsTheCostume()
    {
        Enter();
        var chest = PuzzleTests.Get<ActivateableInteract>("Chest_Costume");
        // With only three colours at four sigils, the chest refuses: it is not activated, a dialog
        // opens and costume select stays 0.
        foreach (var s in new[] { "Sigil_White", "Sigil_Yellow", "Sigil_Blue" }) GM.SG.SetItem(s, 4);
        chest.Interact();
        Commands.Frame();
        Assert.False(chest.activated);
        Assert.Equal(GM.GameState.Dialog, GM.state);
        Assert.Equal(0, GM.SG.GetItem(GM.ITEM_COSTUME_SELECT));
        // Twenty seconds allow the refusal dialog to finish.
        Assert.True(RunUntil(() => GM.state == GM.GameState.Game, 20f));

        GM.SG.SetItem("Sigil_Pink", 4);
        chest.Interact();
        // Either the "SkinsUnlocked" dialog has been played or a dialog is open; costume select is
        // 1 either way, and Steven wears the "Alt" skin.
        Assert.True(RunUntil(() => GM.SG.DialogPlayed("SkinsUnlocked") || GM.state == GM.GameState.Dialog, 5f));
        Assert.Equal(1, GM.SG.GetItem(GM.ITEM_COSTUME_SELECT));
        Assert.Equal("Alt", PuzzleTests.Steven.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().skeleton.SkinName);
    }
}
