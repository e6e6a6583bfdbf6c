/*
 * Asset that stores keyed catalogues of particle, bullet, general object and SFX prefabs plus
 * audio clips, edited as lists in the inspector. Initialize copies each list into a string-keyed
 * dictionary, and each getter looks its key up there, logging an error and returning null when the
 * key is absent. Initialize must run before any getter, since the dictionaries are null until
 * then; ResourceManager calls it in its Awake.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "PrefabDB", menuName = "Manager/Prefab Database")]
public class PrefabDB : ScriptableObject
{
    // A serializable class to hold a prefab and its unique key in the inspector.
    [System.Serializable]
    public class PrefabEntry
    {
        public string key;
        public GameObject prefab;
    }

    [System.Serializable]
    public class AudioClipEntry
    {
        public string key;
        public AudioClip clip;
    }

    /// <summary>
    /// Later edits to these lists reach the getters only after Initialize runs again.
    /// </summary>
    public List<PrefabEntry> particlePrefabs;
    public List<PrefabEntry> bulletPrefabs;
    public List<PrefabEntry> objectPrefabs;
    public List<PrefabEntry> sfxPrefabs;
    public List<AudioClipEntry> audioClips;

    // Internal dictionaries for faster runtime lookups.
    private Dictionary<string, GameObject> _particleDict;
    private Dictionary<string, GameObject> _bulletDict;
    private Dictionary<string, GameObject> _objectDict;
    private Dictionary<string, GameObject> _sfxDict;
    private Dictionary<string, AudioClip> _audioDict;

    /// <summary>
    /// Initializes the dictionaries. Called once by the ResourceManager.
    /// </summary>
    public void Initialize()
    {
        _particleDict = new Dictionary<string, GameObject>();
        foreach (var entry in particlePrefabs)
        {
            // Duplicate keys are skipped, so the first entry in list order wins: entries Spark to
            // A and then Spark to B leave Spark mapped to A.
            if (!_particleDict.ContainsKey(entry.key)) _particleDict.Add(entry.key, entry.prefab);
        }

        _bulletDict = new Dictionary<string, GameObject>();
        foreach (var entry in bulletPrefabs)
        {
            if (!_bulletDict.ContainsKey(entry.key)) _bulletDict.Add(entry.key, entry.prefab);
        }

        _objectDict = new Dictionary<string, GameObject>();
        foreach (var entry in objectPrefabs)
        {
            if (!_objectDict.ContainsKey(entry.key)) _objectDict.Add(entry.key, entry.prefab);
        }

        _sfxDict = new Dictionary<string, GameObject>();
        foreach (var entry in sfxPrefabs)
        {
            if (!_sfxDict.ContainsKey(entry.key)) _sfxDict.Add(entry.key, entry.prefab);
        }

        _audioDict = new Dictionary<string, AudioClip>();
        foreach (var entry in audioClips)
        {
            if (!_audioDict.ContainsKey(entry.key)) _audioDict.Add(entry.key, entry.clip);
        }

        Debug.Log("Prefab Database Initialized.");
    }

    #region Getters (Lookup Methods)

    /// <summary>
    /// Retrieves a particle prefab by its key.
    /// </summary>
    public GameObject GetParticle(string key)
    {
        // A missing key logs an error and returns null; a key stored with an empty prefab slot
        // also returns null, but without the log.
        if (_particleDict.TryGetValue(key, out GameObject prefab))
        {
            return prefab;
        }
        Debug.LogError($"Particle with key '{key}' not found in PrefabDB!");
        return null;
    }

    /// <summary>
    /// Retrieves a bullet prefab by its key.
    /// </summary>
    public GameObject GetBullet(string key)
    {
        if (_bulletDict.TryGetValue(key, out GameObject prefab))
        {
            return prefab;
        }
        Debug.LogError($"Bullet with key '{key}' not found in PrefabDB!");
        return null;
    }

    /// <summary>
    /// Retrieves a general object prefab by its key.
    /// </summary>
    public GameObject GetObjectPrefab(string key)
    {
        if (_objectDict.TryGetValue(key, out GameObject prefab))
        {
            return prefab;
        }
        Debug.LogError($"Object Prefab with key '{key}' not found in PrefabDB!");
        return null;
    }

    /// <summary>
    /// Retrieves an SFX prefab by its key.
    /// </summary>
    public GameObject GetSfxPrefab(string key)
    {
        if (_sfxDict.TryGetValue(key, out GameObject prefab))
        {
            return prefab;
        }
        Debug.LogError($"SFX Prefab with key '{key}' not found in PrefabDB!");
        return null;
    }

    /// <summary>
    /// Retrieves an AudioClip by its key.
    /// </summary>
    public AudioClip GetAudioClip(string key)
    {
        // Same rule as the prefab getters: an absent key logs an error and yields null.
        if (_audioDict.TryGetValue(key, out AudioClip clip))
        {
            return clip;
        }
        Debug.LogError($"AudioClip with key '{key}' not found in PrefabDB!");
        return null;
    }

    #endregion
}
