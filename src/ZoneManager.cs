/*
 * Runs a zone: Awake records the destination in the save game and loads that zone's scene
 * additively; once loaded it finds the settings and entrance, sizes the two A* grid graphs and
 * enters the entrance's node. The zone is a grid of nodes, some merged into larger blocks led by a
 * parent node. Moving goes through ChangeNode, which shows the neighborhood, rescans pathfinding
 * and raises node events, and then NodeMovementFinished, which hides far nodes and resets enemy
 * tracking. The static load methods fade out and reload the Zone scene, with nextZone and
 * nextZoneEntrance carrying the destination.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZE;
using System.Linq;
using UnityEngine.SceneManagement;
using Pathfinding;
using DG.Tweening;

public class ZoneManager : MonoBehaviour {
	public static float NODE_TRANSITION_TIME = 0.5f;

	public static ZoneManager Instance;

	/// <summary>
	/// Static so they keep their values across scene loads for Awake to read.
	/// </summary>
	public static string nextZone = "Zone_Abandoned_Ward";
	public static string nextZoneEntrance = "Default";

	public GameObject activateAfterSceneLoad;
	public AstarPath astar;
	GridGraph astarGrid, astarGridLarge;
	public LayerMask astarMask {
		get {
			return astarGrid.collision.mask;
		}
	}
	public delegate void OnNodeChangedHandler(Node nextNode, NodeChange state);
	public event OnNodeChangedHandler OnNodeChange;

	public int currentNodeX, currentNodeY;
	public Node CurrentNode {
		get {
			// ChangeNode stores a merged cell's merge-parent indices, so this returns the block's
			// parent.
			return zone [currentNodeX, currentNodeY];
		}
	}

	public Zone zone;
	public ZoneEntrance zoneEntrance;
	ZoneObject[] zoneObjects;
	public List<ZoneObject> CurrentNodeObjects { get; private set; }
	GameObject[] zoneDrops;
	Color zoneReflectionColor;

	int keys;
	public int Keys {
		get {
			return keys;
		}
		set {
			keys = value;
			// Stored per zone in the save game and shown in the zone UI on every assignment.
			GM.SG.SetItem ("Keys_" + GM.SG.zone, value);
			ZoneUI.I.SetKeys (value);
		}
	}

	public Bounds CurrentNodeBounds;
	readonly List<Enemy> nodeEnemies = new List<Enemy>();
	/// <summary>
	/// Starts true so a node with no spawns does not count as combat.
	/// </summary>
	bool allEnemiesDead = true;
	CameraFollow camFollow;

	public bool InCombat {
		get {
			return !allEnemiesDead;
		}
	}

	public List<Enemy> TauntableEnemies {
		get {
			return nodeEnemies.FindAll ((Enemy enemy) => { return enemy.Health > 0 && enemy.tauntable; });
		}
	}

	public List<Enemy> AllEnemies {
		get {
			// Returns the live list, which NodeMovementFinished clears and spawn and death calls
			// edit.
			return nodeEnemies;
		}
	}

	public void Awake() {
		OnNodeChange = null;

		Instance = this;
		GM.state = GM.GameState.Loading;
		GM.tutorial = false;
		GM.SG.zone = nextZone;
		GM.SG.zoneEntrance = nextZoneEntrance;
		GM.SG.SetEvent (nextZone, true);

		BombSpawner.Spawners_Activated = GM.SG.GetEvent ("State_BombSpawner", false);
		// Entering this zone through one of three gates marks that gate's event; any other
		// entrance sets nothing extra.
		if (nextZone == "Zone_Mysterious_Tree") {
			switch (nextZoneEntrance) {
			case GM.GATE_AA:
				GM.SG.SetEvent ("State_Gate_AA", true);
				break;
			case GM.GATE_BB:
				GM.SG.SetEvent ("State_Gate_BB", true);
				break;
			case GM.GATE_LL:
				GM.SG.SetEvent ("State_Gate_LL", true);
				break;
			}
		}
		// Saved before loading so the new zone and its events are on disk.
		GM.SG.SaveToDisk ();

		CurrentNodeObjects = new List<ZoneObject>(20);
		GM.T.Init ();

		// The additive load keeps this scene, with the ZoneManager, alive alongside the zone
		// scene.
		AsyncOperation sceneLoading = SceneManager.LoadSceneAsync (nextZone, LoadSceneMode.Additive);
		Scene nextScene = SceneManager.GetSceneByName (nextZone);

		StartCoroutine (WaitForLoad (nextScene, sceneLoading));
	}

	IEnumerator WaitForLoad(Scene nextScene, AsyncOperation sceneLoading) {
		sceneLoading.allowSceneActivation = true;
		yield return sceneLoading;

		// The zone scene becomes active, so objects created later land in it.
		SceneManager.SetActiveScene (nextScene);
		
		ZoneSettings settings = FindObjectOfType<ZoneSettings> ();
		camFollow = Camera.main.GetComponent<CameraFollow>();

		zone = settings.zone;
		zoneDrops = settings.zoneDrops;
		zoneReflectionColor = settings.zoneReflectionColor;

		// LoadScene clears the entrance to an empty string, which falls back to Default here.
		if (string.IsNullOrEmpty (nextZoneEntrance)) {
			nextZoneEntrance = "Default";
		}
		List<ZoneEntrance> entrances = new List<ZoneEntrance>(FindObjectsOfType<ZoneEntrance> ());
		zoneEntrance = entrances.Find ((ZoneEntrance entrance) => { return entrance.id == nextZoneEntrance; });
		// An unknown id logs an error and uses the Default entrance; if that is absent too,
		// zoneEntrance stays null.
		if (zoneEntrance == null) {
			Debug.LogError ("Error: Could not find Zone Entrance with ID: " + nextZoneEntrance);
			zoneEntrance = entrances.Find ((ZoneEntrance entrance) => { return entrance.id == "Default"; });
		}

		// Children are detached first so they survive the destroy of their holder.
		activateAfterSceneLoad.transform.DetachChildren ();
		Destroy (activateAfterSceneLoad);
		
		Keys = GM.SG.GetItem ("Keys_" + GM.SG.zone);

		MapUI.I.Generate (settings, zoneEntrance.parentNode);

		astarGrid = astar.graphs [0] as GridGraph;
		// Cells per node plus 4; with nodeWidth 20 and nodeSize 0.5 that is 40 + 4 = 44.
		// ChangeNode resizes again for merged blocks.
		astarGrid.Width = Mathf.RoundToInt (zone.layout.nodeWidth / astarGrid.nodeSize) + 4;
		astarGrid.Depth = Mathf.RoundToInt (zone.layout.nodeHeight / astarGrid.nodeSize) + 4;
		astarGrid.UpdateSizeFromWidthDepth ();

		astarGridLarge = astar.graphs [1] as GridGraph;
		astarGridLarge.Width = Mathf.RoundToInt (zone.layout.nodeWidth / astarGridLarge.nodeSize) + 4;
		astarGridLarge.Depth = Mathf.RoundToInt (zone.layout.nodeHeight / astarGridLarge.nodeSize) + 4;
		astarGridLarge.UpdateSizeFromWidthDepth ();


		zoneObjects = FindObjectsOfType<ZoneObject> ();

		// Every node folder starts hidden; ChangeNode then shows only the entrance's neighborhood.
		for (int y = 0; y < zone.layout.nodesY; y++) {
			for (int x = 0; x < zone.layout.nodesX; x++) {
				zone[x, y].nodeFolder.gameObject.SetActive (false);
			}
		}

		ChangeNode (zoneEntrance.parentNode.x, zoneEntrance.parentNode.y);

		if (nextZone.StartsWith ("Cutscene")) {
			LoadingUI.FadeOut (0f);
		} else {
			LoadingUI.FadeIn (0.3f);
		}

		// Waits one frame after the entry node's Start and Show events before finishing the
		// movement.
		yield return 0;
		NodeMovementFinished ();
	}

	/// <summary>
	/// Reloads the current zone: the null arguments leave nextZone and nextZoneEntrance unchanged.
	/// </summary>
	public static void ReloadZone() {
		if (GM.state == GM.GameState.Dead) {
			return;
		}

		GM.state = GM.GameState.Loading;
		Time.timeScale = 1;
		if (GM.C != null) {
			GM.C.StopAll ();
		}
		float fadeOutTime = 0.3f;
		LoadingUI.FadeOut (fadeOutTime, () => {
			LoadZoneInternal(null, null);
		});
	}

	/// <summary>
	/// Ignored in the Dead state; otherwise resets the time scale, calls StopAll on GM.C if set,
	/// stores a lastGem value for the three boss zones, then fades out for 0.3 s before loading.
	/// </summary>
	public static void LoadZone(string zoneName, string entrance) {
		if (GM.state == GM.GameState.Dead) {
			return;
		}

		GM.state = GM.GameState.Loading;
		Time.timeScale = 1;
		if (GM.C != null) {
			GM.C.StopAll ();
		}
		switch (zoneName) {
		case "Zone_Boss_Ruby":
			GM.SG.lastGem = 2;
			break;
		case "Zone_Boss_Jasper":
			GM.SG.lastGem = 3;
			break;
		case "Zone_Boss_Moth":
			GM.SG.lastGem = 4;
			break;
		}

		float fadeOutTime = 0.3f;
		LoadingUI.FadeOut (fadeOutTime, () => {
			LoadZoneInternal(zoneName, entrance);
		});
	}

	public static void LoadScene(string sceneName) {
		// Clears the zone destination before switching to a scene that is not a zone.
		nextZone = string.Empty;
		nextZoneEntrance = string.Empty;

		float fadeOutTime = 0.3f;
		LoadingUI.FadeOut (fadeOutTime, () => {
			LoadingUI.Show();
			SceneManager.LoadScene(sceneName);
		});
	}

	static void LoadZoneInternal(string zoneName, string entrance) {
		if (zoneName != null) {
			nextZone = zoneName;
		}
		if (zoneName != null) {
			nextZoneEntrance = entrance;
		}

		// Kills every tween, which is why SoundManager rebuilds its low-pass tween when it finds
		// it gone.
		DOTween.KillAll (false);
		GM.SG.SaveToDisk ();

		Time.timeScale = 1.0f;
		LoadingUI.Show ();
		SceneManager.LoadScene ("Zone");
	}

	public bool NodeMovement(int newNodeX, int newNodeY) {
		// Moving to the current node returns false, as does a target off the grid or inactive.
		if (currentNodeX == newNodeX && currentNodeY == newNodeY) {
			return false;
		}
		if (ValidNode (newNodeX, newNodeY)) {
			ChangeNode (newNodeX, newNodeY);
			return true;
		}
		return false;
	}

	public bool NodeMovementDelta (int nodeDeltaX, int nodeDeltaY) {
		if ((nodeDeltaX == 0 && nodeDeltaY == 0) || GM.tutorial) {
			return false;
		}

		if (ValidNodeMovement (nodeDeltaX, nodeDeltaY)) {
			ChangeNode (currentNodeX + nodeDeltaX, currentNodeY + nodeDeltaY);
			return true;
		}
		return false;
	}

	bool ValidNodeMovement(int nodeDeltaX, int nodeDeltaY) {
		int targetNodeX = currentNodeX + nodeDeltaX;
		int targetNodeY = currentNodeY + nodeDeltaY;

		return ValidNode (targetNodeX, targetNodeY);
	}

	bool ValidNode(int newNodeX, int newNodeY) {
		if (newNodeX < 0 || newNodeX >= zone.layout.nodesX) {
			return false;
		}
		if (newNodeY < 0 || newNodeY >= zone.layout.nodesY) {
			return false;
		}
		return zone [newNodeX, newNodeY].active;
	}

	void ChangeNode(int nodeX, int nodeY) {
		// Exit fires for the old node before the indices change.
		if (OnNodeChange != null) {
			OnNodeChange (CurrentNode, NodeChange.Exit);
		}
		Node nodeCheck = zone [nodeX, nodeY];
		// A merged cell stands in for its merge parent, so the whole block becomes current.
		if (nodeCheck.Merged) {
			currentNodeX = nodeCheck.mergeParent.x;
			currentNodeY = nodeCheck.mergeParent.y;
		} else {
			currentNodeX = nodeX;
			currentNodeY = nodeY;
		}

		// Adding Vector3.forward gives the flat rect a depth of 1.
		CurrentNodeBounds = new Bounds (CurrentNode.NodeRect.center, (Vector3)CurrentNode.NodeRect.size + Vector3.forward);

		ChangeNode (CurrentNode);
	}

	void ChangeNode(Node node) {
		// Only neighbors are switched on here; the old neighborhood stays active until
		// NodeMovementFinished hides non-neighbors, so both are visible during the transition.
		for (int y = 0; y < zone.layout.nodesY; y++) {
			for (int x = 0; x < zone.layout.nodesX; x++) {
				Node n = zone [x, y];
				if (n.Merged) {
					continue;
				}
				if (IsNodeNeighboring(n, CurrentNode)) {
					SetNodeFolderActive (n, true);
				}
			}
		}

		camFollow.CamBounds = new Bounds(node.NodeRect.center, node.NodeRect.size);
		astarGrid.center = node.NodeRect.center;
		astarGridLarge.center = node.NodeRect.center;

		// Scales the grid with the merge block; with mergeX 1, nodeWidth 20 and nodeSize 0.5,
		// Width is 2 * 40 + 4 = 84.
		astarGrid.Width = (node.mergeX + 1) * Mathf.RoundToInt (zone.layout.nodeWidth / astarGrid.nodeSize) + 4;
		astarGrid.Depth = (node.mergeY + 1) * Mathf.RoundToInt (zone.layout.nodeHeight / astarGrid.nodeSize) + 4;
		astarGrid.UpdateSizeFromWidthDepth ();

		astarGridLarge.Width = (node.mergeX + 1) * Mathf.RoundToInt (zone.layout.nodeWidth / astarGridLarge.nodeSize) + 4;
		astarGridLarge.Depth = (node.mergeY + 1) * Mathf.RoundToInt (zone.layout.nodeHeight / astarGridLarge.nodeSize) + 4;
		astarGridLarge.UpdateSizeFromWidthDepth ();

		// The rescan follows the resize and recentering so the graphs match the new node.
		astar.Scan();

		CurrentNodeObjects.Clear ();

		for (int i = 0; i < zoneObjects.Length; i++) {
			ZoneObject zo = zoneObjects [i];
			// The covered cells run from node.pos through node.pos plus mergeX and mergeY.
			List<NodePos> nodes = new List<NodePos>();
			for (int x = 0; x <= node.mergeX; x++) {
				for (int y = 0; y <= node.mergeY; y++) {
					nodes.Add (zone [node.pos.x + x, node.pos.y + y].pos);
				}
			}
			zo.UpdateInCurrentNode (nodes);
			if (zo.inCurrentNode) {
				CurrentNodeObjects.Add (zo);
			}
		}

		MapUI.I.NodeVisited (node.pos);

		// State stays Transition until NodeMovementFinished sets it back to Game.
		GM.state = GM.GameState.Transition;
		if (OnNodeChange != null) {
			OnNodeChange (node, NodeChange.Start);
			OnNodeChange (node, NodeChange.Show);
		}
	}

	public void NodeMovementFinished() {
		for (int y = 0; y < zone.layout.nodesY; y++) {
			for (int x = 0; x < zone.layout.nodesX; x++) {
				Node n = zone [x, y];
				// Merged cells are skipped because their parent's SetNodeFolderActive already
				// covers the whole block.
				if (n.Merged) {
					continue;
				}
				if (!IsNodeNeighboring (n, CurrentNode)) {
					SetNodeFolderActive (n, false);
				}
			}
		}

		// Enemy tracking restarts for the new node; spawns then call EnemySpawned.
		nodeEnemies.Clear ();
		allEnemiesDead = true;
		if (OnNodeChange != null) {
			OnNodeChange (CurrentNode, NodeChange.End);
		}

		// A dialog started during the transition keeps its state.
		if (GM.state != GM.GameState.Dialog) {
			GM.state = GM.GameState.Game;
		}
	}

	bool IsNodeNeighboring(Node n, Node curNode) {
		// True when any cell of n lies within one cell, diagonals included, of curNode's block;
		// with curNode at (2,3), mergeX 1, mergeY 0, x must be 1 to 4 and y 2 to 4.
		for (int x = n.pos.x; x <= n.pos.x + n.mergeX; x++) {
			for (int y = n.pos.y; y <= n.pos.y + n.mergeY; y++) {
				if (x >= curNode.pos.x - 1 && x <= curNode.pos.x + curNode.mergeX + 1
					&& y >= curNode.pos.y - 1 && y <= curNode.pos.y + curNode.mergeY + 1) {
					return true;
				}
			}
		}
		return false;
	}

	void SetNodeFolderActive(Node n, bool active) {
		for (int x = 0; x <= n.mergeX; x++) {
			for (int y = 0; y <= n.mergeY; y++) {
				zone [n.pos.x + x, n.pos.y + y].nodeFolder.gameObject.SetActive (active);
			}
		}
	}

	public void EnemySpawned(Enemy e) {
		nodeEnemies.Add (e);
		allEnemiesDead = false;
	}

	public void EnemyDied(Enemy e) {
		nodeEnemies.Remove (e);
		// Combat ends only when no tracked enemy still has health above zero.
		allEnemiesDead = !nodeEnemies.Any ((Enemy enemy) => { return enemy.Health > 0; });
	}

	public void ScreenShake(float t) {
		camFollow.Shake (t);
	}
	public void ScreenPunch(float t, Vector3 dir) {
		camFollow.Punch (t, dir);
	}

	public GameObject GetZoneDrop() {
		// Roughly a 10% chance of a drop, and only when the zone lists any.
		if (UnityEngine.Random.value < 0.1f && zoneDrops.Length > 0) {
			return zoneDrops.PickRandom ();
		}
		return null;
	}

	public Color GetZoneReflectionColor() {
		return zoneReflectionColor;
	}

	public Node GetClosestMergedNode(Vector3 pos, Node parentNode) {
		Node targetNode = null;
		float nodeDist = Mathf.Infinity;
		for (int x = 0; x <= parentNode.mergeX; x++) {
			for (int y = 0; y <= parentNode.mergeY; y++) {
				// Strict less-than keeps the first nearest cell on ties, scanning x then y.
				float nDist = Vector3.Distance (pos, zone [parentNode.pos.x + x, parentNode.pos.y + y].rect.center);
				if (nDist < nodeDist) {
					nodeDist = nDist;
					targetNode = zone [parentNode.pos.x + x, parentNode.pos.y + y];
				}
			}
		}
		return targetNode;
	}

	public void OnDestroy() {
		Instance = null;
		OnNodeChange = null;
	}

	void OnApplicationPause(bool pause) {
		if (pause) {
            // Only going into the background opens the pause UI; returning does nothing here.
            ZoneUI.I.Pause();
        }
	}
	void OnApplicationQuit() {
		GM.SG.SaveToDisk ();
	}
}
