using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Job 6 in Zone_Barn (three rooms in a row) and Zone_Rooms (host/Jobs/Zones.cs); Steven is moved by taps.
public class ZoneTests : GameTest
{
    static Transform Steven { get { return GM.C.Get(CharacterManager.Characters.Steven).transform; } }
    static string Room() { return GM.Z.currentNodeX + "," + GM.Z.currentNodeY; }
    static bool Near(Transform t, float x, float y) { return Vector2.Distance(t.position, new Vector2(x, y)) < 0.5f; }

    // Steven walks (a tap) until the game is in that room and play goes on.
    static void WalkInto(string room, float x, float y)
    {
        Commands.Stroke(new[] { new Vector2(x, y) });
        Assert.True(RunUntil(() => GM.state == GM.GameState.Game && Room() == room, 6f), "not in room " + room + " but " + Room());
    }

    static bool InZone(string zone) { return GM.Z != null && ZoneManager.nextZone == zone && GM.state == GM.GameState.Game; }

    static bool[] MapVisited() { return MapUI.I.roomsContainer.Cast<Transform>().Select(r => r.GetComponent<Image>().color == Color.white).ToArray(); }

    [Fact]
    public void EntersBarnAtItsEntranceAndWalksIntoTheNextRoomSavedAndMapped()
    {
        EnterZone("Zone_Barn");
        Assert.Equal("0,0", Room());
        Assert.True(Near(Steven, 8f, 4.5f));
        Assert.Equal(new[] { true, false, false }, MapVisited());
        var marker = MapUI.I.iconsContainer.GetChild(0);
        float x0 = marker.localPosition.x;

        WalkInto("1,0", 17f, 4.5f);
        Assert.Equal(new[] { true, true, false }, MapVisited());
        Assert.Equal(x0 + 105f, marker.localPosition.x, 2);
        var save = LoadSave();
        Assert.Equal("Zone_Barn", save.zone);
        Assert.True(save.GetEvent("Zone_Barn_RoomVisited_1_0"));
    }

    // A named entrance puts Steven in its room; an unknown one falls back to "Default"; the map keeps the visited rooms.
    [Fact]
    public void EntrancesPickTheRoomAndTheMapKeepsVisitedRoomsOnReentry()
    {
        EnterZone("Zone_Barn", "Door");
        Assert.Equal("2,0", Room());
        Assert.True(Near(Steven, 40f, 4.5f));
        Assert.Equal(new[] { false, false, true }, MapVisited());

        EnterZone("Zone_Barn", "Nowhere");
        Assert.Equal("0,0", Room());
        Assert.Equal(new[] { true, false, true }, MapVisited());
    }

    // Stepping on a warp moves Steven to its partner in another room and he stays there; stepping off and on again goes back.
    [Fact]
    public void WarpsMoveBetweenRoomsWithoutBouncingBack()
    {
        EnterZone("Zone_Rooms");
        // Each warp lands Steven on the other pad, and he steps 2 units off it, towards the room he came from.
        WalkInto("1,1", 13f, 2f);
        Commands.Wait(1f);
        Assert.Equal("1,1", Room());
        Assert.True(Near(Steven, 28f - 1.41f, 11f - 1.41f));

        Commands.Stroke(new[] { new Vector2(25f, 11f) });
        Commands.Wait(1.5f);
        WalkInto("0,0", 28f, 11f);
        Commands.Wait(1f);
        Assert.True(Near(Steven, 13f + 1.41f, 2f + 1.41f));
    }

    // A room over two cells is one room: crossing its inner border changes nothing, and leaving it upwards from its right
    // half leads to the room above that half; the map draws it once.
    [Fact]
    public void ARoomOverTwoCellsIsOneRoom()
    {
        EnterZone("Zone_Rooms");
        Assert.Equal(5, MapUI.I.roomsContainer.childCount);
        WalkInto("1,0", 17f, 4.5f);
        Commands.Stroke(new[] { new Vector2(30f, 4.5f) });
        Commands.Wait(3.5f);
        Commands.Stroke(new[] { new Vector2(38f, 4.5f) });
        Commands.Wait(2.5f);
        Assert.Equal("1,0", Room());
        Assert.True(Steven.position.x > 36f);
        WalkInto("2,1", 38f, 9.8f);
    }

    // A tall obstacle fades and lets Steven through while he is in a room above its own, and comes back below.
    [Fact]
    public void TallObstacleClearsOnlyWhileInARoomAboveIt()
    {
        EnterZone("Zone_Rooms");
        var tall = GameObject.Find("TallObstacle");
        WalkInto("0,1", 8f, 9.8f);
        Commands.Wait(1f); // the walk into the room ends before the next tap
        Assert.False(tall.GetComponent<Collider2D>().enabled);
        Assert.Equal(0f, tall.GetComponentInChildren<tk2dSprite>().color.a);

        WalkInto("0,0", 8f, 8.2f);
        Commands.Wait(0.5f);
        Assert.True(tall.GetComponent<Collider2D>().enabled);
        Assert.Equal(1f, tall.GetComponentInChildren<tk2dSprite>().color.a);
    }

    // A zone trigger loads its zone at its entrance; a portal opens when Steven interacts with it (kept in the save) and its open part
    // teleports the characters out before the zone changes.
    [Fact]
    public void ZoneTriggersAndPortalsLeadToOtherZones()
    {
        EnterZone("Zone_Rooms");
        WalkInto("1,0", 17f, 4.5f);
        Commands.Stroke(new[] { new Vector2(30f, 1.5f) });
        Assert.True(RunUntil(() => InZone("Zone_Barn")));
        Assert.Equal("2,0", Room());

        EnterZone("Zone_Rooms");
        WalkInto("0,1", 8f, 9.8f);
        var portal = GameObject.Find("Portal").GetComponent<Portal>();
        Assert.False(portal.portalOpen.activeSelf);
        Commands.Wait(1f);
        Commands.Stroke(new[] { new Vector2(4f, 13f) });
        Assert.True(RunUntil(() => portal.portalOpen.activeSelf, 3f));

        Commands.Stroke(new[] { new Vector2(8f, 14f) });
        Assert.True(RunUntil(() => CharacterManager.teleport, 3f));
        Assert.Equal("Zone_Rooms", ZoneManager.nextZone);
        Assert.True(RunUntil(() => InZone("Zone_Barn")));
        Assert.Equal("0,0", Room());
        Assert.True(RunUntil(() => !CharacterManager.teleport, 2f));

        EnterZone("Zone_Rooms");
        Commands.Wait(0.2f);
        Assert.True(GameObject.Find("Portal").GetComponent<Portal>().portalOpen.activeSelf);
    }
}
