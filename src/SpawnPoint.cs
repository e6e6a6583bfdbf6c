using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[System.Serializable]
public class SpawnPoint
{
    public Transform spawnTransform;
    public List<EnemyGroup> enemyGroups; // A group of enemies assigned to this specific point
}
