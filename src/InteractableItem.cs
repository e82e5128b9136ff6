/*
 * An item pickup. When its interact-activateable fires, it adds one of item to the save, fades its
 * sprite, pauses the zone, shows the item screen and then dies. On a restore it goes straight to
 * Death. Awake logs an error if the activateable has no save-state event.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

[RequireComponent(typeof(ActivateableInteract))]
public class InteractableItem : EntityInteractable {

	[Header("Interactable Item Properties")]
	public string item;

	Activateable activateable;

	public override void Awake() {
		base.Awake();
		activateable = GetComponent<ActivateableInteract>();

		if(string.IsNullOrEmpty(activateable.saveStateEvent)) {
			Debug.LogError("Interactable item has no save state.", this);
		}
	}

	public void OnEnable() {
		activateable.OnActivate += OnActivate;
	}

	public void OnDisable() {
		activateable.OnActivate -= OnActivate;
	}

	void OnActivate(bool activated, bool restore) {
		if(activated) {
			StartCoroutine(CollectRoutine(restore));
		}
	}

	IEnumerator CollectRoutine(bool restore) {
		if(!restore) {
			GM.SG.IncItem(item, 1);
			
			// The pause waits until the fade completes.
			yield return sp.DOFade(0f, 0.2f).WaitForCompletion();

			ZoneUI.I.Pause();
			PauseUI.I.ItemEffect(item);
		}

		Death();
	}
}
