/*
 * Plays fire and glow effects for a torch whose lit flag follows its Activateable. The lit value
 * is pushed to the Activateable in Awake and again in Start, and after that activation events
 * drive lit.
 */
using UnityEngine;
using Spine.Unity;

[RequireComponent(typeof(Activateable))]
public class Torch : EntityInteractable
{
    [Header("Torch Properties")]
    public bool lit;
    public SkeletonAnimation fireSprite;
    public ParticleSystem glowEffect;
    public AudioClip litSnd;

    protected Activateable activateable;

    private bool started;

    public override void Awake()
    {
        base.Awake();
        activateable = GetComponent<Activateable>();
        activateable.Activate(lit, false);
    }

    public void OnEnable()
    {
        activateable.OnActivate += OnActivate;
        if(started) UpdateSprite();
    }

    public void OnDisable()
    {
        activateable.OnActivate -= OnActivate;
        // Runs after unsubscribing; while disabled the fire is shown out, because UpdateSprite
        // checks enabled. Before Start the animation state may not be ready, as in OnEnable.
        if(started) UpdateSprite();
    }

    public void Start()
    {
        started = true;
        activateable.activated = lit;
        UpdateSprite();
    }

    private void OnActivate(bool activated, bool restore)
    {
        lit = activated;
        // The lighting sound plays only for a live change, not when the state is restored.
        if(lit && !restore) GM.S.PlayEffectOnce(litSnd);
        UpdateSprite();
    }

    private void UpdateSprite()
    {
        if (lit && enabled)
        {
            // Ignite plays once, then the loop is queued behind it with no delay; an unlit or
            // disabled torch loops Fire_Out and stops the glow.
            fireSprite.state.SetAnimation(0, "Fire_Ignite", false);
            fireSprite.state.AddAnimation(0, "Fire_Loop", true, 0);
            glowEffect.Play();
        }
        else
        {
            fireSprite.state.SetAnimation(0, "Fire_Out", true);
            glowEffect.Stop();
        }
    }
}
