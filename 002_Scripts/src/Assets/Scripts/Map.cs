/*
 * Holds a rectangular grid of tiles with an obstacle flag for each, plus a start and an end cell,
 * and scores how well the obstacle layout lets start reach end. The constructor builds every tile
 * and then applies one flag per tile in the same order. CalculateFitnessFindPath reads
 * ObstacleCoords and calls MapHasPath, a four-way breadth-first flood from StartCoord. AStarPath
 * finds a route over the same moves, and GetRandomCoord draws tiles from a shuffled queue that
 * refills when empty. StartCoord and EndCoord must be set before pathing or scoring, since these
 * read their fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    public class Map
    {
        public int Seed;
        public Vector2 MapSize;
        public float TileSize;
        public List<Coord> AllTileCoords;
        public Queue<Coord> ShuffledTileCoords;

        private List<Coord> _obstacleCoords;

        /// <summary>
        /// Built once from the tiles' flags and then cached; SetObstacles clears the cache, but
        /// flags changed on tiles directly are not seen once the list exists.
        /// </summary>
        public List<Coord> ObstacleCoords
        {
            get
            {
                if (AllTileCoords == null)
                {
                    _obstacleCoords = new List<Coord>();
                }
                else if (_obstacleCoords == null)
                {
                    _obstacleCoords = AllTileCoords.Where(c => c.IsObstacle).ToList();
                }
                return _obstacleCoords;
            }
        }


        public Coord StartCoord;
        public Coord EndCoord;

        public List<Vector3> Path;

        private readonly System.Random _random;


        public Map(System.Random random, Vector2 mapSize, float tileSize, Coord startCoord, Coord endCoord, List<bool> obstacleFlags)
        {
            _random = random;
            MapSize = mapSize;
            TileSize = tileSize;
            AllTileCoords = new List<Coord>();
            ShuffledTileCoords = new Queue<Coord>();
            Path = new List<Vector3>();
            StartCoord = startCoord;
            EndCoord = endCoord;
            
            Initialize();

            // An empty flag list leaves every tile clear.
            if (obstacleFlags.Count != 0)
            {
                SetObstacles(obstacleFlags);
            }
        }
        
        public Map(System.Random random, Vector2 mapSize, float tileSize, Coord startCoord, Coord endCoord) : 
            this(random, mapSize, tileSize, startCoord, endCoord, new List<bool>()) { }

        public Map(System.Random random, Vector2 mapSize, float tileSize) : 
            this(random, mapSize, tileSize, null, null, new List<bool>()) { }

        public Map(System.Random random, Vector2 mapSize, float tileSize, Coord startCoord, Coord endCoord, bool[] genes) : 
            this(random, mapSize, tileSize, startCoord, endCoord, new List<bool>(genes)) { }
        
        private void Initialize()
        {
            // Tiles are added row by row, so a tile's index is y * width + x; on a 10-wide map,
            // (3,2) sits at index 23.
            for (int y = 0; y < MapSize.y; y++)
            {
                for (int x = 0; x < MapSize.x; x++)
                {
                    AllTileCoords.Add(new Coord(x, y));
                }
            }
        }
        
        public void SetObstacles(List<bool> obstacleFlags)
        {
            // Needs exactly one flag per tile, e.g. 100 for a 10x10 map; any other count throws
            // before a tile is changed.
            if (AllTileCoords.Count != obstacleFlags.Count)
                throw new NotSupportedException("Incorrect obstacle list size!");

            for (int i = 0; i < AllTileCoords.Count; i++)
            {
                AllTileCoords[i].IsObstacle = obstacleFlags[i];
            }

            // Clearing the cache makes the next read of ObstacleCoords rebuild it from the new
            // flags.
            if (_obstacleCoords != null)
            {
                _obstacleCoords = null;
            }
        }

        public Coord GetRandomCoord()
        {
            // Each tile comes out once per shuffle before any repeats.
            if (ShuffledTileCoords.Count == 0)
            {
                Shuffle();
            }
            return ShuffledTileCoords.Dequeue();
        }

        public List<Coord> GetBorderCoords()
        {
            List<Coord> borderCoords = new List<Coord>();

            for (int i = 0; i < AllTileCoords.Count; i++)
            {
                Coord coord = AllTileCoords[i];
                if (coord.X == 0 || coord.X == MapSize.x - 1 ||
                    coord.Y == 0 || coord.Y == MapSize.y - 1)
                {
                    borderCoords.Add(coord);
                }
            }
            return borderCoords;
        }

        public void Shuffle()
        {
            // ToArray gives a fresh array to shuffle, so AllTileCoords keeps its order while the
            // queue holds the same Coord objects.
            ShuffledTileCoords = new Queue<Coord>(Utility.ShuffleArray(AllTileCoords.ToArray(), _random));
        }

        // maximize this fitness function
        public float CalculateFitnessFindPath()
        {
            // Example with both ends clear: a found path scores 100 + 100 + 2000 = 2200. A blocked
            // start returns 0 at once; a blocked end resets the score to 0 but scoring goes on.
            float fitness = 0;

            if (ObstacleCoords.Any(g => g == StartCoord))
            {
                return 0;
            }
            fitness += 100;

            if (ObstacleCoords.Any(g => g == EndCoord))
            {
                fitness = 0;
            }
            else
            {
                fitness += 100;
            }

            if (!MapHasPath(out List<Coord> path))
            {
                // Share of open tiles the flood reached, worth up to 300; e.g. 20 of 80 open tiles
                // adds 75.
                fitness += ((float) path.Count / (AllTileCoords.Count - ObstacleCoords.Count)) * 300;

                float maxDist = Vector2.Distance(StartCoord.ToPoint(), EndCoord.ToPoint());

                float closestDist = float.MaxValue;
                Coord closestCoord = null;

                foreach (Coord coord in path)
                {
                    float dist = Vector2.Distance(coord.ToPoint(), EndCoord.ToPoint());
                    if (dist < closestDist)
                    {
                        closestDist = dist;
                        closestCoord = coord;
                    }
                }

                // A reached tile within distance 1 of the end adds 100 when it shares the end's
                // row or column, else takes away 50.
                if (closestDist <= 1)
                {
                    if (closestCoord.X == EndCoord.X || closestCoord.Y == EndCoord.Y)
                    {
                        fitness += 100;
                    }
                    else
                    {
                        fitness -= 50;
                    }
                }
                // Closeness bonus: closest distance 0 gives 500, the start-to-end distance gives
                // 0, and farther goes below 0; e.g. 1 out of 10 gives 450.
                fitness += (500 - (closestDist / maxDist) * 500);
            }
            else
            {
                fitness += 2000;
            }

            return fitness;
        }

        /// <summary>
        /// The out list holds every tile reachable from the start, the start included, even when
        /// the end is not reached.
        /// </summary>
        public bool MapHasPath(out List<Coord> accessibleTiles)
        {
            bool[,] mapFlags = new bool[(int) MapSize.x, (int) MapSize.y];
            
            Queue<Coord> queue = new Queue<Coord>();
            queue.Enqueue(StartCoord);
            mapFlags[StartCoord.X, StartCoord.Y] = true;

            accessibleTiles = new List<Coord> { StartCoord };
            while (queue.Count > 0)
            {
                Coord current = queue.Dequeue();
                for (int x = -1; x <= 1; x++)
                {
                    for (int y = -1; y <= 1; y++)
                    {
                        // Drops diagonals; the (0,0) offset is the current tile, which is already
                        // flagged and so rejected.
                        if (x != 0 && y != 0) continue;
                        int neighborX = current.X + x;
                        int neighborY = current.Y + y;

                        Coord neighbor = new Coord(neighborX, neighborY);

                        if (neighborX >= 0 && neighborY >= 0 && 
                            neighborX < mapFlags.GetLength(0) && neighborY < mapFlags.GetLength(1) &&
                            !mapFlags[neighborX, neighborY] && !ObstacleCoords.Contains(neighbor))
                        {
                            mapFlags[neighborX, neighborY] = true;
                            queue.Enqueue(neighbor);

                            accessibleTiles.Add(neighbor);
                        }
                    }
                }
            }
            return accessibleTiles.Contains(EndCoord);
        }

        // Get a list of coordinates connecting start and end nodes
        public List<Coord> AStarPath()
        {
            // Node matches by position, so Contains and Find on these lists find a cell whatever
            // its costs or parent.
            List<Node> open = new List<Node>();
            List<Node> closed = new List<Node>();

            Node startNode = new Node(StartCoord);
            Node endNode = new Node(EndCoord);

            open.Add(startNode);

            while (open.Count > 0)
            {
                // Lowest F wins; on a tie the node earliest in the list is taken.
                Node currentNode = Utility.GetNodeWithMinimumF(open);
                open.Remove(currentNode);
                closed.Add(currentNode);
                
                if (currentNode.ToCoord().Equals(endNode.ToCoord()))
                {
                    // backtrace path
                    List<Coord> path = new List<Coord>();
                    // Parent links lead back to the start; reversing gives a list running start to
                    // end, both included.
                    for (Node node = currentNode; node != null; node = node.Parent)
                    {
                        path.Add(node.ToCoord());
                    }
                    path.Reverse();
                    return path;
                }

                List<Node> neighbors = new List<Node>();

                // get neighbors
                for (var x = -1; x <= 1; x++)
                {
                    for (var y = -1; y <= 1; y++)
                    {
                        // Four-way moves only; the (0,0) offset is the current node, already
                        // closed and skipped below.
                        if (x != 0 && y != 0) continue;
                        var neighborX = currentNode.X + x;
                        var neighborY = currentNode.Y + y;

                        Coord neighbor = new Coord(neighborX, neighborY);

                        if (neighborX >= 0 && neighborY >= 0 && neighborX < MapSize.x && neighborY < MapSize.y &&
                            !ObstacleCoords.Contains(neighbor))
                        {
                            Node child = new Node(neighbor) {Parent = currentNode};
                            neighbors.Add(child);
                        }
                    }
                }
                
                foreach (Node node in neighbors)
                {
                    if (closed.Contains(node))
                    {
                        continue;
                    }

                    // A four-way step adds 1 to G; H is the straight-line distance to the end.
                    node.G = currentNode.G + Vector2.Distance(node.ToPoint(), currentNode.ToPoint());
                    node.H = Vector2.Distance(node.ToPoint(), endNode.ToPoint());

                    // A route no cheaper than the open entry is skipped; an equal or cheaper one
                    // adds a second entry for the cell rather than replacing the first.
                    if (open.Contains(node))
                    {
                        if (node.G > open.Find(c => c.Equals(node)).G)
                        {
                            continue;
                        }
                    }
                    open.Add(node);
                }
            }
            // Empty when the open list runs dry without reaching the end.
            return new List<Coord>();
        }
    }
}
