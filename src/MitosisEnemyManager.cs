/*
 * A singleton keeps a static registry of live mitosis enemies. It raises a static rush flag once
 * the registry reaches rushThreshold. The flag stays raised until ResetState clears it together
 * with the registry. The player transform is looked up once in Awake and shared through
 * PlayerTarget.
 */
using System.Collections.Generic;
using UnityEngine;

public class MitosisEnemyManager : MonoBehaviour
{
    public static MitosisEnemyManager Instance { get; private set; }
    public static readonly List<MitosisEnemyMovement> activeEnemies = new List<MitosisEnemyMovement>();

    [Header("Swarm Settings")]
    [Tooltip("Number of active enemies required to trigger the rush attack.")]
    public int rushThreshold = 10;
    [Tooltip("The tag of the player GameObject.")]
    public string playerTag = "Player";

    public static bool IsRushActive { get; private set; }
    public static Transform PlayerTarget { get; private set; }

    void Awake()
    {
        // A duplicate is destroyed, but it still runs the player lookup below, because Destroy
        // takes effect later.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            // Static fields outlive the instance, so a new manager clears the previous flag and
            // registry.
            ResetState();
        }

        GameObject playerObject = GameObject.FindGameObjectWithTag(playerTag);
        if (playerObject != null)
        {
            PlayerTarget = playerObject.transform;
        }
        else
        {
            Debug.LogError("[MitosisEnemyManager] Player not found! Ensure the player has the correct tag.");
        }
    }

    void Update()
    {
        // Once set, the flag does not drop when enemies die; only ResetState lowers it.
        if (!IsRushActive && activeEnemies.Count >= rushThreshold)
        {
            IsRushActive = true;
        }
    }

    public static void RegisterEnemy(MitosisEnemyMovement enemy)
    {
        // This guards against duplicate entries, which would inflate the count that drives the
        // rush and the cloning cap.
        if (!activeEnemies.Contains(enemy))
        {
            activeEnemies.Add(enemy);
        }
    }

    public static void DeregisterEnemy(MitosisEnemyMovement enemy)
    {
        if (activeEnemies.Contains(enemy))
        {
            activeEnemies.Remove(enemy);
        }
    }

    public static void ResetState()
    {
        IsRushActive = false;
        activeEnemies.Clear();
    }
}
