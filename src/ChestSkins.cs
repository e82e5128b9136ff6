/*
 * A chest that switches Steven and Connie between two costumes. Until the "SkinsUnlocked" dialog
 * has played, it needs exactly 4 each of the yellow, blue, white and pink sigils; otherwise it
 * resets its activateable and shows "SkinsLocked". When allowed, it sets the state to Transition,
 * plays the Open animation and fades the screen out. It then flips ITEM_COSTUME_SELECT, tells both
 * characters to SelectSkin, fades back in, returns to Game and shows "SkinsUnlocked" as a
 * once-only dialog.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

[RequireComponent(typeof(ActivateableInteract))]
public class ChestSkins : EntityInteractable {

	public AudioClip[] chestOpenSnds;
	public AudioClip zipSnd;
	
	Activateable activateable;

	public override void Awake() {
		base.Awake();
		activateable = GetComponent<Activateable>();
        activateable.OnActivate += OnActivate;
	}

	void OnActivate(bool activated, bool restore) {
		if(activated) {
			StartCoroutine(CollectRoutine(restore));
		}
	}

	IEnumerator CollectRoutine(bool restore) {
		if(!GM.SG.DialogPlayed("SkinsUnlocked")) {
			// Any count other than 4 blocks, including a higher one.
			if(GM.SG.GetItem(GM.ITEM_YELLOW_SIGILS) != 4 || GM.SG.GetItem(GM.ITEM_BLUE_SIGILS) != 4 || GM.SG.GetItem(GM.ITEM_WHITE_SIGILS) != 4 || GM.SG.GetItem(GM.ITEM_PINK_SIGILS) != 4) {
				activateable.activated = false;
				GM.D.ShowDialog("SkinsLocked", false);
				yield break;
			}
		}

		GM.state = GM.GameState.Transition;

		GM.S.PlayEffectOnce(chestOpenSnds);
		
		skAnim.state.SetAnimation(0, "Open", false);
		
		yield return new WaitForSeconds(1.5f);
		
		LoadingUI.FadeOut(0.3f);
		
		yield return new WaitForSeconds(0.4f);
		
		GM.S.PlayEffectOnce(zipSnd);

		// 0 becomes 1; 1 or any other value becomes 0.
		GM.SG.SetItem(GM.ITEM_COSTUME_SELECT, GM.SG.GetItem(GM.ITEM_COSTUME_SELECT) == 0 ? 1 : 0);
		GM.C.Get(CharacterManager.Characters.Steven).SendMessage("SelectSkin");
		GM.C.Get(CharacterManager.Characters.Connie).SendMessage("SelectSkin");

		skAnim.state.SetAnimation(0, "Idle", true);
		
		yield return new WaitForSeconds(0.4f);
		
		LoadingUI.FadeIn(0.3f);
		
		yield return new WaitForSeconds(0.3f);
		
		// Reset so the chest can be used again to switch back.
		activateable.activated = false;
		GM.state = GM.GameState.Game;

		GM.D.ShowDialog("SkinsUnlocked", true);
	}
}
