/*
 * Static money, lives and rounds, shared across scenes and reset by GameManager.
 */
using UnityEngine;

public class PlayerStats : MonoBehaviour
{
    public static int Money;
    public static int Lives;
    public static int RoundsSurvived;
}
