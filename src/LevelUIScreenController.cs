/*
 * Runs the in-level overlay screens: pause, options, controls, death and victory. Three flags
 * record the current state. Update toggles pause from the keyboard and freezes time. Player death
 * and the spawner's all-waves event switch to the end screens, and after that the pause keys are
 * ignored. The open and close methods for options and controls read the flags to decide which
 * screen to hide and which to restore.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System;
using System.Collections;

public class LevelUIScreenController : MonoBehaviour{
    public GameObject pauseScreen;
    public GameObject optionsScreen;
    public GameObject controlsScreen;
    public GameObject victoryScreen;
    public GameObject deathScreen;
    public GameObject gameTimeWaveInfo;
    public TextMeshProUGUI deathWaveText;
    public TextMeshProUGUI pauseWaveText;

    [SerializeField] private EnemyWaveSpawner enemyWaveSpawner;

    /// <summary>
    /// Victory also sets this flag, so later checks test _isVictorious first or alongside it.
    /// </summary>
    private bool _isPaused = false;
    private bool _isDead = false;
    private bool _isVictorious = false;
    public static event Action<bool> OnPauseStateChanged;

    // Update is called once per frame
    void Update()
    {
        // Once an end screen is reached, Tab and Escape no longer toggle pause.
        if (_isDead || _isVictorious) return;

        
        if (Input.GetKeyDown(KeyCode.Tab) || Input.GetKeyDown(KeyCode.Escape)){
            _isPaused = !_isPaused;
            OnPauseStateChanged?.Invoke(_isPaused);

            // A time scale of zero freezes scaled time and physics while the pause screen is
            // shown.
            Time.timeScale = _isPaused ? 0 : 1;
            
            pauseScreen.SetActive(_isPaused);
            // The spawner index starts at zero, so index 2 is shown as WAVE 3.
            pauseWaveText.text = "WAVE " + (enemyWaveSpawner.currentWaveIndex + 1);

            // Close pop-up screens when paused/unpaused via Tab
            if (optionsScreen.activeSelf){
                optionsScreen.SetActive(false);
            }
            if (controlsScreen.activeSelf){
                controlsScreen.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only acts while paused, so a call from a button when not paused changes nothing.
    /// </summary>
    public void UnpauseGame(){
        if (_isPaused){
            Time.timeScale = 1.0f;
            _isPaused = false;
            pauseScreen.SetActive(false);
            gameTimeWaveInfo.SetActive(true);
            OnPauseStateChanged?.Invoke(_isPaused);
        }
    }

    private void OnEnable()
    {
        Player.onPlayerDeath += HandlePlayerDeath;
        // The spawner reference must be assigned before this object is enabled, because it is used
        // here without a null check.
        enemyWaveSpawner.OnAllWavesComplete += HandleGameVictory;
    }

    private void OnDisable()
    {
        Player.onPlayerDeath -= HandlePlayerDeath;
        enemyWaveSpawner.OnAllWavesComplete -= HandleGameVictory;
    }

    private void HandlePlayerDeath()
    {
        _isDead = true;
        gameTimeWaveInfo.SetActive(false);
        deathScreen.SetActive(true);
        // Uses the same zero-based index plus one as the pause text, so index 4 reads REACHED WAVE
        // 5.
        deathWaveText.text = "REACHED WAVE " + (enemyWaveSpawner.currentWaveIndex + 1);
        Debug.Log("deathScreen set to active");
        // Needs an AudioListener component on this same object, or GetComponent returns null and
        // this line throws.
        gameObject.GetComponent<AudioListener>().enabled = true;
    }

    private void HandleGameVictory()
    {
        // WaitForSeconds counts scaled time, so the two-second delay stretches for as long as the
        // game is paused.
        StartCoroutine(ShowVictoryScreenAfterDelay(2f));
    }

    private IEnumerator ShowVictoryScreenAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        _isVictorious = true;
        // Reporting a paused state lets other listeners stop responding to input behind the
        // victory screen.
        _isPaused = true;

        OnPauseStateChanged?.Invoke(_isPaused);

        gameTimeWaveInfo.SetActive(false);
        victoryScreen.SetActive(true);
        Time.timeScale = 0f;
    }

    public void RestartGame(){
        // Time scale carries over a scene reload, so it is reset first or the reloaded level would
        // start frozen.
        Time.timeScale = 1.0f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    public void OpenControlsScreen(){
        // The pause branch excludes victory, so after winning the victory screen is the one
        // hidden. If no flag is set, nothing opens.
        if (_isPaused && !_isVictorious){
            controlsScreen.SetActive(true);
            pauseScreen.SetActive(false);
        } else if (_isVictorious){
            controlsScreen.SetActive(true);
            victoryScreen.SetActive(false);
        } else if (_isDead){
            controlsScreen.SetActive(true);
            deathScreen.SetActive(false);
        }
    }
    public void CloseControlsScreen(){
        // Uses the same branch order as the open method, so the screen hidden there is the one
        // restored here.
        if (_isPaused && !_isVictorious){
            controlsScreen.SetActive(false);
            pauseScreen.SetActive(true);
        } else if (_isVictorious){
            controlsScreen.SetActive(false);
            victoryScreen.SetActive(true);
        } else if (_isDead){
            controlsScreen.SetActive(false);
            deathScreen.SetActive(true);
        }
    }
    public void OpenOptionsScreen(){
        if (_isPaused && !_isVictorious){
            optionsScreen.SetActive(true);
            pauseScreen.SetActive(false);
        } else if (_isVictorious){
            optionsScreen.SetActive(true);
            victoryScreen.SetActive(false);
        } else if (_isDead){
            optionsScreen.SetActive(true);
            deathScreen.SetActive(false);
        }
    }
    public void CloseOptionsScreen(){
        if (_isPaused && !_isVictorious){
            optionsScreen.SetActive(false);
            pauseScreen.SetActive(true);
        } else if (_isVictorious){
            optionsScreen.SetActive(false);
            victoryScreen.SetActive(true);
        } else if (_isDead){
            optionsScreen.SetActive(false);
            deathScreen.SetActive(true);
        }
    }
}
