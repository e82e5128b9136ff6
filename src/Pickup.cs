/*
 * A healing pickup that floats until it is collected or expires. It counts down from expireTime,
 * swaps the bobbing tween for a blinking fade in its last second, and dies at zero. Touching
 * Steven heals him and kills it with death effects on. Expiring or any finished node change
 * removes it with no death effects.
 */
using UnityEngine;
using DG.Tweening;

public class Pickup : Entity 
{
    [Header("Pickup Properties")]
    public int heal;
    public float expireTime;
    float expireTimer;
    
    Tween expireTween;
    Tween floatTween;

    public void Start()
    {
        GM.Z.OnNodeChange += OnNodeChange;
        expireTimer = expireTime;

        // The blink is created paused and fades out and back in over 0.2 seconds each way once the
        // last second starts.
        expireTween = sp.DOFade(0, 0.2f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).Pause();
        floatTween = spTransform.DOBlendableLocalMoveBy(spTransform.localRotation * Vector3.up * 0.4f, 2).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

        deathEffectsEnabled = false;
    }

    public void Update() 
    {
        expireTimer -= Time.deltaTime;
        if (expireTimer <= 1) 
        {
            floatTween.Pause();
            expireTween.Play();
        }

        if (expireTimer <= 0)
            Death();
    }

    public void OnTriggerStay2D(Collider2D other) 
    {
        CharacterEntity character = other.GetComponent<CharacterEntity>();
        if (character != null && character.id == CharacterManager.Characters.Steven) 
        {
            character.Hit(this, DamageType.Heal, heal);
            deathEffectsEnabled = true;
            Death();
        }
    }

    void OnNodeChange(ZE.Node nextnode, NodeChange state) 
    {
        if (state == NodeChange.End) 
            Death();
    }

    public override void Death()
    {
        // Unsubscribing here covers expiry, collection and node changes, since each of them ends
        // in Death.
        GM.Z.OnNodeChange -= OnNodeChange;
        base.Death();
    }
}
