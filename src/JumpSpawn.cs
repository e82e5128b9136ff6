/*
 * Spawns an enemy with a hop: a linear move by movePos plus a blended up-and-down arc, both
 * lasting the same random 0.9 to 1.1 seconds.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using ZE;

public class JumpSpawn : MoveSpawn 
{
    public override IEnumerator SpawnRoutine(Enemy e)
    {
        float time = Random.Range(0.9f, 1.1f);
        var t = e.transform.DOBlendableLocalMoveBy(movePos, time).SetEase(Ease.Linear);
        Sequence s = DOTween.Sequence();
        s.Append(e.transform.DOBlendableLocalMoveBy(new Vector3(0,2,-2), time/2).SetEase(Ease.OutSine));
        s.Append(e.transform.DOBlendableLocalMoveBy(new Vector3(0,-2,2), time/2).SetEase(Ease.InSine));
        s.Play();
        yield return t.WaitForCompletion();
    }
}
