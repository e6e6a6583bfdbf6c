/*
 * Spawns enemies at spawn points from pools built beforehand. Awake creates one pool for each
 * distinct prefab, sized to that prefab's total count across all points. Start then runs a
 * coroutine that walks the points and groups in order, taking enemies from the pools one at a time
 * with spawnDelay between each. EnemyGroup pairs a prefab with how many to spawn.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[System.Serializable]
public class EnemyGroup
{
    public Enemy enemyPrefab;
    public int numberOfEnemies;
}

public class EnemySpawner : MonoBehaviour
{
    public List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
    public float spawnDelay = 0.5f;
    private Dictionary<Enemy, ObjectPool> _enemyObjectPools = new Dictionary<Enemy, ObjectPool>();

    void Awake()
    {
        // Pre-pool all necessary enemies
        foreach (var spawnPoint in spawnPoints)
        {
            foreach (var enemyGroup in spawnPoint.enemyGroups)
            {
                // The ContainsKey guard gives a prefab used in several groups a single pool.
                // Example: Slime ×3 at point A and ×2 at point B make one pool of 5.
                if (enemyGroup.enemyPrefab != null && !_enemyObjectPools.ContainsKey(enemyGroup.enemyPrefab))
                {
                    ObjectPool pool = ObjectPool.CreateInstance(enemyGroup.enemyPrefab, GetTotalEnemyCount(enemyGroup.enemyPrefab), false);
                    _enemyObjectPools.Add(enemyGroup.enemyPrefab, pool);
                }
            }
        }
    }

    void Start()
    {
        StartCoroutine(SpawnEnemies());
    }

    IEnumerator SpawnEnemies()
    {
        // A single WaitForSeconds is created once and reused for every spawn.
        WaitForSeconds wait = new WaitForSeconds(spawnDelay);

        foreach (var point in spawnPoints)
        {
            // Points without a transform are skipped, though their enemies still count toward the
            // pool size.
            if (point.spawnTransform == null) continue;
            
            foreach (var config in point.enemyGroups)
            {
                if (config.enemyPrefab == null) continue;

                for (int i = 0; i < config.numberOfEnemies; i++)
                {
                    DoSpawnEnemy(config.enemyPrefab, point.spawnTransform.position);
                    // The wait follows every spawn, including the last one.
                    yield return wait;
                }
            }
        }
    }
    
    /// <summary>
    /// Handles getting an enemy from the pool and setting its position.
    /// </summary>
    private void DoSpawnEnemy(Enemy enemyPrefab, Vector3 spawnPosition)
    {
        // The indexer throws if the prefab has no pool. Awake adds a pool for every non-null
        // prefab in spawnPoints, so this holds unless the lists change after Awake.
        PoolableObject poolableEnemy = _enemyObjectPools[enemyPrefab].GetObject();

        if (poolableEnemy != null)
        {
            // Use the NavMeshAgent's Warp method for safe placement on baked maps.
            Enemy enemy = poolableEnemy as Enemy;
            if (enemy != null && enemy.agent != null)
            {
                // The agent is turned back on after Warp because Enemy.OnDisable turns it off
                // whenever the enemy returns to the pool.
                enemy.agent.Warp(spawnPosition);
                enemy.agent.enabled = true;
                // The enemy state (health, etc.) is handled in the Enemy script's OnEnable
            }
            else
            {
                // Fallback for non-NavMesh enemies or if agent is missing
                poolableEnemy.transform.position = spawnPosition;
                poolableEnemy.transform.rotation = Quaternion.identity;
            }
        }
        else
        {
            Debug.LogWarning($"Out of objects in pool for enemy type {enemyPrefab.name}.");
        }
    }
    
    /// <summary>
    /// This adds up numberOfEnemies for every group that uses this prefab, across all points.
    /// </summary>
    private int GetTotalEnemyCount(Enemy enemyPrefab)
    {
        int count = 0;
        foreach (var point in spawnPoints)
        {
            foreach (var group in point.enemyGroups)
            {
                if (group.enemyPrefab == enemyPrefab)
                {
                    count += group.numberOfEnemies;
                }
            }
        }
        return count;
    }
}
