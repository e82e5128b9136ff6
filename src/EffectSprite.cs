/*
 * Destroys its object as soon as the child sprite animation is no longer playing.
 */
using UnityEngine;

public class EffectSprite : MonoBehaviour 
{
	tk2dSpriteAnimator spAnim;

	public void Awake()
	{
		spAnim = GetComponentInChildren<tk2dSpriteAnimator>();
	}

	public void Update()
	{
		if (!spAnim.Playing)
			Destroy(gameObject);
	}
}
