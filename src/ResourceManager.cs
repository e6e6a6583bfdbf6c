/*
 * Persistent singleton that initialises its PrefabDB once in Awake and forwards keyed prefab and
 * clip lookups to it, so callers go through Instance rather than the asset. A second instance
 * destroys its own object without initialising the database again.
 */
using UnityEngine;

public class ResourceManager : MonoBehaviour
{
    public static ResourceManager Instance { get; private set; }

    [SerializeField] private PrefabDB prefabDB;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            prefabDB.Initialize();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    #region Public API for Services

    public GameObject GetParticlePrefab(string key)
    {
        return prefabDB.GetParticle(key);
    }

    public GameObject GetBulletPrefab(string key)
    {
        return prefabDB.GetBullet(key);
    }

    public GameObject GetObjectPrefab(string key)
    {
        return prefabDB.GetObjectPrefab(key);
    }

    public GameObject GetSfxPrefab(string key)
    {
        return prefabDB.GetSfxPrefab(key);
    }

    public AudioClip GetAudioClip(string key)
    {
        return prefabDB.GetAudioClip(key);
    }

    #endregion
}
