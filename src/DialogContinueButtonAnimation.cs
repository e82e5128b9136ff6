/*
 * Rocks the object between -10 and 10 degrees about z forever, 0.4 seconds each way.
 */
using UnityEngine;
using DG.Tweening;

public class DialogContinueButtonAnimation : MonoBehaviour 
{
	public void Start () 
	{
		transform.Rotate(new Vector3(0,0,-10));
		transform.DOLocalRotate(new Vector3(0, 0, 10), 0.4f, RotateMode.Fast)
			.SetEase(Ease.InOutQuad)
			.SetLoops(-1, LoopType.Yoyo);
	}
}
