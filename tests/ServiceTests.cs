/*
 * Service tests cover the prefab database, object pools, the particle, bullet and audio managers,
 * and the volume settings. Most start the scenes, fetch prefabs from ResourceManager.Instance by
 * key, and check what each manager places, plays, logs or cleans up. Pools are expected to die
 * with their scene unless made persistent, and the particle manager builds a new pool once its old
 * one is gone. The last test resets the engine midway to show the volume surviving a restart
 * through PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ServiceTests : GameTest
{
    [Fact]
    public void J1_ResourcesAreLookedUpByKeyOnceInitialised()
    {
        Scenes.Start();
        ResourceManager resources = ResourceManager.Instance;
        Assert.Equal("SlimeDeath", resources.GetParticlePrefab("SlimeDeath").name);
        Assert.Equal("PlayerBullet", resources.GetBulletPrefab("PlayerBullet").name);
        Assert.Equal("Spitter", resources.GetObjectPrefab("Spitter").name);
        Assert.Equal("PooledAudioSource", resources.GetSfxPrefab("PooledAudioSource").name);
        Assert.Equal("MenuMusic", resources.GetAudioClip("MenuMusic").name);
        // An unknown key returns null and logs an error instead of throwing.
        Assert.Null(resources.GetAudioClip("Missing"));
        Assert.True(Logged("Error: AudioClip with key 'Missing' not found in PrefabDB!"));

        GameObject first = new GameObject("A"), second = new GameObject("B");
        PrefabDB db = ScriptableObject.CreateInstance<PrefabDB>();
        // Two entries share the key Spark; after Initialize, the first one listed is returned.
        db.particlePrefabs = new List<PrefabDB.PrefabEntry> { new() { key = "Spark", prefab = first }, new() { key = "Spark", prefab = second } };
        // The chained assignment gives three categories the same empty list, so every category has
        // a value before Initialize.
        db.bulletPrefabs = db.objectPrefabs = db.sfxPrefabs = new List<PrefabDB.PrefabEntry>();
        db.audioClips = new List<PrefabDB.AudioClipEntry>();
        db.Initialize();
        Assert.Same(first, db.GetParticle("Spark"));

        GameObject duplicate = new GameObject("SecondResourceManager");
        // Scenes.Set fills the prefabDB field by name before the new component runs its first
        // frame.
        Scenes.Set(duplicate.AddComponent<ResourceManager>(), "prefabDB", db);
        Engine.RunFrame();
        // The second manager destroys its own object and leaves the existing Instance; the second
        // log line comes from this extra database.
        Assert.True(duplicate == null);
        Assert.Same(resources, ResourceManager.Instance);
        Assert.Equal(2, Debug.History.Count(line => line == "Prefab Database Initialized."));
    }

    [Fact]
    public void J2_PoolsHandOutAndTakeBackObjectsAndDieWithTheirScene()
    {
        Scenes.Start();
        PoolableObject prefab = ResourceManager.Instance.GetParticlePrefab("WeirdoDeath").GetComponent<PoolableObject>();
        // Capacity 2, not persistent: the container is named after the prefab plus " Pool" and
        // starts with two inactive children.
        ObjectPool pool = ObjectPool.CreateInstance(prefab, 2, false);
        GameObject container = Find("WeirdoDeath Pool");
        Assert.Equal(2, container.transform.childCount);
        Assert.False(container.transform.GetChild(0).gameObject.activeSelf);

        PoolableObject a = pool.GetObject(), b = pool.GetObject();
        Assert.True(a.gameObject.activeSelf && b.gameObject.activeSelf);
        // With both objects handed out, the pool returns null rather than growing.
        Assert.Null(pool.GetObject());
        // Deactivating an object is enough to return it; the next request hands back the same one.
        a.gameObject.SetActive(false);
        Assert.Same(a, pool.GetObject());

        // True here makes the pool outlive scene loads, as the check after the load shows.
        ObjectPool kept = ObjectPool.CreateInstance(prefab, 1, true);
        var announced = new List<ObjectPool>();
        Action<ObjectPool> listener = announced.Add;
        // Loading MainMenu destroys only the non-persistent container and announces that pool
        // alone; the listener is removed at once so later code does not hit this list.
        PoolDestructionNotifier.OnPoolContainerDestroyed += listener;
        SceneManager.LoadScene("MainMenu");
        PoolDestructionNotifier.OnPoolContainerDestroyed -= listener;
        Assert.True(container == null);
        Assert.Equal(new[] { pool }, announced);
        Assert.True(kept.GetObject().gameObject.activeInHierarchy);
    }

    [Fact]
    public void J3_ParticlesPlayFromAPoolThatIsRebuiltAfterItsSceneGoes()
    {
        Scenes.Start();
        GameObject prefab = ResourceManager.Instance.GetParticlePrefab("SlimeDeath");
        // The particle takes the requested position and rotation, plays, and deactivates within
        // 0.6 s.
        ParticleManager.RequestParticle(prefab, new Vector3(2f, 3f), Quaternion.Euler(0f, 0f, 90f));
        GameObject particle = Find("SlimeDeath(Clone)");
        Assert.Equal(new Vector3(2f, 3f), particle.transform.position);
        Near(90f, particle.transform.eulerAngles.z);
        Assert.True(particle.GetComponent<ParticleSystem>().isPlaying);
        Wait(0.6f);
        Assert.False(particle.activeSelf);

        // A null prefab and a prefab with nothing to pool are both refused with a log line.
        ParticleManager.RequestParticle(null, Vector3.zero, Quaternion.identity);
        Assert.True(Logged("Warning: ParticleManager: Received a request with a null prefab."));
        ParticleManager.RequestParticle(new GameObject("Plain"), Vector3.zero, Quaternion.identity);
        Assert.True(Logged("'Plain' cannot be pooled"));

        // After the scene change the destroyed pool is dropped, and the next request builds a new
        // one that plays.
        SceneManager.LoadScene("MainMenu");
        Assert.True(Logged("Cleaned up destroyed pool for prefab: SlimeDeath"));
        ParticleManager.RequestParticle(prefab, Vector3.zero, Quaternion.identity);
        Assert.True(Find("SlimeDeath(Clone)").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void J4_BulletsArePlacedAndGivenTheirVelocity()
    {
        Scenes.Start();
        GameObject prefab = ResourceManager.Instance.GetBulletPrefab("PlayerBullet");
        BulletManager.RequestBullet(prefab, new Vector3(1f, 2f), Quaternion.identity, new Vector2(6f, 0f));
        GameObject bullet = Find("PlayerBullet(Clone)");
        Assert.Equal(new Vector3(1f, 2f), bullet.transform.position);
        Engine.RunFrame();
        // At 6 units per second, one frame moves the bullet from x = 1 to about 1.1, a step of
        // about 1/60 s.
        Near(1.1f, bullet.transform.position.x);
        // The first request for a prefab fills its pool with 50 bullets.
        Assert.Equal(50, Find("PlayerBullet Pool").transform.childCount);

        BulletManager.RequestBullet(null, Vector3.zero, Quaternion.identity, Vector2.zero);
        Assert.True(Logged("Warning: BulletManager: Received a request with a null prefab."));
        BulletManager.RequestBullet(new GameObject("Rock"), Vector3.zero, Quaternion.identity, Vector2.zero);
        Assert.True(Logged("Error: BulletManager: Prefab 'Rock' is missing a PoolableObject component."));
    }

    [Fact]
    public void J5_AudioPlaysPooledSoundsUiSoundsAndSceneMusic()
    {
        Scenes.Start();
        AudioSource music = Get<AudioSource>("MusicSource");
        Assert.Equal("MenuMusic", music.clip.name);
        Assert.Equal("Music", music.outputAudioMixerGroup.name);
        Wait(1f);
        // Asking for the clip that is already playing keeps its position past 0.9 s.
        AudioManager.PlayMusic("MenuMusic");
        Assert.True(music.time > 0.9f);
        // A different clip restarts at time 0, playing and looping.
        AudioManager.PlayMusic("BackgroundMusic");
        Assert.Equal(0f, music.time);
        Assert.True(music.isPlaying && music.loop);

        AudioManager.PlaySFX("PlayerHit", new Vector3(4f, 0f));
        GameObject source = Find("PooledAudioSource(Clone)");
        Assert.Equal(new Vector3(4f, 0f), source.transform.position);
        Assert.Equal("PlayerHit", source.GetComponent<AudioSource>().clip.name);
        Assert.Equal("SFX", source.GetComponent<AudioSource>().outputAudioMixerGroup.name);
        // The pooled source deactivates within 0.6 s of playing the hit clip.
        Wait(0.6f);
        Assert.False(source.activeSelf);

        AudioSource ui = Get<AudioSource>("UISfxSource");
        // Each UISound handler plays its own clip as a one-shot on the UI source.
        foreach (var (method, clip) in new[] { ("PlayButtonClickSound", "ButtonClick"), ("PlaySliderReleaseSound", "SliderRelease"), ("OnHoverEnter", "HoverEnter") })
        {
            Find("UISound").SendMessage(method);
            Assert.Equal(clip, ui.lastOneShot.name);
        }

        // A one-second fade is at about half volume after 0.5 s; when it ends the music stops and
        // volume is back at 1.
        AudioManager.Instance.FadeOutMusic(1f);
        Wait(0.5f);
        Near(0.5f, music.volume, 0.05f);
        Wait(0.6f);
        Assert.False(music.isPlaying);
        Assert.Equal(1f, music.volume);
    }

    [Fact]
    public void J6_VolumeSlidersSetTheMixerInDecibelsAndComeBackAtTheNextStart()
    {
        Scenes.Start();
        Find("Menu").SendMessage("OpenOptionsScreen");
        // A slider value of 0.1 gives -20 dB, which is 20·log10(0.1), and the linear 0.1 is saved
        // to PlayerPrefs.
        Get<Slider>("MusicVolume").value = 0.1f;
        Scenes.Mixer.GetFloat("musicVolume", out float decibels);
        Near(-20f, decibels);
        Near(0.1f, PlayerPrefs.GetFloat("musicVolume", 1f));

        // The mixer is forced to 0 dB and the engine reset; on the next start the saved 0.1 is
        // applied again, bringing the mixer back to -20 dB.
        Scenes.Mixer.SetFloat("musicVolume", 0f);
        Engine.Reset();
        Scenes.Start();
        Engine.RunFrame();
        Scenes.Mixer.GetFloat("musicVolume", out decibels);
        Near(-20f, decibels);
        VolumeSettings settings = Get<VolumeSettings>("VolumeSettings");
        // Read through Field, the music slider comes back as 0.1, and the master slider, never set
        // here, reads 1.
        Near(0.1f, Field<Slider>(settings, "musicVolumeSlider").value);
        Assert.Equal(1f, Field<Slider>(settings, "masterVolumeSlider").value);
    }
}
