/*
 * Keeps one audio manager alive across scene loads and sends music, UI sounds and positional
 * effects through their own mixer groups, with clips looked up by key from ResourceManager. Awake
 * makes sure only one instance exists and builds a pool of PooledAudioSource objects. The static
 * PlaySFX, PlayUISFX and PlayMusic calls all go through Instance and return quietly if it or the
 * parts they need are missing. A static pending music key set by SetNextMusicTrack is used up on
 * the next real scene load, with menu music as the fallback. FadeOutMusic lowers the music volume
 * over time, stops the track and then puts the volume back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    [Header("Asset Keys")]
    [Tooltip("The key for the PooledAudioSource prefab in the PrefabDB.")]
    [SerializeField] private string sfxSourcePrefabKey = "PooledAudioSource";

    [Tooltip("The key for the default background music in the PrefabDB.")]
    [SerializeField] private string backgroundMusicKey = "BackgroundMusic";
    
    [Tooltip("The key for the menu background music in the PrefabDB.")]
    [SerializeField] private string menuMusicKey = "MenuMusic";

    [Header("Pooling Settings")]
    [SerializeField] private int sfxPoolSize = 15;

    [Header("Audio Components")]
    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource uiSfxSource;

    [Header("Audio Mixer Groups")]
    [SerializeField] private AudioMixerGroup musicMixerGroup;
    [SerializeField] private AudioMixerGroup sfxMixerGroup;
    [SerializeField] private AudioMixerGroup uiSfxMixerGroup;

    public static AudioManager Instance { get; private set; }

    private ObjectPool sfxPool;
    private static string _nextMusicKey;

    private void Awake()
    {
        // A second copy, such as one created when its scene loads again, destroys itself so the
        // first stays as Instance, and the return skips setup so no second pool is built.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        // The music and UI sources are routed once here, while each pooled effect source gets its
        // group set in PlaySFX every time it plays.
        musicSource.outputAudioMixerGroup = musicMixerGroup;
        uiSfxSource.outputAudioMixerGroup = uiSfxMixerGroup;

        // ResourceManager.Instance must already exist when this Awake runs. If the prefab or its
        // component is missing, sfxPool stays null and PlaySFX returns early, so positional
        // effects are skipped without error.
        GameObject sfxPrefab = ResourceManager.Instance.GetSfxPrefab(sfxSourcePrefabKey);
        if (sfxPrefab != null)
        {
            PooledAudioSource poolableSfxSource = sfxPrefab.GetComponent<PooledAudioSource>();
            if (poolableSfxSource != null)
            {
                sfxPool = ObjectPool.CreateInstance(poolableSfxSource, sfxPoolSize, true);
            }
            else
            {
                Debug.LogError("Prefab with key '" + sfxSourcePrefabKey + "' is missing the PooledAudioSource component!");
            }
        }
        else
        {
            Debug.LogError("SFX Source Prefab with key '" + sfxSourcePrefabKey + "' not found!");
        }
    }
    
    /// <summary>
    /// Subscribing in OnEnable and unsubscribing in OnDisable keeps the handler from outliving this
    /// object.
    /// </summary>
    private void OnEnable() => SceneManager.sceneLoaded += OnSceneLoaded;
    private void OnDisable() => SceneManager.sceneLoaded -= OnSceneLoaded;

    /// <summary>
    /// This is static so it can be set before the target scene loads. The key is used by the next
    /// load that is neither the Management scene nor the loading screen.
    /// </summary>
    public static void SetNextMusicTrack(string clipKey)
    {
        _nextMusicKey = clipKey;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // These scenes are skipped so the pending key survives the loading screen and is applied
        // only in the destination scene.
        if (scene.name == "Management" || scene.name == SceneLoader.sceneName_LoadingScreen)
        {
            return;
        }
        
        // Example: after SetNextMusicTrack("BackgroundMusic") a level load plays that track, and
        // because the key is cleared, a later load with no key set falls back to menuMusicKey.
        PlayMusic(!string.IsNullOrEmpty(_nextMusicKey) ? _nextMusicKey : menuMusicKey);
        _nextMusicKey = null;
    }
    
    public static void PlaySFX(string clipKey, Vector3 position)
    {
        // These checks come before any Instance member is used, so calls made before Awake or
        // after a failed pool setup do nothing.
        if (Instance == null || Instance.sfxPool == null || string.IsNullOrEmpty(clipKey))
        {
            return;
        }

        // A key with no clip returns before a pooled object is taken.
        AudioClip clip = ResourceManager.Instance.GetAudioClip(clipKey);
        if (clip == null) return;

        // If GetObject returns null or an object that is not a PooledAudioSource, the cast gives
        // null and the sound is dropped.
        PooledAudioSource sfxObject = Instance.sfxPool.GetObject() as PooledAudioSource;

        if (sfxObject != null)
        {
            AudioSource source = sfxObject.GetComponent<AudioSource>();
            source.outputAudioMixerGroup = Instance.sfxMixerGroup;
            sfxObject.Play(clip, position);
        }
    }

    public static void PlayUISFX(string clipKey)
    {
        if (Instance == null || Instance.uiSfxSource == null || string.IsNullOrEmpty(clipKey)) return;
        
        AudioClip clip = ResourceManager.Instance.GetAudioClip(clipKey);
        if (clip != null)
        {
            // PlayOneShot lets overlapping UI sounds layer on one source without replacing its
            // assigned clip.
            Instance.uiSfxSource.PlayOneShot(clip);
        }
    }

    public static void PlayMusic(string clipKey)
    {
        // Unlike the other play methods, the clip is looked up before the Instance check, so
        // ResourceManager.Instance must exist even when no AudioManager does.
        AudioClip clip = ResourceManager.Instance.GetAudioClip(clipKey);
        if (Instance == null || Instance.musicSource == null || clip == null) return;
        // Asking for the track that is already playing does nothing, so scene loads that share
        // music do not restart it.
        if (Instance.musicSource.clip == clip && Instance.musicSource.isPlaying) return;

        Instance.musicSource.Stop();
        Instance.musicSource.clip = clip;
        Instance.musicSource.loop = true;
        Instance.musicSource.Play();
    }
    
    public void FadeOutMusic(float fadeTime)
    {
        if (musicSource.isPlaying) StartCoroutine(CO_FadeOutMusic(fadeTime));
    }
    
    private IEnumerator CO_FadeOutMusic(float fadeTime)
    {
        // Example: with fadeTime 2 and start volume 0.8, the volume is 0.4 after 1 second, and the
        // loop ends once time reaches 2. Unscaled time keeps the fade running while Time.timeScale
        // is 0. If fadeTime is 0 or less, the loop is skipped and the music stops at once.
        float startVolume = musicSource.volume;
        float time = 0f;
        while (time < fadeTime)
        {
            time += Time.unscaledDeltaTime;
            musicSource.volume = Mathf.Lerp(startVolume, 0f, time / fadeTime);
            yield return null;
        }
        musicSource.Stop();
        // Restoring the volume after Stop means the next PlayMusic starts at the original level.
        musicSource.volume = startVolume;
    }
}
