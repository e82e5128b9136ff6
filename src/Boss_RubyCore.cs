/*
 * Plays the break of a dropped core: Death hides the sprite and starts particles and a sound, and
 * Update destroys the object once the particles have stopped.
 */
using UnityEngine;

public class Boss_RubyCore : MonoBehaviour
{
    public tk2dSprite sp;
    public ParticleSystem ps;
    public AudioClip breakSnd;
    bool dying;

    public void Death()
    {
        dying = true;
        sp.color = Color.clear;
        ps.Play();
        GM.S.PlayEffectOnce(breakSnd, 0.2f);
    }

    void Update()
    {
        if (dying && !ps.isPlaying)
        {
            dying = false;
            Destroy(gameObject);
        }
    }
}
