/*
 * Plays particle effects from per-prefab object pools that are created on first request. Callers
 * use the static RequestParticle, which raises a private static event handled by the manager while
 * it is enabled; with no enabled manager, requests are dropped. The first request for a prefab
 * checks for a PoolableObject component, builds a pool through ObjectPool.CreateInstance and
 * caches it by prefab, and later requests reuse it. When a pool container is destroyed,
 * PoolDestructionNotifier's event lets the manager drop the cache entry, so the next request
 * builds a fresh pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq; // Required for FirstOrDefault

public class ParticleManager : MonoBehaviour
{
    public static ParticleManager Instance { get; private set; }
    private static event Action<GameObject, Vector3, Quaternion> OnRequestParticle;

    [Tooltip("The initial number of particles to create for each new pool.")]
    [SerializeField] private int initialPoolSize = 10;

    // A local dictionary to track the pools THIS manager has created.
    private Dictionary<GameObject, ObjectPool> pooledParticles;

    // Public method for other scripts to request a particle effect.
    public static void RequestParticle(GameObject particlePrefab, Vector3 position, Quaternion rotation)
    {
        OnRequestParticle?.Invoke(particlePrefab, position, rotation);
    }

    private void Awake()
    {
        // A duplicate manager disables itself, so it never handles a request, and destroys its own
        // object; the first stays Instance, survives scene loads and alone creates the dictionary.
        if (Instance != null && Instance != this)
        {
            enabled = false;
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // Initialize the dictionary here
            pooledParticles = new Dictionary<GameObject, ObjectPool>();
        }
    }

    private void OnEnable()
    {
        OnRequestParticle += HandleParticleRequest;
        PoolDestructionNotifier.OnPoolContainerDestroyed += HandlePoolDestruction;
    }

    private void OnDisable()
    {
        OnRequestParticle -= HandleParticleRequest;
        PoolDestructionNotifier.OnPoolContainerDestroyed -= HandlePoolDestruction;
    }

    private void HandleParticleRequest(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (prefab == null)
        {
            Debug.LogWarning("ParticleManager: Received a request with a null prefab.");
            return;
        }

        // If no pool exists for this prefab, create one.
        if (!pooledParticles.ContainsKey(prefab))
        {
            // Check if the prefab can be pooled
            var poolableComponent = prefab.GetComponent<PoolableObject>();
            if (poolableComponent == null)
            {
                Debug.LogError($"ParticleManager: The prefab '{prefab.name}' cannot be pooled because it is missing a PoolableObject-derived component (e.g., PooledParticle).", prefab);
                return;
            }

            // Use the static factory method to create the pool.
            // The 'persistInPool' value is read from the prefab itself.
            bool persist = poolableComponent.ShouldPersistInPool;
            // Built from the prefab's own PoolableObject, with initialPoolSize objects and the
            // prefab's persistence flag.
            ObjectPool newPool = ObjectPool.CreateInstance(poolableComponent, initialPoolSize, persist);
            pooledParticles.Add(prefab, newPool);
        }

        // Get an available particle from the corresponding pool.
        PoolableObject particle = pooledParticles[prefab].GetObject();

        // A null result from GetObject ends the request without playing anything.
        if (particle != null)
        {
            // Set its position and rotation, then play it.
            particle.transform.position = position;
            // Position and rotation are set before Play so the effect starts at the requested
            // spot.
            particle.transform.rotation = rotation;

            // Play it
            ParticleSystem ps = particle.GetComponent<ParticleSystem>();
            if (ps != null)
            {
                ps.Play();
            }
            else
            {
                Debug.LogWarning($"The pooled object for prefab '{prefab.name}' is missing a ParticleSystem component.", particle.gameObject);
            }
        }
    }

    /// <summary>
    /// This method is called when any pool container is destroyed.
    /// It checks if the destruction was for a pool this manager is tracking,
    /// and if so, removes it from the dictionary to prevent null references.
    /// </summary>
    /// <param name="destroyedPool">The ObjectPool instance that was destroyed.</param>
    private void HandlePoolDestruction(ObjectPool destroyedPool)
    {
        // Find the prefab key associated with the destroyed pool.
        // Linear search over the values; with no match, FirstOrDefault yields a default pair whose
        // Key is null, which the check below treats as not tracked.
        GameObject keyToRemove = pooledParticles.FirstOrDefault(kvp => kvp.Value == destroyedPool).Key;

        // If we found a match, remove it from our dictionary.
        if (keyToRemove != null)
        {
            pooledParticles.Remove(keyToRemove);
            Debug.Log("Cleaned up destroyed pool for prefab: " + keyToRemove.name);
        }
    }
}
