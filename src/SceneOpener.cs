/*
 * Starts a level load from a UI action by queuing the target music key, handing scene name, input
 * wait and fade time to SceneLoader, then showing its loading screen.
 */
using UnityEngine;

public class SceneOpener : MonoBehaviour{
    [SerializeField] private string sceneName;
    [Tooltip("If true, the loading screen will wait for player input before disappearing.")]
    [SerializeField] private bool waitForInput = true;
    [Tooltip("The audio key for the music in the target scene.")]
    [SerializeField] private string musicKey = "BackgroundMusic";
    [Tooltip("How long the current music should take to fade out during loading.")]
    [SerializeField] private float musicFadeOutTime = 1.5f;
    
    public void LoadScene(){
        AudioManager.SetNextMusicTrack(musicKey);
        
        SceneLoader.LoadLevel(sceneName, waitForInput, musicFadeOutTime);
        
        // Runs only after LoadLevel has been given the target scene and settings.
        SceneLoader.ShowLoadingScreen();
    }
}
