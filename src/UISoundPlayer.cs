/*
 * Gives UI events parameterless methods that pass configured clip keys to AudioManager.PlayUISFX,
 * which does nothing if the manager, source or clip is missing.
 */
using UnityEngine;

public class UISoundPlayer : MonoBehaviour
{
    [SerializeField] private string buttonClickKey = "ButtonClick";
    [SerializeField] private string sliderReleaseKey = "SliderRelease";
    [SerializeField] private string hoverEnterKey = "HoverEnter";

    public void PlayButtonClickSound()
    {
        AudioManager.PlayUISFX(buttonClickKey);
    }

    public void PlaySliderReleaseSound()
    {
        AudioManager.PlayUISFX(sliderReleaseKey);
    }

    public void OnHoverEnter()
    {
        AudioManager.PlayUISFX(hoverEnterKey);
    }
}
