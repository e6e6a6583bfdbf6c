/*
 * Links four sliders to exposed AudioMixer parameters and PlayerPrefs. Start puts the saved linear
 * values (default 1) back on the sliders. Each Set method converts its slider's value to decibels
 * for the mixer and saves the raw value.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class VolumeSettings : MonoBehaviour
{
    [SerializeField] private AudioMixer audioMixer;
    [SerializeField] private Slider masterVolumeSlider;
    [SerializeField] private Slider musicVolumeSlider;
    [SerializeField] private Slider uiSfxVolumeSlider;
    [SerializeField] private Slider sfxVolumeSlider;

    private void Start()
    {
        LoadVolume();
    }

    public void SetMasterVolume()
    {
        float value = masterVolumeSlider.value;
        // Converts the linear value to decibels: 1 gives 0 dB, 0.5 about -6 dB and 0.1 -20 dB. A
        // value of 0 gives negative infinity, so the slider's minimum sets how quiet it can go.
        audioMixer.SetFloat("masterVolume", Mathf.Log10(value) * 20);
        // The linear value is stored, not decibels, so LoadVolume can put it straight back on the
        // slider.
        PlayerPrefs.SetFloat("masterVolume", value);
    }

    public void SetMusicVolume()
    {
        float value = musicVolumeSlider.value;
        audioMixer.SetFloat("musicVolume", Mathf.Log10(value) * 20);
        PlayerPrefs.SetFloat("musicVolume", value);
    }
    
    public void SetUISFXVolume()
    {
        float value = uiSfxVolumeSlider.value;
        audioMixer.SetFloat("uiSfxVolume", Mathf.Log10(value) * 20);
        PlayerPrefs.SetFloat("uiSfxVolume", value);
    }

    public void SetSFXVolume()
    {
        float value = sfxVolumeSlider.value;
        audioMixer.SetFloat("sfxVolume", Mathf.Log10(value) * 20);
        PlayerPrefs.SetFloat("sfxVolume", value);
    }

    private void LoadVolume()
    {
        // This only sets slider values; the mixer changes here only through whatever handlers the
        // sliders call.
        masterVolumeSlider.value = PlayerPrefs.GetFloat("masterVolume", 1f);
        musicVolumeSlider.value = PlayerPrefs.GetFloat("musicVolume", 1f);
        uiSfxVolumeSlider.value = PlayerPrefs.GetFloat("uiSfxVolume", 1f);
        sfxVolumeSlider.value = PlayerPrefs.GetFloat("sfxVolume", 1f);
    }
}
