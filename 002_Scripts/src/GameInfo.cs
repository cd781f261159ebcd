/*
 * Each frame, once all four labels are assigned, writes money, the wave countdown, the wave number
 * out of the final count, and lives from static state.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInfo : MonoBehaviour
{
    public Text moneyText;
    public Text waveCountdownText;
    public Text waveNumberText;
    public Text livesText;

    void Update()
    {
        if (moneyText != null && waveCountdownText != null && waveNumberText != null && livesText != null)
        {
            moneyText.text = $"€{PlayerStats.Money}";
            // The comma replace keeps a dot as the decimal mark.
            waveCountdownText.text = $"{SpawnSystem.WaveCountdown:0.0}".Replace(",", ".") + "s |";
            waveNumberText.text = $"{SpawnSystem.WaveNumber}/{SpawnSystem.FinalWaves}";
            livesText.text = $"{PlayerStats.Lives} ❤";
        }
        
    }
}
