/*
 * Lives in the loading screen's scene. LoadLevel keeps the target scene and its settings and
 * ShowLoadingScreen opens the loading screen, where this component fades the music out, waits
 * the fade out, waits for any key when asked to, and loads the target scene at normal time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public const string sceneName_LoadingScreen = "LoadingScreen";

    private static string targetScene;
    private static bool waitForInput;
    private static float musicFadeOutTime;

    public static void LoadLevel(string sceneName, bool waitForInput, float musicFadeOutTime)
    {
        targetScene = sceneName;
        SceneLoader.waitForInput = waitForInput;
        SceneLoader.musicFadeOutTime = musicFadeOutTime;
    }

    public static void ShowLoadingScreen()
    {
        SceneManager.LoadScene(sceneName_LoadingScreen);
    }

    private void Start()
    {
        StartCoroutine(LoadTargetScene());
    }

    private IEnumerator LoadTargetScene()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.FadeOutMusic(musicFadeOutTime);
        }

        // Unscaled time, like the fade, so a level left while paused still loads.
        for (float elapsed = 0f; elapsed < musicFadeOutTime; )
        {
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        if (waitForInput)
        {
            Debug.Log("Press any key to continue.");
            while (!Input.anyKeyDown)
            {
                yield return null;
            }
        }

        Time.timeScale = 1f;
        SceneManager.LoadScene(targetScene);
    }
}
