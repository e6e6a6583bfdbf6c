using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PooledAudioSource : PoolableObject
{
    private AudioSource audioSource;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void Play(AudioClip clip, Vector3 position)
    {
        StopAllCoroutines(); // Stop any previous return-to-pool coroutine
        transform.position = position;
        audioSource.clip = clip;
        audioSource.Play();

        // When the sound is done, deactivate this GameObject to return it to the pool.
        StartCoroutine(ReturnToPoolAfter(clip.length));
    }

    private IEnumerator ReturnToPoolAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        gameObject.SetActive(false);
    }
}
