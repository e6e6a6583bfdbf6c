/*
 * Exits the application from a UI action; the Editor ignores this call.
 */
using UnityEngine;

public class TurnOffGame : MonoBehaviour
{
    public void QuitGame(){
        Application.Quit();
    }
}
