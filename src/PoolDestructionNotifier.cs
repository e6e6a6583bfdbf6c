/*
 * Sits on a pool's container object and, when that object is destroyed, raises a static event
 * carrying the pool passed to Initialize, which must be called first.
 */
using UnityEngine;
using System;

public class PoolDestructionNotifier : MonoBehaviour
{
    private ObjectPool associatedPool;

    // An event that signals this specific pool container was destroyed.
    public static event Action<ObjectPool> OnPoolContainerDestroyed;
    
    public void Initialize(ObjectPool pool)
    {
        associatedPool = pool;
    }

    private void OnDestroy()
    {
        // Announce that this pool's container is being destroyed.
        OnPoolContainerDestroyed?.Invoke(associatedPool);
    }
}
