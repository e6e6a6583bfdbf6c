using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using TMPro;
using System;

/// <summary>
/// Manages the spawning of enemies in waves at random locations around a central point,
/// optimized using the project's custom object pool, and updates a UI display for the current wave.
/// </summary>
public class EnemyWaveSpawner : MonoBehaviour
{
    // Singleton instance for easy access from other scripts.
    public static EnemyWaveSpawner instance;

    // =================================================================================
    // INSPECTOR VARIABLES
    // =================================================================================

    [Header("Wave Configuration")]
    [Tooltip("Whether to wait for all enemies to be defeated before spawning the next wave.")]
    [SerializeField] private bool waitForAllEnemiesDefeated = true;
    [Tooltip("A list of all the waves to be spawned in sequence.")]
    [SerializeField] private List<Wave> waves = new List<Wave>();

    [Header("Spawning Parameters")]
    [Tooltip("The central point for spawning calculations. Update this externally to follow the player.")]
    public Vector2 spawnCenter;
    [Tooltip("The rectangular area around the spawn center where enemies will NOT spawn.")]
    public Rect noSpawnZone = new Rect(-10, -10, 20, 20); // Centered on the pivot
    [Tooltip("The outer radius from the spawn center within which enemies WILL spawn.")]
    public float spawnRadius = 20f;

    [Header("UI")]
    [Tooltip("Text to display the current wave number.")]
    public TextMeshProUGUI waveText;
    [Tooltip("Text to display the time until the next wave or enemies remaining.")]
    public TextMeshProUGUI timerText;

    // =================================================================================
    // PRIVATE VARIABLES
    // =================================================================================

    private readonly Dictionary<Enemy, ObjectPool> _enemyObjectPools = new Dictionary<Enemy, ObjectPool>();
    public int currentWaveIndex = -1;
    private int _enemiesRemaining = 0;

    /// <summary>
    /// An action that is invoked when all waves and enemies have been defeated.
    /// </summary>
    public Action OnAllWavesComplete;

    private void Awake()
    {
        // --- Singleton Implementation ---
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        InitializeObjectPools();
    }

    private void Start()
    {
        // Start the wave spawning process automatically
        StartCoroutine(SpawnWaves());
    }

    private void Update()
    {
        // Automatically find and set the player as the spawn center
        var player = GameObject.FindGameObjectWithTag("Player");

        if (player != null)
        {
            spawnCenter = player.transform.position;
        }
    }

    /// <summary>
    /// Called by an enemy when it is defeated.
    /// </summary>
    public void OnEnemyDefeated()
    {
        _enemiesRemaining--;
    }

    private IEnumerator SpawnWaves()
    {
        currentWaveIndex = 0;
        while (currentWaveIndex < waves.Count)
        {
            Wave currentWave = waves[currentWaveIndex];

            // --- Update UI for new wave ---
            if (waveText != null)
            {
                waveText.text = $"Wave {currentWaveIndex + 1}";
            }

            // --- Countdown to next wave ---
            if (currentWaveIndex < waves.Count - 1)
            {
                for (float countdown = currentWave.timeUntilNextWave; countdown > 0; countdown -= Time.deltaTime)
                {
                    if (timerText != null)
                    {
                        timerText.text = $"Next wave in: {(int)countdown + 1}s";
                    }
                    yield return null;
                }
            }

            if (timerText != null)
            {
                timerText.text = "Wave in Progress!";
            }

            // --- Spawn enemies based on the wave's setting ---
            if (currentWave.spawnAllAtOnce)
            {
                SpawnAllEnemiesInWave(currentWave);
            }
            else
            {
                yield return StartCoroutine(SpawnEnemiesWithDelay(currentWave));
            }

            // --- Wait until all enemies in the current wave are defeated ---
            if (waitForAllEnemiesDefeated && currentWaveIndex >= 0)
            {
                Debug.Log($"number of enemies left {_enemiesRemaining}.");
                while (_enemiesRemaining > 0)
                {
                    if (timerText != null)
                    {
                        timerText.text = $"Enemies Left: {_enemiesRemaining}";
                    }
                    yield return null;
                }
            }

            currentWaveIndex++;
        }

        // --- Wait for all enemies to be defeated in the last wave ---
        while ( _enemiesRemaining > 0)
        {
            if (timerText != null)
            {
                timerText.text = $"Enemies Remaining: {_enemiesRemaining}";
            }
            yield return null;
        }

        if (waveText != null)
        {
            waveText.text = "All Waves Complete!";
        }

        if (timerText != null)
        {
            timerText.text = "VICTORY!";
        }

        OnAllWavesComplete?.Invoke();
    }

        private void SpawnAllEnemiesInWave(Wave wave)
        {
            foreach (var group in wave.enemyGroups)
            {
                for (int i = 0; i < group.numberOfEnemies; i++)
                {
                    Vector2 spawnPosition = GetRandomSpawnPosition();
                    DoSpawnEnemy(group.enemyPrefab, spawnPosition);
                }
            }
        }

        private IEnumerator SpawnEnemiesWithDelay(Wave wave)
        {
            WaitForSeconds wait = new WaitForSeconds(wave.spawnDelay);

            foreach (var group in wave.enemyGroups)
            {
                for (int i = 0; i < group.numberOfEnemies; i++)
                {
                    Vector2 spawnPosition = GetRandomSpawnPosition();
                    DoSpawnEnemy(group.enemyPrefab, spawnPosition);
                    yield return wait;
                }
            }
        }

        private void DoSpawnEnemy(Enemy enemyPrefab, Vector3 spawnPosition)
        {
            PoolableObject pooledEnemy = _enemyObjectPools[enemyPrefab].GetObject();

            if (pooledEnemy != null)
            {
                Enemy enemyScript = pooledEnemy as Enemy;
                if (enemyScript != null && enemyScript.agent != null)
                {
                    // Use Warp to move the agent's position
                    enemyScript.agent.Warp(spawnPosition);

                    // Crucially, re-enable the agent component now that it's at a valid position
                    enemyScript.agent.enabled = true;
                }
                else
                {
                    // Fallback for non-agent enemies
                    pooledEnemy.transform.position = spawnPosition;
                    pooledEnemy.transform.rotation = Quaternion.identity;
                }

                enemyScript.movement.SetTarget(MitosisEnemyManager.PlayerTarget?.gameObject);
                _enemiesRemaining++;
            }
        }

        private Vector2 GetRandomSpawnPosition()
        {
            Vector2 finalPosition;
            int attempts = 0;
            const int maxAttempts = 50; // Prevent infinite loops

            do
            {
                // 1. Get a random point on the edge of a circle with the spawn radius.
                Vector2 randomDirection = UnityEngine.Random.insideUnitCircle.normalized * spawnRadius;

                // 2. Project it onto the NavMesh to find a valid walkable position.
                if (NavMesh.SamplePosition(spawnCenter + randomDirection, out NavMeshHit hit, 2.0f, NavMesh.AllAreas))
                {
                    finalPosition = hit.position;

                    // 3. Check if the valid position is within the no-spawn rectangle.
                    if (!noSpawnZone.Contains(finalPosition - spawnCenter))
                    {
                        return finalPosition; // Success!
                    }
                }
                // If it was in the no-spawn zone or not on the mesh, we just try again.
                attempts++;

            } while (attempts <= maxAttempts);

            // Fallback if we still can't find a valid spot (e.g., no-spawn zone is huge)
            // This is a safe position on the NavMesh far from the problem area.
            if (NavMesh.SamplePosition(spawnCenter + new Vector2(spawnRadius, 0), out NavMeshHit fallbackHit, spawnRadius, NavMesh.AllAreas))
            {
                return fallbackHit.position;
            }

            // Absolute fallback if the NavMesh is completely blocked around the center
            return spawnCenter;
        }

        private void InitializeObjectPools()
        {
            foreach (var wave in waves)
            {
                foreach (var enemyGroup in wave.enemyGroups)
                {
                    if (enemyGroup.enemyPrefab != null && !_enemyObjectPools.ContainsKey(enemyGroup.enemyPrefab))
                    {
                        int totalEnemies = GetTotalEnemyCount(enemyGroup.enemyPrefab);
                        ObjectPool newPool = ObjectPool.CreateInstance(enemyGroup.enemyPrefab, totalEnemies, false);
                        _enemyObjectPools.Add(enemyGroup.enemyPrefab, newPool);
                    }
                }
            }
        }

        private int GetTotalEnemyCount(Enemy enemyPrefab)
        {
            int count = 0;
            foreach (var wave in waves)
            {
                foreach (var enemyGroup in wave.enemyGroups)
                {
                    if (enemyGroup.enemyPrefab == enemyPrefab)
                    {
                        count += enemyGroup.numberOfEnemies;
                    }
                }
            }
            return count;
        }

        private void OnDrawGizmosSelected()
        {
            // --- Spawn Radius ---
            Vector3 center3D = new Vector3(spawnCenter.x, spawnCenter.y, 0);
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(center3D, spawnRadius);

            // --- No-Spawn Zone ---
            Gizmos.color = Color.red;

            // 1. Get the size as a Vector2 and convert it to a Vector3
            Vector2 size2D = noSpawnZone.size;
            Vector3 size3D = new Vector3(size2D.x, size2D.y, 0);

            // 2. Use the Vector3 version of DrawWireCube with the correct position reference
            Gizmos.DrawWireCube(center3D + new Vector3(noSpawnZone.center.x, noSpawnZone.center.y, 0), size3D);
        }
    }
