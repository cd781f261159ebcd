/*
 * On the level-complete screen, Menu resets all values, including the level seed, and then fades
 * to the menu scene.
 */
using UnityEngine;

public class GameCompleted : MonoBehaviour
{
    public string menuSceneName = "MainMenu";

    public SceneFader sceneFader;
    public GameManager gameManager;

    public void Menu()
    {
        gameManager.HardResetValues();
        sceneFader.FadeTo(menuSceneName);
    }
}
