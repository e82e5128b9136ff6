/*
 * Spawns copies of enemyPrefab at random points on the current node's perimeter every spawnTime
 * seconds while this object's node is active. At the start of each node change it enables itself
 * only if its node is current. After a change finishes with the component disabled, it destroys
 * the enemies it spawned.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemySpawner : MonoBehaviour 
{
	public Enemy enemyPrefab;
	public float spawnTime;

	ZoneObject zo;
	float spawnTimer = 1;
	List<Enemy> enemies = new List<Enemy>();
	
	public void Start()
	{
		zo = GetComponent<ZoneObject>();
		GM.Z.OnNodeChange += OnNodeChange;
	}

	public void OnDestroy()
	{
		if (GM.Z != null)
			GM.Z.OnNodeChange -= OnNodeChange;
	}

	void OnNodeChange(ZE.Node nextNode, NodeChange state)
	{
		if (state == NodeChange.Start) 
		{
			enabled = zo.inCurrentNode;
			if (enabled)
				spawnTimer = spawnTime + ZoneManager.NODE_TRANSITION_TIME;
		} 
		else if (state == NodeChange.End) 
		{
			if (!enabled) 
			{
				// cleanup enemies spawned here if we're no longer active
				foreach (Enemy e in enemies) 
				{
					if (e != null)
						Destroy(e.gameObject);
				}
				enemies.Clear();
			}
		}
	}

	public void Update() 
	{
		spawnTimer -= Time.deltaTime;
		if (spawnTimer <= 0) 
		{
			ZE.Node currentNode = GM.Z.CurrentNode;
			Vector3 spawnPos = currentNode.NodeRect.RandomPerimeterPoint();
			Enemy e = Instantiate(enemyPrefab, spawnPos, Quaternion.identity);
			e.name = enemyPrefab.name;
			e.Spawn();
			enemies.Add(e);
			// Adding the interval instead of resetting keeps the spacing steady when a frame
			// overshoots; for example, -0.1 with spawnTime 3 leaves 2.9.
			spawnTimer += spawnTime;
		}
	}
}
