/*
 * Builds the zone map from the zone's node layout. For each active node it places room rectangles,
 * door markers and chest, boss and exit icons. It marks the player's start room and centres the
 * scroll view on it. After Generate, it follows node changes to move the marker and exposes
 * ChestOpened and NodeVisited for updating icons. Room visits persist as save events named from
 * the zone and node coordinates.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZE;

public class MapUI : MonoBehaviour {

    public static MapUI I;

    public TextMeshProUGUI zoneNameText;
   

    public RectTransform scrollContainer;
    public RectTransform doorsContainer;
    public RectTransform roomsContainer;
    public RectTransform iconsContainer;

    [Header("Map Prefabs")]
    public RectTransform doorPrefab;
    public RectTransform roomPrefab;
    public RectTransform stevenPrefab;
    public Image iconPrefab;

    [Header("Icons")]
    public Sprite exitIcon;
    public Sprite chestIcon;
    public Sprite bossIcon;
    public Sprite lostBaseIcon;
    public Sprite lostTextIcon;

    private RectTransform steven;
    private Color roomColor;
    public Color roomInactiveColor;
    private Vector2 roomSize;
    private Vector2 roomOffset;

    struct MapIcon
    {
        public NodePos pos;
        public Image icon;

        public MapIcon(NodePos pos, Image icon)
        {
            this.pos = pos;
            this.icon = icon;
        }
    }
    /// <summary>
    /// Only nodes that draw their own room are added to rooms, and only chest nodes to chests.
    /// ChestOpened and NodeVisited search just these lists.
    /// </summary>
    private List<MapIcon> rooms;
    private List<MapIcon> chests;
	
    public void Awake()
    {
        I = this;
    }

    public void Show()
    {

    }

    public void Generate(ZoneSettings settings, NodePos startNodePos)
    {
        // The prefab's size plus padding of 5 horizontally and 20 vertically gives the grid step.
        // A 100×50 prefab steps 105×70.
        roomSize = roomPrefab.sizeDelta;
        string zoneID;
        if (!GM.ZONE_MAP_NAMES.TryGetValue(ZoneManager.nextZone, out zoneID))
        {
            zoneID = "Zone.Unknown";
        }

        // Uses "Zone.Unknown" when nextZone has no map name, so the header still has a localised
        // label.
        zoneNameText.text = string.Format(" - {0} {1} - ", GM.L._(zoneID), GM.L._("Menu.Map"));

        roomSize.x += 5;
        roomSize.y += 20;
        // Half the grid size is subtracted from every position so the layout is centred. With a
        // 105 step and 6 nodes across, x shifts by 315.
        roomOffset = new Vector2(roomSize.x * settings.zone.layout.nodesX / 2, roomSize.y * settings.zone.layout.nodesY / 2);
        roomColor = roomPrefab.GetComponent<Image>().color;

        rooms = new List<MapIcon>();
        chests = new List<MapIcon>();
        Node startNode = null;
        // Two zones hide part of their grid and draw the lost base and text icons there instead.
        var isLostWoods = ZoneManager.nextZone == "Zone_Woods";
        var isSweetSwamp = ZoneManager.nextZone == "Zone_Forgotten_Forest";
        foreach (var node in settings.zone.nodes)
        {
            if (!node.active)
                continue;

            // In Zone_Woods, rows above 4 draw nothing. Node (2,5) alone places the icons, with
            // the text half a room step above the base.
            if (isLostWoods && node.pos.y > 4)
            {
                if (node.pos.x == 2 && node.pos.y == 5)
                {
                    AddIcon(lostBaseIcon, CalculateRoomPosition(node.pos, 0, 0));
                    AddIcon(lostTextIcon, CalculateRoomPosition(node.pos, 0, 0) + Vector2.up * roomSize.y / 2);
                }
                continue;
            }
            else if(isSweetSwamp && node.pos.x > 5 && node.pos.y > 3)
            {
                if (node.pos.x == 6 && node.pos.y == 6)
                {
                    AddIcon(lostBaseIcon, CalculateRoomPosition(node.pos, 0, 0) + Vector2.left * 62).transform.rotation = Quaternion.AngleAxis(90, Vector3.back);
                    AddIcon(lostTextIcon, CalculateRoomPosition(node.pos, 0, 0) + Vector2.right * 50);                    
                }
                continue;
            }

            // pos is the node's own cell, used for doors. posMerge is the centre of the merged
            // span, used for the room and icons.
            Vector2 pos = CalculateRoomPosition(node.pos, 0, 0);
            Vector2 posMerge = CalculateRoomPosition(node.pos, node.mergeX, node.mergeY);

            // Nodes flagged Merged draw no room of their own, but they still get doors and icons.
            if (!node.Merged)
            {
                var room = Instantiate(roomPrefab);
                room.SetParent(roomsContainer, false);
                room.localPosition = posMerge;
                // Each merge step widens the room by one grid step. A mergeX of 1 on a 105 step
                // adds 105 to the width.
                if (node.mergeX > 0)
                {
                    room.sizeDelta += new Vector2(roomSize.x * node.mergeX, 0);
                }
                if (node.mergeY > 0)
                {
                    room.sizeDelta += new Vector2(0, roomSize.y * node.mergeY);
                }

                // The key has the form zone + "_RoomVisited_" + x + "_" + y, the same key
                // NodeVisited writes. Rooms not yet visited use roomInactiveColor.
                var roomVisited = GM.SG.GetEvent(ZoneManager.nextZone + "_RoomVisited_" + node.pos.x + "_" + node.pos.y, false);
                var image = room.GetComponent<Image>();
                image.color = roomVisited ? roomColor : roomInactiveColor;
                rooms.Add(new MapIcon(node.pos, image));
            }

            // Doors are drawn only for exits[0] and exits[2], at half a step above the cell and
            // half a step to its right.
            if (node.exits[0])
            {
                var door = Instantiate(doorPrefab);
                door.SetParent(doorsContainer, false);
                door.localPosition = pos + Vector2.up * (roomSize.y / 2);
            }
            if (node.exits[2])
            {
                var door = Instantiate(doorPrefab);
                door.SetParent(doorsContainer, false);
                door.localPosition = pos + Vector2.right * (roomSize.x / 2);
            }
            if (node.chest)
            {
                var icon = AddIcon(chestIcon, posMerge);
                chests.Add(new MapIcon(node.pos, icon));
            }

            if (node.boss)
            {
                AddIcon(bossIcon, posMerge);
            }

            if (node.exit)
            {
                AddIcon(exitIcon, posMerge);
            }

            if (node.pos == startNodePos)
            {
                startNode = node;
            }
        }

        // The scroll container is set to the negative of the marker position, which brings the
        // start room to the view's origin.
        if (startNode != null)
        {
            Vector2 pos = CalculateRoomPosition(startNode.pos, startNode.mergeX, startNode.mergeY);
            steven = Instantiate(stevenPrefab);
            steven.SetParent(iconsContainer, false);
            steven.localPosition = pos;
            scrollContainer.localPosition = -pos;
        }

        GM.Z.OnNodeChange += OnNodeChange;
    }

    private Image AddIcon(Sprite iconSprite, Vector2 pos)
    {
        var icon = Instantiate(iconPrefab);
        icon.transform.SetParent(iconsContainer, false);
        icon.transform.localPosition = pos;
        icon.sprite = iconSprite;
        icon.SetNativeSize();
        return icon;
    }

    /// <summary>
    /// Only the End state of a node change moves the marker and scrolls the map to the new room.
    /// </summary>
    private void OnNodeChange(Node nextNode, NodeChange state)
    {
        if (state == NodeChange.End)
        {
            Vector2 pos = CalculateRoomPosition(nextNode.pos, nextNode.mergeX, nextNode.mergeY);
            steven.localPosition = pos;
            scrollContainer.localPosition = -pos;
        }
    }

    /// <summary>
    /// Scales the grid step by the cell index plus half the merge span, then subtracts the centring
    /// offset. With step 105, offset 315, x=2 and mergeX=1, the result is 2.5×105−315 = −52.5.
    /// </summary>
    private Vector2 CalculateRoomPosition(NodePos pos, int mergeX, int mergeY)
    {
        Vector2 v = roomSize;
        v.x *= pos.x + mergeX / 2f;
        v.y *= pos.y + mergeY / 2f;
        v -= roomOffset;
        return v;
    }

    /// <summary>
    /// Hides the first chest icon at that position, if there is one.
    /// </summary>
    public void ChestOpened(NodePos chestPos)
    {
        foreach (var chest in chests)
        {
            if (chest.pos == chestPos)
            {
                chest.icon.gameObject.SetActive(false);
                break;
            }
        }
    }

    /// <summary>
    /// Saves and recolours only when the node has its own room entry. Merged nodes match nothing
    /// here, so no event is written for them.
    /// </summary>
    public void NodeVisited(NodePos nodePos)
    {
        foreach (var room in rooms)
        {
            if (room.pos == nodePos)
            {
                GM.SG.SetEvent(ZoneManager.nextZone + "_RoomVisited_" + nodePos.x + "_" + nodePos.y, true);
                room.icon.color = roomColor;
                break;
            }
        }
    }

    public void OnDestroy()
    {
        I = null;
    }
}
