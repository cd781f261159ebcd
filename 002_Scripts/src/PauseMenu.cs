/*
 * Escape or P toggles the pause panel, setting the time scale to 0 while the panel is shown and to
 * 1 when it is hidden.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    public GameObject UI;
    public string menuSceneName = "Game";
    
    public SceneFader sceneFader;
    public GameManager gameManager;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.P))
        {
            Toggle();
        }
    }

    public void Toggle()
    {
        UI.SetActive(!UI.activeSelf);

        if (UI.activeSelf)
        {
            Time.timeScale = 0f; //pause the game
        }
        else
        {
            Time.timeScale = 1f;
        }
    }

    public void Retry()
    {
        gameManager.ResetValues();
        
        // Unpausing first matters because the fade advances by Time.deltaTime, which stays zero
        // while the time scale is 0.
        Toggle();
        sceneFader.FadeTo(SceneManager.GetActiveScene().name);
    }

    public void Menu()
    {
        Toggle();
        gameManager.HardResetValues();
        sceneFader.FadeTo(menuSceneName);
    }
}
