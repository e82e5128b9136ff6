/*
 * A tutorial enemy that opens the BubbleTutorialDialog when poofed. While GM.tutorial is set, its
 * gem never revives, and once bubbled it destroys any DialogGestureAnimation.
 */
using UnityEngine;
using DG.Tweening;

public class EnemyBubbleTutorial : Enemy {

	Activateable bubbleTut;
	public override void Start () {
		base.Start();
		bubbleTut = GameObject.Find("BubbleTutorialDialog").GetComponent<Activateable>();
	}


	public override void Poofed_Enter() {
		base.Poofed_Enter();
		bubbleTut.Activate(true, false);
	}

	public override void Poofed_Update() {
		if (!GM.tutorial)
			base.Poofed_Update();
		if ((bubbled)&&GM.tutorial) {
			DialogGestureAnimation d = FindObjectOfType<DialogGestureAnimation>();
			if (d!=null)
				Destroy(d.gameObject);
		}
	}

	
}
