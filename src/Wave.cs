using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a single wave of enemies, defining the types, quantities, and timing.
/// </summary>
[System.Serializable]
public class Wave
{
    /// <summary>
    /// The different groups of enemies to spawn in this wave.
    /// </summary>
    public List<EnemyGroup> enemyGroups;

    /// <summary>
    /// If true, all enemies from all groups in this wave will be spawned at once.
    /// </summary>
    public bool spawnAllAtOnce;

    /// <summary>
    /// The time in seconds to wait after the previous wave is completed before starting this one.
    /// </summary>
    public float timeUntilNextWave = 10f;

    /// <summary>
    /// The delay in seconds between spawning each individual enemy in this wave.
    /// </summary>
    public float spawnDelay = 0.5f;
}
