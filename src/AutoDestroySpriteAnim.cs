using UnityEngine;

public class AutoDestroySpriteAnim : MonoBehaviour {

    tk2dSpriteAnimator spAnim;

    // Use this for initialization
    public void Start () {
        spAnim = GetComponent<tk2dSpriteAnimator>();
	}

    // Update is called once per frame
    public void Update () {
	    // Runs every frame; destroys the object on the first frame the current clip isn't playing,
	    // including when no clip ever started.
	    if (!spAnim.IsPlaying(spAnim.CurrentClip)) {
            Destroy(gameObject);
        }
	}
}
