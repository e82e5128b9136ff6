using System.Collections;

/// <summary>
/// Spawn behaviour beside an Enemy: set up for the node it spawns in, then the routine the enemy
/// waits on before its AI starts.
/// </summary>
public interface IEnemyBehavior {
	void SpawnInit(Enemy e, ZE.Node spawnNode);
	IEnumerator SpawnRoutine(Enemy e);
}
