/*
 * Holds game-wide static state: GameIsOver, which SpawnSystem reads, and LevelSeed, which
 * MapGenerator reuses while it is non-zero. Update ends the game when lives reach zero, and
 * ResetValues refills PlayerStats from the start values.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static bool GameIsOver;
    public static int LevelSeed;

    public GameObject gameOverUI;
    public GameObject completeLevelUI;

    public int startMoney = 400;
    public int startLives = 5;

    void Start()
    {
        GameIsOver = false;
        ResetValues();
    }

    void Update()
    {
        if (GameIsOver)
        {
            return;
        }

        if (PlayerStats.Lives == 0)
        {
            EndGame();
        }
    }

    public void EndGame()
    {
        GameIsOver = true;
        gameOverUI.SetActive(true);
    }

    public void WinLevel()
    {
        GameIsOver = true;
        completeLevelUI.SetActive(true);
    }

    public void ResetValues()
    {
        GameIsOver = false;
        PlayerStats.RoundsSurvived = 0;
        PlayerStats.Money = startMoney;
        PlayerStats.Lives = startLives;
    }

    public void HardResetValues()
    {
        ResetValues();
        // A zero seed makes MapGenerator pick a new one, so going to the menu gives a new map
        // while a retry keeps the same one.
        LevelSeed = 0;
    }
}
