/*
 * Raises or lowers a platform whenever its trigger's activation changes, fading and sinking the
 * sprite with a reusable tween sequence and updating pathfinding bounds to match. Playing the
 * sequence forward lowers the platform, and playing it backwards raises it.
 */
using UnityEngine;
using ZE;
using DG.Tweening;

public class Platform : EntityInteractable
{
    public bool startUp;

    public Activateable trigger;

    public AudioClip toggleSnd;

    private Sequence platformTween;

    public void OnEnable()
    {
        trigger.OnActivate += OnActivate;
    }

    public void OnDisable()
    {
        trigger.OnActivate -= OnActivate;
    }

    public void OnValidate()
    {
        // Editor preview: platforms that do not start up are drawn at 20% alpha.
        foreach (tk2dSprite s in GetComponentsInChildren<tk2dSprite>())
        {
            s.color = !startUp ? new Color(1f, 1f, 1f, 0.2f) : Color.white;
        }
    }

    public void Start()
    {
        if (trigger == null)
            Debug.LogError("No trigger activatable set on platform. " + name);

        spColor = Color.white;
        // The fade to 0 and the 0.3 drop run together over 0.5 seconds, and the sequence is not
        // auto-killed, so it can run in both directions many times.
        platformTween = DOTween.Sequence().SetAutoKill(false);
        platformTween.Insert(0, this.DOFade(0, 0.5f).SetEase(Ease.Linear));
        platformTween.Insert(0, spTransform.DOLocalMoveY(-0.3f, 0.5f).SetEase(Ease.Linear));
        platformTween.Pause();
    }

    private void OnActivate(bool activated, bool restore)
    {
        UpdateState(restore);
    }

    private void UpdateState(bool restore)
    {
        // The platform is up when startUp differs from the trigger's state: startUp true with
        // the trigger off means up, startUp false with the trigger on means up.
        bool up = !(startUp == trigger.activated);

        if(restore)
        {
            // Restore skips the sound and the animation and jumps straight to the raised start or
            // the lowered end.
            platformTween.fullPosition = up ? 0 : 1;
        }
        else
        {
            GM.S.PlayEffectOnce(toggleSnd);
            if (up) platformTween.PlayBackwards();
            else platformTween.PlayForward();
        }

        // Passes true while the platform is down.
        UpdateAstarBounds(col, !up);
    }

    private void OnDrawGizmos()
    {
        if(trigger == null)
        {
            Gizmos.color = Color.red;
            Vector3 offset = transform.position + Vector3.up;
            Gizmos.DrawLine(offset + Vector3.left + Vector3.up, offset + Vector3.right + Vector3.down);
            Gizmos.DrawLine(offset + Vector3.right + Vector3.up, offset + Vector3.left + Vector3.down);
        }
    }
}
