/*
 * At Start, moves the assigned player object to the spawn point, logging an error and doing
 * nothing if either reference is missing.
 */
using UnityEngine;

public class PlayerSpawnManager : MonoBehaviour
{
    [SerializeField] private GameObject player;
    [SerializeField] private Transform spawnPoint;

    void Start()
    {
        if (player == null || spawnPoint == null)
        {
            Debug.LogError("Player prefab or spawn point is not assigned in the PlayerSpawnManager.");
            return;
        }

        player.transform.position = spawnPoint.position;
    }
}
