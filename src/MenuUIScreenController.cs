/*
 * Switches main-menu panels so only one of the title, options and controls screens is active at a
 * time.
 */
using UnityEngine;

public class MenuUIScreenController : MonoBehaviour{
    public GameObject mainScreen;
    public GameObject optionsScreen;
    public GameObject controlsScreen;
    

    public void OpenOptionsScreen(){
        optionsScreen.SetActive(true);
        mainScreen.SetActive(false);
        controlsScreen.SetActive(false);
    }

    public void OpenTitleScreen(){
        mainScreen.SetActive(true);
        optionsScreen.SetActive(false);
        controlsScreen.SetActive(false);
    }
    
    public void OpenControlsScreen(){
        controlsScreen.SetActive(true);
        optionsScreen.SetActive(false);
        mainScreen.SetActive(false);
    }
}
