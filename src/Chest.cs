/*
 * When its interact-activateable fires, the chest grants its item. "Key" adds a zone key; names
 * starting with "Pal" show the pal sprite; any other name is counted as a collected item, and
 * Sigil names are also checked against the sigil set. It then tells the map the chest opened,
 * disables itself and plays the Open animation. On a restore it jumps the animation to its end
 * with no reward, sound or popup. Otherwise it reveals the item sprite, pauses the zone to show
 * the pal or item screen, and fades the sprite out.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

[RequireComponent(typeof(ActivateableInteract))]
public class Chest : EntityInteractable {

	[Header("Chest Properties")]
	public string item;
	public AudioClip[] chestOpenSnds;

	tk2dSprite itemSprite;
	
	Activateable activateable;

	public override void Awake() {
		base.Awake();
		transform.SetParent(null);

		// The base-class sprite becomes the item sprite, and sp is nulled so that sprite is
		// handled only through itemSprite.
		itemSprite = sp;
		sp = null;
		
		activateable = GetComponent<Activateable>();

		// Pal chests keep their opened state under the item name as the save event.
		if(item.StartsWith("Pal")) {
			activateable.saveStateEvent = item;
		}

        // Subscribed once in Awake rather than in OnEnable, so the handler stays attached after
        // the chest disables itself below.
        activateable.OnActivate += OnActivate;
	}

	void OnActivate(bool activated, bool restore) {
		if(activated) {
			StartCoroutine(CollectRoutine(restore));
		}
	}

	IEnumerator CollectRoutine(bool restore) {
		bool pal = false;
		bool collectible = false;

		if(!restore) {
			if(item == "Key") {
				GM.Z.Keys += 1;
			} else if(item.StartsWith("Pal")) {
				pal = true;
				itemSprite.SetSprite("interactable_pal");
			} else {
				collectible = true;
				itemSprite.SetSprite(item);
				GM.SG.IncItem(item, 1);
				
				if(item.StartsWith("Sigil")) {
					GM.SG.CheckSigils(item);
				}
			}

			GM.S.PlayEffectOnce(chestOpenSnds);
		}

		MapUI.I.ChestOpened(GetComponent<ZoneObject>().parentNode);

		activateable.enabled = false;
		enabled = false;
		
		skAnim.state.SetAnimation(0, "Open", false);
		
		if(restore) {
			// Advancing the track 5 seconds shows a restored chest open without playing the
			// animation.
			skAnim.state.Update(5f);
		} else {
			yield return new WaitForSeconds(0.3f);
			
			Tween t = itemSprite.DOColor(Color.white, 0.2f);
			yield return t.WaitForCompletion();
			
			yield return new WaitForSeconds(1f);
			
			if(collectible || pal) {
				ZoneUI.I.Pause();

				if(pal) {
					PalsUI.I.UpdatePals();
					PauseUI.I.ShowPals(item);
				}

				if(collectible) {
					PauseUI.I.ItemEffect(item);
				}
			}
			
			itemSprite.DOFade(0f, 0.2f);
		}
	}
}
