/*
 * Base component for pooled objects: holds its owning pool, hands itself back to it when disabled,
 * and exposes a per-prefab persistence flag.
 */
using UnityEngine;

public class PoolableObject : MonoBehaviour
{
    public ObjectPool Parent;
    
    [Header("Pooling Settings")]
    [Tooltip("If true, the object pool for this prefab will persist across scene loads. If false, it will be destroyed and cleaned up.")]
    [SerializeField] private bool persistInPool;
    
    public bool ShouldPersistInPool => persistInPool;

    public virtual void OnDisable()
    {
        Parent.ReturnObjectToPool(this);
    }
}
