/*
 * Play fades to the game scene over two seconds, and Quit closes the application.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public string levelToLoad = "Game";
    
    public SceneFader sceneFader;

    public void Play()
    {
        sceneFader.FadeTo(levelToLoad, 2f);
    }

    public void Quit()
    {
        Application.Quit();
    }
}
