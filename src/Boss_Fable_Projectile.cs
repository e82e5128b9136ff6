using System;
using DG.Tweening;
using UnityEngine;

public class Boss_Fable_Projectile : MonoBehaviour {
	public float speed;
	public float freq;
	public float amp;
	public AudioClip launchSnd;

	private Rigidbody2D rb;
	private Action<Collider2D> hitCallback;
	private Vector3 targetPos;
	private Vector3 perpendicular;
	private float sinTimer;
	private Tween travelTween;

	private void Awake () {
		rb = GetComponent<Rigidbody2D> ();
	}

	public void Launch (Action<Collider2D> callback, Vector3 dir) {
		// Crossing with back gives a vector perpendicular to dir in the XY plane for the
		// side-to-side wave.
		perpendicular = Vector3.Cross (dir, Vector3.back);
		hitCallback = callback;
		GM.S.PlayEffectOnce (launchSnd);
		sinTimer = 0.0f;
		targetPos = transform.position;
		// The tweened base point travels 30 units along dir and the projectile is destroyed at the
		// end; a projectile destroyed before then kills the tween in OnDestroy.
		travelTween = DOTween.To(()=> targetPos, x=> targetPos = x, transform.position + dir * 30, speed).SetSpeedBased (true).OnComplete (Death);
	}

	public void LateUpdate () {
		sinTimer += Time.deltaTime;
		// Sine offset around the moving base point: a wave of amp width with frequency freq.
		rb.position = targetPos + perpendicular * Mathf.Sin (sinTimer * freq) * amp;
	}

	public void OnTriggerEnter2D (Collider2D coll) {
		hitCallback (coll);
	}

	public void Death () {
		Destroy (gameObject);
	}

	private void OnDestroy () {
		travelTween.Kill ();
	}
}
