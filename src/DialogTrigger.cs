/*
 * Shows dialogName when its activateable fires, unless a dialog is already showing. With
 * dialogOnlyShowOnce, the collider turns off after showing, and already at Awake if the save says
 * the dialog has played. With repeatable, the activateable is reset so it can fire again.
 */
using UnityEngine;

[RequireComponent(typeof(Activateable))]
public class DialogTrigger : Entity {

	[Header("Dialog Trigger Properties")]
	public string dialogName;
	public bool dialogOnlyShowOnce;
	public bool repeatable;

	Activateable activateable;

	public override void Awake() {
		base.Awake();
		activateable = GetComponent<Activateable>();

		if(dialogOnlyShowOnce && col != null && GM.SG.DialogPlayed(dialogName)) {
			col.enabled = false;
		}
	}

	public void OnEnable() {
		activateable.OnActivate += OnActivate;
	}

	public void OnDisable() {
		activateable.OnActivate -= OnActivate;
	}

	void OnActivate(bool activated, bool restore) {
		if(activated && GM.state != GM.GameState.Dialog) {
			GM.D.ShowDialog(dialogName, dialogOnlyShowOnce);

			if(col != null && dialogOnlyShowOnce)
				col.enabled = false;

			if (repeatable)
			{
				activateable.activated = false;
			}
		}
	}
}
