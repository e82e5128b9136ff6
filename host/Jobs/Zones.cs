// Job 6's zone "Zone_Rooms": 3 x 2 cells of 16 x 9 with a room over two cells, a warp pair, a zone trigger, a portal and
// a tall obstacle. (0,0) entered at "Default": a warp to (1,1) and a tall obstacle below room (0,1); (1,0)+(2,0) one
// room (merged): a trigger to Zone_Barn's "Door"; (0,1): a portal (opened by interacting, saved) whose open part
// teleports to Zone_Barn; (1,1): the warp back; (2,1) empty. Reached from Zone_Barn's right room (BarnExit). Blank art.
using UnityEngine;

public static class Zones
{
    public static void Register()
    {
        Engine.RegisterScene("Zone_Rooms", Zone_Rooms);
    }

    // An object in a room at a world point with a box collider.
    static GameObject Box(string name, Transform parent, Vector2 pos, Vector2 size, bool trigger, string layer = "Default")
    {
        var go = Build.Child(name, parent);
        go.transform.position = pos;
        go.layer = LayerMask.NameToLayer(layer);
        var box = go.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    static NodeWarp Warp(string name, Transform parent, Vector2 pos)
    {
        var w = Box(name, parent, pos, new Vector2(1f, 1f), true).AddComponent<NodeWarp>();
        w.spSecondary = new tk2dSprite[0];
        return w;
    }

    // A trigger Steven walks into that loads the zone at the entrance (after the teleport, with teleport).
    static ZoneTrigger Trigger(string name, Transform parent, Vector2 pos, string zone, string entrance, bool teleport)
    {
        var go = Box(name, parent, pos, new Vector2(1f, 3f), true);
        go.AddComponent<ActivateableColliderTrigger>();
        var t = go.AddComponent<ZoneTrigger>();
        t.spSecondary = new tk2dSprite[0];
        t.zoneName = zone;
        t.zoneEntrance = entrance;
        t.teleport = teleport;
        return t;
    }

    // In Zone_Barn's right room: the way into Zone_Rooms.
    public static void BarnExit(Vector2 pos)
    {
        Trigger("Exit_Zone_Rooms", Build.Root("Exit_Zone_Rooms").transform, pos, "Zone_Rooms", "Default", false);
    }

    public static void Zone_Rooms()
    {
        var settings = Scenes.ZoneGrid(3, 2, 16f, 9f);
        settings.zone[1, 0].mergeX = 1;
        settings.zone[2, 0].mergeParent = settings.zone[1, 0].pos;
        Scenes.Entrance("Default", new Vector2(8f, 4.5f));
        var r00 = settings.zone[0, 0].nodeFolder;
        var r10 = settings.zone[1, 0].nodeFolder;
        var r01 = settings.zone[0, 1].nodeFolder;
        var r11 = settings.zone[1, 1].nodeFolder;

        var a = Warp("WarpA", r00, new Vector2(13f, 2f));
        var b = Warp("WarpB", r11, new Vector2(28f, 11f));
        a.moveTo = b;
        b.moveTo = a;

        var tall = Box("TallObstacle", r00, new Vector2(3f, 7f), new Vector2(2f, 1f), false, "Obstacle");
        tall.AddComponent<ZoneObject>();
        Build.Sprite2D<tk2dSprite>("Sprite", tall.transform);
        tall.AddComponent<TallObstacle>();

        Trigger("ExitToBarn", r10, new Vector2(30f, 1.5f), "Zone_Barn", "Door", false);

        // The portal opens when Steven interacts with it (tap); its open part stands beside it.
        var portal = Box("Portal", r01, new Vector2(4f, 13f), new Vector2(1f, 1f), false, "Interactable");
        portal.AddComponent<ZoneObject>();
        portal.AddComponent<ActivateableInteract>().saveStateEvent = "State_Rooms_Portal";
        var p = portal.AddComponent<Portal>();
        p.spSecondary = new tk2dSprite[0];
        p.portalOpen = Trigger("PortalOpen", portal.transform, new Vector2(8f, 14f), "Zone_Barn", "Default", true).gameObject;
        Build.Finish();
    }
}
