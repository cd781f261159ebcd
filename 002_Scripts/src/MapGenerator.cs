using System;
using System.Collections.Generic;
using Assets.Scripts;
using EvolutionaryAlgorithms;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// Builds the map by evolving obstacle layouts with a genetic algorithm, then draws tiles,
/// obstacles and tower bases along the path found.
/// </summary>
public class MapGenerator : MonoBehaviour
{
    [Header("Prefabs")] 
    public Transform tilePrefab;
    public Transform pathTilePrefab;
    public Transform startTilePrefab;
    public Transform endTilePrefab;
    public Transform obstaclePrefab;
    public Transform towerBasePrefab;
    public int towerBaseNum = 10;
    [Header("Map")]
    public Vector2 mapSize;
    [Range(0f, 1f)]
    public float tileOffset;
    public bool allowSeed;
    [HideInInspector]
    public int seed;
    public float timeToWait;
    public Coord startCoord;
    [HideInInspector]
    public Vector3 start;
    public Coord endCoord;
    [HideInInspector]
    public Vector3 end;
    [NonSerialized]
    public List<Vector3> mapPath;

    [Header("Genetic Algorithm")] 
    [Range(1, 1000)]
    public int populationSize = 100;
    [Range(0f, 1f)]
    public float obstacleRate = 0.5f;
    [Range(0, 10)]
    public int elitesNum = 10;
    [Range(0f, 1f)]
    public float mutationRate = 0.01f;
    public int generationSameFitnessLimit = 5;
    public int generationNumLimit = 100;

    /// <summary>
    /// Tile size is taken from the tile prefab's x scale.
    /// </summary>
    private float _tileSize => tilePrefab.localScale.x; 
    
    private GeneticAlgorithm<bool> _ga;
    private Map _map;
    private int _sameFitnessNum;
    private float _prevGenFitness;
    private float _nextStep;

    private bool _isDrawn;
    public bool IsFinished { get; private set; }

    private Random _random;

    private CameraController _cameraController;
    
    public void Start()
    {
        _cameraController = FindObjectOfType<CameraController>();
        InitializeParameters();
    }

    /// <summary>
    /// Rebuilds the map, end points and algorithm, and the random source unless it has one; also
    /// called again when the evolved map has no path.
    /// </summary>
    private void InitializeParameters()
    {
        // A fixed seed always wins; otherwise a seed kept from earlier in the run is reused, and
        // only without one is a new seed made from the tick count. A retry after a map with no path
        // goes on with the random source it has, so it evolves another map.
        if (allowSeed)
        {
            _random ??= new Random(seed);
        }
        //if other map generations are on a run and allowSeed is false - continue using the same one
        else if (!allowSeed && GameManager.LevelSeed != 0)
        {
            _random ??= new Random(GameManager.LevelSeed);
        }
        else
        {
            // A seed of zero counts as unset, so a tick count of zero would not be kept for the
            // next map.
            seed = Environment.TickCount;
            GameManager.LevelSeed = seed;
            _random = new Random(seed);
        }

        _map = new Map(_random, mapSize, _tileSize);
        
        //get random starting point if it's not set
        if (startCoord == null)
        {
            // Start and end are picked from the same random source, so a given seed gives the same
            // end points.
            startCoord = PickRandomOuterCoord(_map);
        }

        //getting end coord
        if (endCoord == null || endCoord == startCoord)
        {
            endCoord = PickRandomOuterCoord(_map, startCoord);
        }
        
        // Double check that they are at the border of the map
        var borderCoords = _map.GetBorderCoords();
        // Start and end must be border tiles; anything else halts the editor.
        if (!borderCoords.Contains(startCoord) || !borderCoords.Contains(endCoord))
        {
            Debug.LogError("Incorrect Start or End!");
            Debug.Break();
        }
        
        _map.StartCoord = startCoord;
        start = startCoord.ToPoint3D(mapSize, _tileSize);

        _map.EndCoord = endCoord;
        end = endCoord.ToPoint3D(mapSize, _tileSize);

        // One boolean gene per tile marks whether that tile is an obstacle.
        _ga = new GeneticAlgorithm<bool>(
            populationSize,
            _map.AllTileCoords.Count,
            mutationRate,
            _random,
            GetObstacle,
            CalculateFitness,
            elitesNum);
        
        _sameFitnessNum = 0;
        _prevGenFitness = 0;
        
        mapPath = new List<Vector3>();
    }

    public void Update()
    {
        // Evolution stops when best fitness has stayed equal for the set number of generations or
        // the generation limit is reached.
        if (_sameFitnessNum >= generationSameFitnessLimit || _ga.GenerationNum >= generationNumLimit)
        {
            // The first frame after stopping only repositions the camera; the path check runs on
            // the next frame.
            if (!_isDrawn)
            {
                _isDrawn = true;
                _cameraController.PositionCamera();
                return;
            }
            // check if map is accessible and if not try generation process one more time until it is
            if (!IsFinished && mapPath.Count == 0)
            {
                var res = _map.MapHasPath(out var accessibleTiles);
                Debug.Log($"Map is {(res ? "accessible" : "not accessible")} with accessible tiles: {accessibleTiles.Count}");
                if (res)
                {
                    IsFinished = true;
                    foreach (var coord in _map.AStarPath())
                    {
                        mapPath.Add(coord.ToPoint3D(mapSize, _tileSize));
                    }

                    _map.Path = mapPath;
                    DrawMap(_map);
                }
                else
                {
                    InitializeParameters();
                }
            }

            return;
        }

        // Generations are spaced by the wait time so progress can be watched.
        if (_nextStep > Time.time) return;

        _ga.NewGeneration();

        // Exact float comparison; any change in best fitness resets the stall count.
        if (_prevGenFitness == _ga.BestIndividual.Fitness)
        {
            _sameFitnessNum++;
        }
        else
        {
            _sameFitnessNum = 0;
        }

        _prevGenFitness = _ga.BestIndividual.Fitness;
        Debug.Log($"Gen: {_ga.GenerationNum}  Best fitness: {_ga.BestIndividual.Fitness}");
        // The best genes are copied so the map does not share the algorithm's array.
        _map.SetObstacles(new List<bool>(_ga.BestIndividual.Genes));

        _nextStep = Time.time + timeToWait;
    }

    /// <summary>
    /// Runs the whole evolution in one call, without the frame delay used in Update.
    /// </summary>
    public void GenerateMap()
    {
        InitializeParameters();
        
        GenerateObstaclesForMap(ref _map);
        DrawMap(_map);

        var res = _map.MapHasPath(out var accessibleTiles);
        Debug.Log($"Map is {(res ? "accessible" : "not accessible")} with accessible tiles: {accessibleTiles.Count}");
    }

    public void GenerateObstaclesForMap(ref Map map)
    {
        while (_sameFitnessNum < generationSameFitnessLimit && _ga.GenerationNum < generationNumLimit)
        {
            _ga.NewGeneration();

            if (_prevGenFitness == _ga.BestIndividual.Fitness)
            {
                _sameFitnessNum++;
            }
            else
            {
                _sameFitnessNum = 0;
            }

            _prevGenFitness = _ga.BestIndividual.Fitness;

            map.SetObstacles(new List<bool>(_ga.BestIndividual.Genes));
        }
    }
    
    /// <summary>
    /// Replaces any earlier drawn map, then lays out tiles, obstacles and tower bases under one
    /// holder.
    /// </summary>
    public void DrawMap(Map map)
    {
        string mapHolderName = "Generated Map";
        string tilesHolderName = "Tiles";
        string obstaclesHolderName = "Obstacles";
        string towerBaseHolderName = "TowerBases";

        if (transform.Find(mapHolderName))
        {
            // DestroyImmediate so the old holder is gone before the new one with the same name is
            // made.
            DestroyImmediate(transform.Find(mapHolderName).gameObject);
        }

        Transform mapHolder = new GameObject(mapHolderName).transform;
        mapHolder.parent = transform;

        Transform tilesHolder = new GameObject(tilesHolderName).transform;
        tilesHolder.parent = mapHolder;
        Transform obstaclesHolder = new GameObject(obstaclesHolderName).transform;
        obstaclesHolder.parent = mapHolder;
        Transform towerBaseHolder = new GameObject(towerBaseHolderName).transform;
        towerBaseHolder.parent = mapHolder;

        // The outer loop walks rows by map height and the inner one columns by width.
        for (int y = 0; y < mapSize.y; y++)
        {
            for (int x = 0; x < mapSize.x; x++)
            {
                Vector3 tilePosition = CoordToPosition(x, y);
                
                Transform newTile;

                if (x == startCoord.X && y == startCoord.Y)
                {
                    newTile = Instantiate(startTilePrefab, tilePosition, startTilePrefab.rotation);
                }
                else if (x == endCoord.X && y == endCoord.Y)
                {
                    newTile = Instantiate(endTilePrefab, tilePosition, endTilePrefab.rotation);
                    if (map.Path != null && map.Path.Count > 0)
                    {
                        //turn the endTile to look in the direction of motion
                        newTile.LookAt(map.Path[map.Path.Count - 2]);
                        //reset rotation in x axis
                        var eulerRotation = newTile.rotation.eulerAngles;
                        eulerRotation.x = 0;
                        newTile.rotation = Quaternion.Euler(eulerRotation);
                    }
                }
                else
                {
                    // check if tile is on path
                    if (IsTileOnPath(map.Path, new Coord(x, y, false)))
                    {
                        newTile = Instantiate(pathTilePrefab, tilePosition, pathTilePrefab.rotation);
                        newTile.name = $"PathTile_{x}.{y}";
                    }
                    else
                    {
                        newTile = Instantiate(tilePrefab, tilePosition, tilePrefab.rotation);
                        newTile.name = $"Tile_{x}.{y}";
                    }
                }
                
                if (tileOffset != 1)
                {
                    // A tile offset of 0.1 scales tiles to 0.9 and leaves gaps between them.
                    newTile.localScale = Vector3.one * (1 - tileOffset);
                }
                
                newTile.parent = tilesHolder;
            }
        }

        for (int i = 0; i < map.ObstacleCoords.Count; i++)
        {
            // Spawn obstacle
            Vector3 obstaclePosition = CoordToPosition(map.ObstacleCoords[i].X, map.ObstacleCoords[i].Y);

            Transform newObstacle = Instantiate(obstaclePrefab, obstaclePosition, Quaternion.identity);
            newObstacle.parent = obstaclesHolder;
        }

        //spawn TowerBase on random x obstacle tiles
        if (map.ObstacleCoords.Count == 0)
        {
            return;
        }

        // Bases go on random obstacle tiles and may land on the same tile more than once.
        for (int i = 0; i < towerBaseNum; i++)
        {
            //put towerBase on the tile
            Vector3 position = map.ObstacleCoords[_random.Next(map.ObstacleCoords.Count)].ToPoint3D(mapSize, _tileSize);
            //to that position increase y coordinate by the tower position
            position.y = towerBasePrefab.transform.position.y;
            Transform towerBase = Instantiate(towerBasePrefab, position, Quaternion.identity); 
            towerBase.parent = towerBaseHolder;
        }
    }
    
    /// <summary>
    /// Position in the world of a point on a map (0; 0) is bottom left
    /// </summary>
    private Vector3 CoordToPosition(int x, int y)
    {
        // Centres the map on the origin: with width 10 and tile size 1, column 0 sits at x = -4.5.
        return new Vector3(-mapSize.x / 2 + _tileSize / 2 + x,
            0,
            -mapSize.y / 2 + _tileSize / 2 + y);
    }

    /// <summary>
    /// Get outer coord from the map
    /// </summary>
    private Coord PickRandomOuterCoord(Map map, Coord notToPick = null)
    {
        var borderCoords = map.GetBorderCoords();

        if (notToPick != null)
        {
            borderCoords.Remove(notToPick);
        }
        
        Coord outerCoord = borderCoords[_random.Next(0, borderCoords.Count)];
        outerCoord.IsObstacle = false;

        return outerCoord;
    }
    
    /// <summary>
    /// Check if coord contains in the path
    /// </summary>
    private bool IsTileOnPath(List<Vector3> path, Coord coord)
    {
        if (path == null || path.Count == 0)
        {
            return false;
        }

        foreach (Vector3 point in path)
        {
            if (point == coord.ToPoint3D(mapSize, _tileSize))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Function for GA obstacle rate
    /// </summary>
    public bool GetObstacle()
    {
        return _random.NextDouble() < obstacleRate;
    }

    /// <summary>
    /// Function for GA fitness calculation
    /// </summary>
    public float CalculateFitness(bool[] genes)
    {
        var map = new Map(_random, mapSize, _tileSize, startCoord, endCoord, genes);
        
        return map.CalculateFitnessFindPath();
    }

    private void OnDrawGizmos()
    {
        if (mapPath != null)
        {
            Gizmos.color = Color.gray;
            // Draws lines between each point and the next, stopping before the last point.
            for (var index = 0; index < mapPath.Count; index++)
            {
                if (index == mapPath.Count - 1)
                {
                    break;
                }
                var nodePos = mapPath[index];
                var nodeNextPos = mapPath[index + 1];

                Gizmos.DrawLine(nodePos, nodeNextPos);
            }
        }
    }
}
