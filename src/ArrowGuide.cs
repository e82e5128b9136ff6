/*
 * Draws a guide arrow whose length and rotation follow targetSize and targetRotation each
 * LateUpdate. TweenTo eases targetSize with DOTween and replaces any running size tween; Reset
 * kills that tween and zeros size and rotation.
 */
using UnityEngine;
using DG.Tweening;

public class ArrowGuide:MonoBehaviour
{
	private const float LERP_SPEED = 150;

	public tk2dSlicedSprite arrow;
	public bool lerpScaleRotation;

	public float targetSize;
	Tween sizeTween;

	public Quaternion targetRotation {get; set;}

	public void Awake()
	{
		Reset();
	}

	float arrowSizeActual = 0;
	float arrowSize {
		get { return arrowSizeActual; }
		set {
			arrowSizeActual = value;
			// Below 1.5 the sprite stays 150 wide and the x scale shrinks it: size 0.75 gives
			// scale 0.5, while size 3 gives width 300 at scale 1.
			if (value < 1.5f)
			{
				arrow.dimensions = new Vector2(150, 50);
				transform.localScale = new Vector3(value/1.5f, 1, 1);
			}
			else
			{
				arrow.dimensions = new Vector2(value*100, 50);
				transform.localScale = Vector3.one;
			}
		}
	}

	public void Init(Color c)
	{
		arrow.color = c;
	}

	public void LateUpdate()
	{
		if (lerpScaleRotation)
		{
			// Lerp clamps deltaTime*150 to 1, so below 150 fps each step reaches the target at
			// once.
			arrowSize = Mathf.Lerp(arrowSizeActual, targetSize, Time.deltaTime*LERP_SPEED);
			transform.eulerAngles = new Vector3(0, 0, Mathf.LerpAngle(transform.eulerAngles.z, targetRotation.eulerAngles.z, Time.deltaTime*LERP_SPEED));
		}
		else
		{
			arrowSize = targetSize;
			transform.rotation = targetRotation;
		}
	}

	public Tween TweenTo(float size, float time)
	{
		if (sizeTween != null) sizeTween.Kill();

		sizeTween = DOTween.To(()=>targetSize, (s)=>targetSize = s, size, time)
			.SetEase(Ease.OutQuart);

		return sizeTween;
	}

	public void Reset()
	{
		if (sizeTween != null)
		{
			sizeTween.Kill();
			sizeTween = null;
		}

		arrowSize = targetSize = 0;
		transform.rotation = targetRotation = Quaternion.identity;
	}
}
