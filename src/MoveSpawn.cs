/*
 * Spawn behavior that orders the enemy to move by movePos and waits until it is idle again;
 * SpawnInit does nothing.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using ZE;

public class MoveSpawn : MonoBehaviour, IEnemyBehavior
{
    public Vector3 movePos;

    public void SpawnInit(Enemy e, Node spawnNode)
    {
        
    }

    public virtual IEnumerator SpawnRoutine(Enemy e)
    {
        e.Move(e.pos + movePos);
        yield return e.WaitForState(Enemy.States.Idle);
    }
}
