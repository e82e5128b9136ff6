/*
 * While the static Spawners_Activated flag is set, each spawner counts down its timer. When the
 * timer runs out and its last bomb is gone, it spawns a bomb at bombSpawnPoint and restarts the
 * timer at respawnDelay. Hits on the spawner pass to its current bomb, if there is one.
 */
using UnityEngine;

#pragma warning disable 0618, 0169

public class BombSpawner : EntityInteractable {

	public static bool Spawners_Activated = false;

	[Header("Bomb Spawner Properties")]
	public float respawnDelay;
	float respawnTimer;

	public Bomb bombPrefab;

	public Transform bombSpawnPoint;

	Bomb currentBomb;

	public void Start() {
		// The first bomb comes after 0.5 s of active time, not 0.5 s after Start.
		respawnTimer = 0.5f;
	}

	public void Update()
	{
		// Unity's null comparison also treats a destroyed bomb as null, which lets the countdown
		// resume.
		if (Spawners_Activated && currentBomb == null && respawnTimer > 0)
		{
			respawnTimer -= Time.deltaTime;
			if (respawnTimer <= 0)
			{
				RespawnBomb();
			}
		}
	}

	public override void Hit(Entity source, DamageType type, int value, Vector3? knockback = null) {
		if (currentBomb != null) {
			currentBomb.Hit(source, type, value, knockback);
		}
	}

	void RespawnBomb() {

		currentBomb = Instantiate(bombPrefab, bombSpawnPoint.position, bombSpawnPoint.rotation);
		currentBomb.Spawn(false);

		respawnTimer = respawnDelay;
	}
}
