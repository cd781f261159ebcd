/*
 * Spawns waves of creeps along MapGenerator's path once the path exists, and decides when the
 * level is won. A countdown starts each wave and only runs after the previous wave has fully
 * spawned, while SpawnWave waits between creeps. Creeps report through the static CreepDied and
 * CreepSurvived, and those counters are compared with the total spawned to detect the end of the
 * last wave. The wave number and countdown are published through static fields for the display.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Math = System.Math;

public class SpawnSystem : MonoBehaviour
{
    public MapGenerator mapGenerator;
    public GameObject creepPrefab;
    public float timeBetweenWaves = 10f;
    public float timeBetweenCreeps = 1f;
    public int maxWaves = 6;
    public static float WaveCountdown;
    public static int WaveNumber;
    public static int FinalWaves;
    
    /// <summary>
    /// The first wave starts two seconds after the path is ready.
    /// </summary>
    private float _countdown = 2f;
    private bool _allCreepsSpawned = true;

    private static int _creepsDied;
    private static int _creepsSurvived;
    private static int _creepsSurvivedTotal;
    private int _creepsShouldSurvive;
    private int _waveIndex;

    public GameManager gameManager;
    //For playerStats
    public Text wavesSurvivedText;
    public Text creepsSurvivedText;

    void Start()
    {
        WaveCountdown = 0f;
        WaveNumber = 0;
        FinalWaves = maxWaves;
        //reset the number of creeps 
        _creepsSurvived = 0;
        _creepsDied = 0;
        _creepsSurvivedTotal = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.GameIsOver)
        {
            WaveCountdown = 0f;
            if (wavesSurvivedText != null)
            {
                // Shows one less than the number of waves started, so losing during wave 3 reports
                // 2.
                wavesSurvivedText.text = $"Waves survived: {_waveIndex - 1}";
            }

            if (creepsSurvivedText != null)
            {
                creepsSurvivedText.text = $"Creeps survived: {_creepsSurvivedTotal}";
            }

            // Disabling the component stops Update, so these texts are written once.
            enabled = false;
            return;
        }

        if (mapGenerator == null || mapGenerator.mapPath == null || mapGenerator.mapPath.Count == 0)
        {
            return;
        }
        
        if (creepPrefab == null)
        {
            return;
        }

        //when user survives all the waves
        if (_waveIndex == maxWaves && _creepsSurvived + _creepsDied == _creepsShouldSurvive)
        {
            gameManager.WinLevel();
        }
        else if (_waveIndex < maxWaves)
        {
            if (_countdown <= 0)
            {
                //spawn a wave
                StartCoroutine(SpawnWave());
                _countdown = timeBetweenWaves;
            }

            if (_allCreepsSpawned)
            {
                _countdown -= Time.deltaTime;
            }
        }

        WaveNumber = _waveIndex;
        WaveCountdown = (float)Math.Round(_countdown, 1);
    }

    IEnumerator SpawnWave()
    {
        _allCreepsSpawned = false;
        
        _waveIndex++;
        // The wave size is the wave number, capped at 10.
        int creepsToSpawn = _waveIndex <= 10 ? _waveIndex : 10;

        //number of creeps that the player should survive over all waves so far
        //(if sheep creep does not use this counter)
        _creepsShouldSurvive += creepsToSpawn;

        for (int i = 0; i < creepsToSpawn; i++)
        {
            SpawnCreep();
            if (i == creepsToSpawn - 1)
            {
                _allCreepsSpawned = true;
            }
            else
            {
                // The gap between creeps shrinks as waves grow: timeBetweenCreeps 1 with 3 creeps
                // gives 0.25 seconds.
                yield return new WaitForSeconds(timeBetweenCreeps / (creepsToSpawn + 1));
            }
        }

    }

    private void SpawnCreep()
    {
        var creep = Instantiate(creepPrefab.transform, mapGenerator.start, Quaternion.identity)
            .gameObject.GetComponent<Creep>();
        if (creep != null)
        {
            creep.SetPath(mapGenerator.mapPath);
        }
        else
        {
            Debug.Log("ERROR: Creep is not set!");
        }
    }

    public static void CreepDied()
    {
        //get one less creep 
        _creepsDied++;
        // Lives never drop below zero, so GameManager's check for exactly zero is reached.
        if (PlayerStats.Lives - 1 >= 0)
        {
            PlayerStats.Lives--;
        }
    }
    
    public static void CreepSurvived(int moneyWorth)
    {
        //get one less creep 
        _creepsSurvived++;
        _creepsSurvivedTotal++;
        
        PlayerStats.Money += moneyWorth;
    }
}
