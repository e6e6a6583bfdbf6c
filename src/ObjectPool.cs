/*
 * Keeps clones of one PoolableObject prefab inactive under a container object named after the
 * pool. GetObject activates and hands out an available clone, or null when none is free; a clone
 * comes back when it is disabled. The container carries a PoolDestructionNotifier, and survives
 * scene loads only when the pool persists.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool
{
    private readonly List<PoolableObject> availableObjects = new List<PoolableObject>();

    public static ObjectPool CreateInstance(PoolableObject prefab, int size, bool persist)
    {
        ObjectPool pool = new ObjectPool();
        GameObject container = new GameObject(prefab.name + " Pool");
        container.AddComponent<PoolDestructionNotifier>().Initialize(pool);
        if (persist)
        {
            Object.DontDestroyOnLoad(container);
        }

        for (int i = 0; i < size; i++)
        {
            PoolableObject poolableObject = Object.Instantiate(prefab, container.transform);
            poolableObject.Parent = pool;
            // Disabling hands the new clone to the pool through PoolableObject.OnDisable.
            poolableObject.gameObject.SetActive(false);
        }
        return pool;
    }

    public PoolableObject GetObject()
    {
        if (availableObjects.Count == 0)
        {
            return null;
        }

        PoolableObject instance = availableObjects[0];
        availableObjects.RemoveAt(0);
        instance.gameObject.SetActive(true);
        return instance;
    }

    public void ReturnObjectToPool(PoolableObject poolableObject)
    {
        if (!availableObjects.Contains(poolableObject))
        {
            availableObjects.Add(poolableObject);
        }
    }
}
