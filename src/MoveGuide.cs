/*
 * Plays a short marker at a position: the circle scales to 1.5 while fading out. Init completes
 * the sequence at once so the marker starts hidden, and Play rewinds and replays it.
 */
using UnityEngine;
using DG.Tweening;

public class MoveGuide:MonoBehaviour
{
	public tk2dSprite moveCircle;

	Sequence guideTween;

	public void Awake()
	{
		moveCircle.transform.localScale = new Vector3(0,0,1);
	}

	public void Init(Color c)
	{
		moveCircle.color = c;

		guideTween = DOTween.Sequence().SetAutoKill(false);
		guideTween.Append(moveCircle.transform.DOScale(Vector3.one * 1.5f, 0.1f).SetEase(Ease.Linear));
		guideTween.Insert(0.05f, moveCircle.DOFade(0, 0.15f).SetEase(Ease.Linear));
		guideTween.Complete();
	}

	public void Play(Vector3 pos)
	{
		transform.position = pos;
		guideTween.Rewind();
		guideTween.PlayForward();
	}
}
