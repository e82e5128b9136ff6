/*
 * Plays a pillar's Attack animation once, then queues its looping Idle animation on the same
 * track.
 */
using UnityEngine;

public class Boss_Moth_Pillar : MonoBehaviour
{
    private Spine.Unity.SkeletonAnimation skAnim;

    private void Awake()
    {
        skAnim = GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
    }

    public void Attack()
    {
        skAnim.state.SetAnimation(0, "Attack", false);
        skAnim.state.AddAnimation(0, "Idle", true, 0);
    }
}
