/*
 * Destroys its game object the first time the attached SkeletonAnimation's state raises Complete,
 * for whichever track finished.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class AutoDestroySkeletonAnim : MonoBehaviour {

    SkeletonAnimation skAnim;

	// Use this for initialization
	public void Start () {
        skAnim = GetComponent<SkeletonAnimation>();
        skAnim.state.Complete += Death;
	}

    public void Death(Spine.TrackEntry trackEntry) {
        Destroy(gameObject);
    }
}
