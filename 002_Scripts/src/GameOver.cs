/*
 * Retry keeps the level seed and reloads the current scene; Menu also clears the seed and fades to
 * the menu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOver : MonoBehaviour
{
    public string menuSceneName = "MainMenu";

    public SceneFader sceneFader;
    public GameManager gameManager;

    public void Retry()
    {
        gameManager.ResetValues();
        sceneFader.FadeTo(SceneManager.GetActiveScene().name);
    }

    public void Menu()
    {
        gameManager.HardResetValues();
        sceneFader.FadeTo(menuSceneName);
    }
}
