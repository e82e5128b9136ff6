/*
 * Shows a timing circle: the ring and disc fade in, the disc grows to full size, then both swell
 * and fade out. Init builds one paused, reusable sequence that the other methods rewind and
 * replay, so Init must run first. FadeIn sets partial, which makes the FadePause callback hold the
 * sequence after the fade-in until FadeOut plays it backwards; Play clears partial so the sequence
 * runs to the end.
 */
using UnityEngine;
using DG.Tweening;

public class CircleGuide:MonoBehaviour
{
	private const float FADEIN_TIME = 0.2f;

	public tk2dSprite outerCircle;
	public tk2dSprite innerCircle;

	Sequence guideTween;

	bool partial;

	public void Awake()
	{
		outerCircle.color = Color.clear;
		innerCircle.color = Color.clear;
		innerCircle.transform.localScale = new Vector3(0,0,1);
	}

	public void Init(float radius, float duration, Color color)
	{
		color.a = 0;
		outerCircle.color = color;
		innerCircle.color = color;

		transform.localPosition = Vector3.zero;
		transform.localScale = new Vector3(radius, radius, 1);

		guideTween = DOTween.Sequence().SetAutoKill(false);
		guideTween.Append(outerCircle.DOFade(0.4f, FADEIN_TIME).SetEase(Ease.Linear));
		guideTween.Join(innerCircle.DOFade(0.4f, FADEIN_TIME).SetEase(Ease.Linear));
		guideTween.AppendCallback(FadePause);
		// Growth lasts duration minus the fade-in, so a duration of 1.0 gives 0.8 seconds and the
		// burst starts at about duration.
		guideTween.Append(innerCircle.transform.DOScale(Vector3.one, duration-FADEIN_TIME));
		guideTween.Append(innerCircle.transform.DOScale(Vector3.one * 1.5f, 0.08f));
		guideTween.Join(outerCircle.transform.DOScale(Vector3.one * 1.5f, 0.08f));
		guideTween.Join(innerCircle.DOFade(0, 0.08f).SetEase(Ease.Linear));
		guideTween.Join(outerCircle.DOFade(0, 0.08f).SetEase(Ease.Linear));
		guideTween.Pause();
	}

	public void FadeIn(Vector3 pos)
	{
		partial = true;
		transform.position = pos;
		guideTween.Rewind();
		guideTween.PlayForward();
	}

	private void FadePause()
	{
		if (partial)
		{
			guideTween.fullPosition = FADEIN_TIME;
			guideTween.Pause();
		}
	}

	public void FadeOut()
	{
		partial = false;
		guideTween.fullPosition = FADEIN_TIME;
		guideTween.PlayBackwards();
	}

	public void Play(Vector3 pos)
	{
		partial = false;
		transform.position = pos;
		guideTween.Rewind();
		guideTween.PlayForward();
	}

	public void Interrupt()
	{
		guideTween.Rewind();
	}
}
