using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BulletManager : MonoBehaviour
{
    public static BulletManager Instance { get; private set; }
    private static event Action<GameObject, Vector3, Quaternion,Vector2> OnRequestBullet;
    
    // One pool per bullet prefab.
    // Returns the object pool for a given bullet prefab.
    private Dictionary<GameObject, ObjectPool> _bulletPools;
    [Tooltip("The initial number of bullets to create for each new pool.")]
    [SerializeField] private int initialPoolSize = 50;
    
    /// <summary>
    /// The public API for other scripts to request a bullet.
    /// </summary>
    public static void RequestBullet(GameObject bulletPrefab, Vector3 position, Quaternion rotation, Vector2 velocity)
    {
        OnRequestBullet?.Invoke(bulletPrefab, position, rotation, velocity);
    }
    
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            _bulletPools = new Dictionary<GameObject, ObjectPool>();
        }
    }
    private void OnEnable()
    {
        OnRequestBullet += HandleBulletRequest;
        PoolDestructionNotifier.OnPoolContainerDestroyed += HandlePoolDestruction;
    }

    private void OnDisable()
    {
        OnRequestBullet -= HandleBulletRequest;
        PoolDestructionNotifier.OnPoolContainerDestroyed -= HandlePoolDestruction;
    }

    private void HandleBulletRequest(GameObject prefab, Vector3 position, Quaternion rotation, Vector2 velocity)
    {
        if (prefab == null)
        {
            Debug.LogWarning("BulletManager: Received a request with a null prefab.");
            return;
        }

        // Check if a pool already exists for this specific bullet prefab.
        if (!_bulletPools.ContainsKey(prefab))
        {
            // --- SCALABLE LOGIC ---
            // This block creates a new pool for a new bullet prefab the first time it's requested.

            PoolableObject poolComponent = prefab.GetComponent<PoolableObject>();
            if (poolComponent == null)
            {
                Debug.LogError($"BulletManager: Prefab '{prefab.name}' is missing a PoolableObject component.", prefab);
                return;
            }
            
            // --- Find out the persistence choice from the prefab's component ---
            bool persist = poolComponent.ShouldPersistInPool;

            // Create the pool, passing the persistence choice.
            ObjectPool newPool = ObjectPool.CreateInstance(poolComponent, initialPoolSize, persist);
            _bulletPools.Add(prefab, newPool);
        }

        // --- RETRIEVE AND CONFIGURE POOLED BULLET ---
        // Get the correct pool from the dictionary and retrieve a bullet.
        PoolableObject bullet = _bulletPools[prefab].GetObject();
        
        if (bullet != null)
        {
            // Set the bullet's position and rotation.
            bullet.transform.SetPositionAndRotation(position, rotation);
            
            // Set the bullet's velocity
            Rigidbody2D rb = bullet.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                rb.linearVelocity = velocity;
            }
            else
            {
                 Debug.LogWarning($"The pooled bullet '{prefab.name}' is missing a Rigidbody2D component.", bullet.gameObject);
            }
        }
    }
    
    /// <summary>
    /// Catches the signal from a pool that its container is being destroyed
    /// and removes the stale pool from its dictionary.
    /// </summary>
    private void HandlePoolDestruction(ObjectPool destroyedPool)
    {
        // Find the bullet prefab key associated with the destroyed pool instance.
        GameObject prefabKey = _bulletPools.FirstOrDefault(kvp => kvp.Value == destroyedPool).Key;
        
        if (prefabKey != null)
        {
            _bulletPools.Remove(prefabKey);
            Debug.Log($"Cleaned up destroyed bullet pool for prefab: {prefabKey.name}");
        }
    }
}
