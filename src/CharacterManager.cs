/*
 * Spawns the party for the current zone, keeps one gem character active beside Steven, and moves
 * everyone between zone nodes. Start fills chars, indexed by the Characters value, from the
 * prefabs that are unlocked or allowed by UnlockOverride; Get returns null for anyone not spawned.
 * Update watches Steven's position to start NodeTransition. Gesture routines from GestureDetect
 * pick a character by skill shape and may run GemTransition first. activeGem is null while a gem
 * transition runs, and characterTransitionRoutine stops SwitchGem from starting a second one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding;
using DG.Tweening;

[RequireComponent(typeof(GestureDetect))]
public class CharacterManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; GM.C reads it.
	/// </summary>
	public static CharacterManager Instance;
	/// <summary>
	/// Static, so it survives zone reloads; when set, Start teleports the party in and
	/// DialogManager teleports it out before a zone switch.
	/// </summary>
	public static bool teleport = false;
	CameraFollow camFollow;

	public CharacterEntity[] characterPrefabs;
	/// <summary>
	/// Indexed by (int)Characters, so its length must cover every prefab id; a null slot means that
	/// character is not in this zone.
	/// </summary>
	CharacterEntity[] chars;

	public CharacterGem activeGem { get; set; }

	/// <summary>
	/// Order matters: values above Connie are treated as gems in Start and DialogSpawnCharacter,
	/// and gesture matching checks characters in this order.
	/// </summary>
	public enum Characters { Steven, Connie, Garnet, Amethyst, Pearl, Count };
	Coroutine characterTransitionRoutine;

	//Special Characters
	readonly string[] garnetZones = new string[]{
		"Zone_Buried_Bastion",
		"Zone_Abandoned_Ward",
		"Zone_Rose_Fountain",
		"Zone_Boss_Ruby"
	};
	/// <summary>
	/// Each zone list lets UnlockOverride spawn a locked gem there; the first entry is where Start
	/// makes that gem the last used one.
	/// </summary>
	readonly string[] pearlZones = new string[]{
		"Zone_Arcane_Acropolis",
		"Zone_Library_Nine",
		"Zone_Rose_Fountain_3",
		"Zone_Boss_Moth"
	};
	readonly string[] amethystZones = new string[]{
		"Zone_Lost_Labyrinth",
		"Zone_Kindergarten_Delta",
		"Zone_Cave_Puzzle1",
		"Zone_Rose_Fountain_2",
		"Zone_Boss_Jasper"
	};

	/// <summary>
	/// Subscribes to a static event and never unsubscribes: the GestureDetect this component
	/// requires clears the event in its OnDestroy, so a reloaded scene keeps no old handler.
	/// </summary>
	public void Awake()
	{
		Instance = this;
		GestureDetect.OnGestureStarted += StartProcessGesture;
	}

	public void Start()
	{
        // Entering the barn refills Steven's health before anything spawns.
        if (ZoneManager.nextZone == "Zone_Barn")
        {
        	GM.SG.SetItem(GM.ITEM_STEVEN_HEALTH, 100);
        }
        
		chars = new CharacterEntity[characterPrefabs.Length];
		foreach(var c in characterPrefabs){
			if (GM.SG.CharacterUnlocked(c.id) || UnlockOverride(c.id)){ //Instantiate Characters
				// Cutscene_End skips the gems the same way.
				if((ZoneManager.nextZone == "Zone_Barn" || ZoneManager.nextZone == "Cutscene_End") && c.IsGem) continue; //dont spawn the gems if this zone is the barn
				var cInstance = Instantiate(c);
				cInstance.name = c.name;
				chars[(int)cInstance.id] = cInstance;
				// Jitter within 0.05 units keeps spawned characters from sharing one exact point.
				cInstance.transform.position = GM.Z.zoneEntrance.transform.position + (Vector3)UnityEngine.Random.insideUnitCircle * .05f;

				if(cInstance.IsGem){
					//Special Characters
					if(!GM.SG.CharacterUnlocked(cInstance.id))
					switch(cInstance.id){
						// Reached only for a gem spawned through UnlockOverride; in the first zone
						// of its list it becomes lastGem, so the check after the loop makes it
						// active, for example Garnet in Zone_Buried_Bastion.
						case Characters.Garnet:
							if(ZoneManager.nextZone == garnetZones[0])
								GM.SG.lastGem = (int)cInstance.id;		break;
						case Characters.Pearl:
							if(ZoneManager.nextZone == pearlZones[0])
								GM.SG.lastGem = (int)cInstance.id;		break;
						case Characters.Amethyst:
							if(ZoneManager.nextZone == amethystZones[0])
								GM.SG.lastGem = (int)cInstance.id;		break;
					}

					//Set Gem Parameters
					var cGem = (CharacterGem)cInstance;
					// The first gem spawned is the fallback active gem when lastGem does not name
					// a spawned one.
					if(activeGem == null)
						activeGem = cGem;
					
					// Gems follow at six radii and start offset that far right of the entrance;
					// other characters use two radii, with Connie offset left.
					cGem.followDistance = cGem.radius * 6;
					cInstance.transform.position += Vector3.right * cInstance.followDistance;
				}
				else{
					cInstance.followDistance = cInstance.radius * 2;
					if(cInstance.id == Characters.Connie)
						cInstance.transform.position += Vector3.left * cInstance.followDistance;
				}
				
			}
			else{
				chars[(int)c.id] = null;
			}
		}
		
		// lastGem persists in the save; a value above Connie names a gem, and it replaces the
		// fallback only if that gem spawned here.
		if(GM.SG.lastGem > (int)Characters.Connie //greater than connie
		&& chars[GM.SG.lastGem] != null){
			activeGem = (CharacterGem)chars[GM.SG.lastGem];
		}

		camFollow = Camera.main.GetComponent<CameraFollow>();
		// Steven must have spawned, since the camera targets his slot directly.
		camFollow.target = chars[(int)Characters.Steven].transform;
		camFollow.SnapToTarget();

		if (teleport){
			GM.C.TeleportAll(true);
		}
	}

	/// <summary>
	/// Lets a gem that is not yet unlocked spawn once its intro dialog has played and the zone is
	/// in its list; every other id returns false.
	/// </summary>
	bool UnlockOverride(CharacterManager.Characters gem){
		switch(gem){
			case Characters.Garnet:		return GM.SG.DialogPlayed("BuriedBastion1") && garnetZones.Contains(ZoneManager.nextZone);
			case Characters.Pearl:		return GM.SG.DialogPlayed("ArcaneArcropolis1") && pearlZones.Contains(ZoneManager.nextZone);
			case Characters.Amethyst:	return GM.SG.DialogPlayed("LostLabyrinth1") && amethystZones.Contains(ZoneManager.nextZone);
		}
		return false;
	}

	public void DialogSpawnCharacter(Characters id, Vector3 pos){
		// First throws if no prefab has this id. The new instance replaces whatever the slot held.
		var prefab = characterPrefabs.First(e => e.id == id);
		var character = Instantiate(prefab);
		character.name = prefab.name;
		chars[(int)character.id] = character;
		character.transform.position = pos;

		// A spawned gem takes over: the old one jumps out and the new one gets the six-radius
		// follow distance used in Start.
		if(character.id > Characters.Connie){ //greater than connie
			if(activeGem != null){ StartCoroutine(activeGem.JumpOut(false)); }
			character.followDistance = character.radius * 6;
			activeGem = (CharacterGem)character;
		}
		// Makes the next Game-state Update consider the gem switch tutorial.
		gemSwitchCheck = true;
	}

	public void CamFlash(){
		camFollow.Flash();
	}

	public void CamFollow(Transform t){
		camFollow.target = t;
	}

	public void ResetCamFollow(){
		camFollow.target = chars[(int)Characters.Steven].transform;
	}

	public void CamFollowZoomOut(float factor){
		camFollow.ZoomOut(factor);
	}

	public void CamFollowZoomReset(){
		camFollow.ZoomReset();
	}


	bool nodeEntered = false;
	bool gemSwitchCheck = false;
	public void Update()
	{
		//Node Transitions
		if((GM.state == GM.GameState.Game || GM.state == GM.GameState.Book)){
			var steven = Get(Characters.Steven);
			// StevenDiedRoutine sets the state to Transition at once, so this branch starts it
			// only once.
			if(steven == null){
				StartCoroutine(StevenDiedRoutine());
				return;
			}
			else if (GM.state == GM.GameState.Game){
				var stevenXY = steven.pos;

				var curNode = GM.Z.CurrentNode;
				int nextNodeXDif = 0;
				int nextNodeYDif = 0;
				// Bounds shrink by the transition border on each side: with xMax 10 and border x
				// 1, Steven must pass x 9 to leave.
				var nodeBounds = curNode.NodeRect;
				nodeBounds.xMin += ZE.ZoneUtils.nodeTransitionBorder.x;
				nodeBounds.xMax -= ZE.ZoneUtils.nodeTransitionBorder.x;
				nodeBounds.yMin += ZE.ZoneUtils.nodeTransitionBorder.y;
				nodeBounds.yMax -= ZE.ZoneUtils.nodeTransitionBorder.y;
				
				// nodeEntered stays false until Steven is inside the shrunk bounds, so arriving at
				// a node edge does not trigger an immediate transition back; NodeTransition resets
				// it.
				if(nodeBounds.Contains(stevenXY)){ //inbounds
					nodeEntered = true;
				}
				else if (nodeEntered){ //out of bounds
					// Only one axis is chosen, checking x before y.
					if(stevenXY.x > nodeBounds.xMax)
						nextNodeXDif = 1;
					else if(stevenXY.x < nodeBounds.xMin)
						nextNodeXDif = -1;
					else if(stevenXY.y > nodeBounds.yMax)
						nextNodeYDif = 1;
					else if(stevenXY.y < nodeBounds.yMin)
						nextNodeYDif = -1;

					//This is an optimization. Only search for matching bounds if this node can merge in some direction. The nodes that can merge are relativly rare
					if(curNode.mergeX != 0 || curNode.mergeY != 0){
						// Merged nodes span several grid cells, so the offset to the nearest
						// merged node is added to the step.
						var nextNode = GM.Z.GetClosestMergedNode(stevenXY, curNode);
						nextNodeXDif += nextNode.pos.x - curNode.pos.x;
						nextNodeYDif += nextNode.pos.y - curNode.pos.y;
					}

					// When the node changes, CurrentNodeBounds already describes the new node, and
					// its point closest to Steven becomes the spawn point.
					if(GM.Z.NodeMovementDelta(nextNodeXDif, nextNodeYDif)){ //node change
						//calculate intersect point
						var nextNodeSpawnPos = GM.Z.CurrentNodeBounds.ClosestPoint(stevenXY);
						StartCoroutine(NodeTransition(stevenXY, nextNodeSpawnPos, new Vector3(nextNodeXDif, nextNodeYDif), false));
					}
				}

				if(gemSwitchCheck){
					// Shown once, when more than one of the three gems is present; the flag is
					// cleared either way.
					if(!GM.SG.DialogPlayed("GemSwitchTutorial")){
						int charactersUnlocked = 0;
						if(GM.C.Get(Characters.Garnet) != null)		charactersUnlocked++;
						if(GM.C.Get(Characters.Amethyst) != null)	charactersUnlocked++;
						if(GM.C.Get(Characters.Pearl) != null)		charactersUnlocked++;
						if(charactersUnlocked > 1){
							GM.D.ShowDialog("GemSwitchTutorial", true);
						}
					}
					gemSwitchCheck = false;
				}
			}
		}
	}

	public void NodeTransitionInstant(int newNodeX, int newNodeY, Vector3 newNodeSpawnPos){
		var oldNode = GM.Z.CurrentNode;
		// NodeMovement takes absolute node coordinates, unlike NodeMovementDelta in Update.
		if(GM.Z.NodeMovement(newNodeX, newNodeY)){
			var stevenPos = Get(Characters.Steven).pos;
			// Old node minus new node, normalized: old (2,3) and new (3,3) give (-1,0).
			var nextNodeDir = new Vector3(oldNode.pos.x - newNodeX, oldNode.pos.y - newNodeY);
			StartCoroutine(NodeTransition(stevenPos, newNodeSpawnPos, nextNodeDir.normalized, true));
		}
	}

	IEnumerator NodeTransition(Vector3 stevenPos, Vector3 nextNodeSpawnPos, Vector3 nextNodeDir, bool instant){
		camFollow.enabled = false;
		foreach(var c in chars){
			if(c != null && c.gameObject.activeSelf)
				c.Deactivate();
		}
		yield return 0; //wait for the characters to go to sleep before running the transition

		// Game time stops during the pan; SetUpdate(true) makes DOTween run the camera tween on
		// unscaled time.
		Time.timeScale = 0;
		GM.S.PlayEffectOnce(GM.S.Lib.transition);
		
		var nodeCamBounds = camFollow.CamBounds;
		// The camera aims at the point of the camera bounds nearest Steven's old position.
		var newCamPos = CameraFollow.CamLookAtPos(nodeCamBounds.ClosestPoint(stevenPos));
		
		if(instant){
			camFollow.transform.position = newCamPos;
		}
		else{
			var camTween = camFollow.transform.DOMove(newCamPos, ZoneManager.NODE_TRANSITION_TIME).SetEase(Ease.InCubic).SetUpdate(true);
			yield return camTween.WaitForCompletion();

			// Syncs the follow state to the tweened position before following resumes.
			camFollow.SnapTruePos();
		}

		foreach(var c in chars){
			if(c != null && c.gameObject.activeSelf){
				// Every active character lands within 0.1 units of the spawn point; Steven then
				// walks two units along nextNodeDir.
				c.transform.position = nextNodeSpawnPos + (Vector3)UnityEngine.Random.insideUnitCircle * .1f;
				c.Activate();
				if(c.id == Characters.Steven)
					c.Move(nextNodeSpawnPos + (nextNodeDir * 2));
			}
		}
		
		// Saves before the time scale and camera are restored and NodeMovementFinished is called.
		GM.SG.SaveToDisk();
		Time.timeScale = 1;
		camFollow.enabled = true;
		nodeEntered = false;
		GM.Z.NodeMovementFinished();
	}

	public void SwitchGem(CharacterGem newGem, Vector3 newGemPos, Action onComplete){
		// A request made while a transition runs is dropped, along with its onComplete.
		if(characterTransitionRoutine == null){
			characterTransitionRoutine = StartCoroutine(GemTransition(newGem, newGemPos, onComplete));
		}
	}
	IEnumerator GemTransition(CharacterGem newGem, Vector3 newGemPos, Action onComplete = null){
		var stevenPos = Get(Characters.Steven).pos;

		//Create Path
		var transitionPath = ABPath.Construct(stevenPos, newGemPos);
		// calculatePartial lets an unreachable target still yield a path to the nearest reachable
		// point.
		transitionPath.calculatePartial = true;
		AstarPath.StartPath(transitionPath, false);

		//Jump Out
		if(activeGem != null){
			GM.S.PlayEffectOnce(GM.S.Lib.gemOut);
			StartCoroutine(activeGem.JumpOut(false));
		}
		// activeGem stays null until the new gem has landed; the gesture routine waits on that.
		activeGem = null;

		//Wait For Path
		yield return StartCoroutine(transitionPath.WaitForPath());

		//Determine Landing Position
		if(transitionPath.error)
			newGemPos = stevenPos;
		else
			newGemPos = transitionPath.vectorPath.Last();
		
		//Jump In
		GM.S.PlayEffectOnce(GM.S.Lib.gemIn);
		yield return StartCoroutine(newGem.JumpIn(newGemPos));

		//Done
		activeGem = newGem;
		// Recorded so Start reselects this gem on the next zone load.
		GM.SG.lastGem = (int)activeGem.id;
		// Cleared before onComplete so the callback can start another switch.
		characterTransitionRoutine = null;

		if(onComplete != null)
			onComplete();
	}

	void StartProcessGesture(IEnumerator<GestureData> gestureRoutine){
		StartCoroutine(CharacterGestureInputRoutine(gestureRoutine));
	}
	/// <summary>
	/// Steps the gesture enumerator once per frame. Each step with data picks the first spawned
	/// character, in Characters order, whose skill matches the shape; a non-final step previews by
	/// targeting and moving, and the final step makes sure that gem is active, then uses the skill.
	/// </summary>
	IEnumerator CharacterGestureInputRoutine(IEnumerator<GestureData> gestureRoutine){
		CharacterSkill currentSkill = null;
		while(gestureRoutine.MoveNext()){
			var gData = gestureRoutine.Current;
			if(gData != null){
				CharacterEntity ch = null;

				//Select Character (based on shape)
				if(gData.shape == GestureShape.Unknown || gData.shape == GestureShape.None){ //Input lockout
					//Ignore
				}
				else{ //All others skills
					foreach(var c in chars){
						if(c != null)
						if(c.GetSkill(gData.shape, out currentSkill)){
							ch = c;
							break;
						}
					}
				}

				//Execute Skill
				if(ch != null && GM.state == GM.GameState.Game){
					var chGem = ch as CharacterGem;
					if(!gData.final){ //Preview Path
						// A skill already in progress ignores previews.
						if(!currentSkill.InProgress)
						if(currentSkill.Target(gData)){
							//Set New Target
							if(chGem != null){
								if(chGem != activeGem){
									SwitchGem(chGem, currentSkill.MoveToPos, null); //Gem Switch 
								}
								else
									chGem.Move(currentSkill.MoveToPos);
							}
							else{
								ch.Move(currentSkill.MoveToPos);
							}
						}
					}
					else{ //Execute Skill
						if(chGem != null){
							// Waits out any gem transition in progress before the skill fires.
							// This GemTransition holds the characterTransitionRoutine guard too.
							while(activeGem == null){
								yield return 0;
							}
							if(activeGem != chGem){
								// Yielding the Coroutine waits for the switch to finish, so the
								// skill fires from the new gem.
								yield return characterTransitionRoutine = StartCoroutine(GemTransition(chGem, currentSkill.MoveToPos, null));
							}
						}
						ch.UseSkill(currentSkill, gData);
					}
				}
			}
			yield return 0;
		}
	}

	IEnumerator StevenDiedRoutine(){
		if(GM.state == GM.GameState.Book){
			ZoneUI.I.Book(); //Close the book if Steven died while it was open
		}
		// Leaving Game and Book stops Update from starting this routine again.
		GM.state = GM.GameState.Transition;

		yield return new WaitForSeconds(0.5f);
		// Health is refilled before the reload so Steven respawns full.
		GM.SG.SetItem(GM.ITEM_STEVEN_HEALTH, 100);
		ZoneManager.ReloadZone();
	}

	#region Characters
	/// <summary>
	/// TeleportAll, StopAll and ResumeAll skip empty slots and inactive objects.
	/// </summary>
	public void TeleportAll(bool teleportIn){
		GM.S.PlayEffectOnce(GM.S.Lib.teleport);
		foreach(var c in chars){
			if(c != null && c.gameObject.activeSelf)
				c.Teleport(teleportIn);
		}
	}
	public void StopAll(){
		foreach(var c in chars){
			if(c != null && c.gameObject.activeSelf)
				c.Deactivate();
		}
	}
	public void ResumeAll(){
		foreach(var c in chars){
			if(c != null && c.gameObject.activeSelf)
				c.Activate();
		}
	}
	public CharacterEntity Get(Characters c){
		return chars[(int)c];
	}
	public CharacterEntity[] GetAll(){
		// Returns the array itself, not a copy, so it shows later spawns and can contain nulls.
		return chars;
	}
	#endregion

	public void OnDestroy(){
		Instance = null;
	}
}
