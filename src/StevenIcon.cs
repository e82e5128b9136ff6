/*
 * Bobs the arrow to anchored y −15 and back forever, half a second per leg, even when
 * Time.timeScale is 0.
 */
using UnityEngine;
using DG.Tweening;

public class StevenIcon : MonoBehaviour
{
    public RectTransform arrowIcon;
    
    public void Start()
    {
        arrowIcon.DOAnchorPosY(-15, 0.5f, false).SetEase(Ease.InSine).SetUpdate(true).SetLoops(-1, LoopType.Yoyo).Play();
    }
}
