using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// On the main camera: eases toward a view of target, with the look-at point kept inside CamBounds
/// (the current room). truePos is the followed position; shake and punch are offsets on top of it.
/// </summary>
public class CameraFollow : MonoBehaviour {
	const float FOLLOW_SPEED = 5f;
	const float SHAKE_STRENGTH = 0.2f;
	const float PUNCH_STRENGTH = 0.3f;
	const float ZOOM_TIME = 0.5f;
	const float FLASH_TIME = 0.5f;

	public Transform target;
	public Bounds CamBounds;
	/// <summary>
	/// Full-screen white image faded out by Flash.
	/// </summary>
	public Image flashImage;

	Camera cam;
	float defaultSize;
	Vector3 truePos;
	float shakeAmount;
	Vector3 punchOffset;
	Tween shakeTween;
	Tween punchTween;
	Tween zoomTween;

	public void Awake() {
		cam = GetComponent<Camera>();
		defaultSize = cam.orthographicSize;
	}

	/// <summary>
	/// Picks up from wherever the camera was moved while following was off.
	/// </summary>
	public void OnEnable() {
		SnapTruePos();
	}

	public void LateUpdate() {
		if (target == null) {
			return;
		}

		truePos = Vector3.Lerp(truePos, TargetCamPos(), FOLLOW_SPEED * Time.deltaTime);
		transform.position = truePos + punchOffset + (Vector3)(Random.insideUnitCircle * shakeAmount);
	}

	/// <summary>
	/// Camera position that looks at pos, keeping the camera's distance to the play plane (z = 0)
	/// along its view direction.
	/// </summary>
	public static Vector3 CamLookAtPos(Vector3 pos) {
		Transform camTr = Camera.main.transform;
		Vector3 forward = camTr.rotation * Vector3.forward;
		float dist = -camTr.position.z / forward.z;
		return pos - forward * dist;
	}

	Vector3 TargetCamPos() {
		return CamLookAtPos(CamBounds.ClosestPoint(target.position));
	}

	public void SnapToTarget() {
		truePos = TargetCamPos();
		transform.position = truePos;
	}

	public void SnapTruePos() {
		truePos = transform.position;
	}

	public void TweenToPosition(Vector2 pos, float duration, TweenCallback onComplete) {
		transform.DOMove(CamLookAtPos(pos), duration).SetEase(Ease.InOutSine).OnComplete(onComplete);
	}

	/// <summary>
	/// Random jitter fading out over t seconds.
	/// </summary>
	public void Shake(float t) {
		if (shakeTween != null) shakeTween.Kill();
		shakeAmount = SHAKE_STRENGTH;
		shakeTween = DOTween.To(() => shakeAmount, x => shakeAmount = x, 0f, t).SetEase(Ease.Linear);
	}

	/// <summary>
	/// Knocks the view along dir and back within t seconds.
	/// </summary>
	public void Punch(float t, Vector3 dir) {
		if (punchTween != null) punchTween.Kill();
		punchOffset = Vector3.zero;
		punchTween = DOTween.To(() => punchOffset, x => punchOffset = x, dir.normalized * PUNCH_STRENGTH, t / 2f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo);
	}

	/// <summary>
	/// Widens the view to factor times its starting size.
	/// </summary>
	public void ZoomOut(float factor) {
		Zoom(defaultSize * factor);
	}

	public void ZoomReset() {
		Zoom(defaultSize);
	}

	void Zoom(float size) {
		if (zoomTween != null) zoomTween.Kill();
		zoomTween = DOTween.To(() => cam.orthographicSize, x => cam.orthographicSize = x, size, ZOOM_TIME).SetEase(Ease.InOutSine);
	}

	/// <summary>
	/// Shows the white image at once and fades it out.
	/// </summary>
	public void Flash() {
		flashImage.color = Color.white;
		flashImage.DOFade(0f, FLASH_TIME).SetEase(Ease.Linear);
	}
}
