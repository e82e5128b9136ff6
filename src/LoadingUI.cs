/*
 * Screen fades and a loading image, driven through static calls on one registered instance. The
 * static methods need an instance that has already run Awake.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : MonoBehaviour
{
    private static LoadingUI I;
    public Image fadeImg;
    public Image loadingImg;
	
    public void Awake()
    {
        I = this;
    }

    public static void FadeIn(float duration, TweenCallback callback = null)
    {
        // The colour is reset before the tween, so a fade in always runs from fully black to
        // transparent over the given duration, at a linear rate.
        I.fadeImg.color = Color.black;
        I.fadeImg.DOFade(0, duration).SetEase(Ease.Linear).OnComplete(callback);
    }

    public static void FadeOut(float duration, TweenCallback callback = null)
    {
        // A fade out always starts from clear and ends at full opacity.
        I.fadeImg.color = Color.clear;
        I.fadeImg.DOFade(1, duration).SetEase(Ease.Linear).OnComplete(callback);
    }

    public static void Show()
    {
        I.loadingImg.enabled = true;
    }

    public void OnDestroy()
    {
        I = null;
    }
}
