/*
 * Runs one beam attack. Attack plays the beam's animation and enables its trigger collider for 0.2
 * seconds after windupTime. Each character entering during that window takes one point of damage
 * with no source.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class Boss_Moth_Beam : MonoBehaviour
{
    public int pillarA;
    public int pillarB;
    public float windupTime;

    private Collider2D coll;
    private SkeletonAnimation skAnim;
    private List<CharacterEntity> alreadyDamaged = new List<CharacterEntity>();

    private void Awake()
    {
        coll = GetComponentInChildren<Collider2D>();
        coll.enabled = false;
        skAnim = GetComponentInChildren<SkeletonAnimation>();
    }

    private void Start()
    {
        skAnim.state.ClearTracks();
        skAnim.skeleton.SetToSetupPose();
    }

    public void Attack()
    {
        StartCoroutine(AttackRoutine());
    }

    private IEnumerator AttackRoutine()
    {
        skAnim.state.SetAnimation(0, "Attack", false);

        yield return new WaitForSeconds(windupTime);
        coll.enabled = true;

        yield return new WaitForSeconds(0.2f);
        coll.enabled = false;
        alreadyDamaged.Clear();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        var ent = collision.GetComponent<CharacterEntity>();
        // alreadyDamaged limits each character to one hit per window and is cleared when the
        // window closes.
        if (ent != null && !alreadyDamaged.Contains(ent))
        {
            ent.Hit(null, DamageType.Default, 1);
            alreadyDamaged.Add(ent);
        }
    }
}
