/*
 * A grid cell with an obstacle flag that compares equal by X and Y only, so separately built
 * cells, or a Node on the same cell, match in list searches and with ==. ToPoint3D turns a cell
 * into a world position centred on the map.
 */
using System;
using UnityEngine;

namespace Assets.Scripts
{
    [Serializable]
    public class Coord
    {
        public int X;
        public int Y;
        public bool IsObstacle;

        public Coord(int x, int y, bool isObstacle = false)
        {
            X = x;
            Y = y;
            IsObstacle = isObstacle;
        }

        public override int GetHashCode()
        {
            // Cells stay distinct while Y is between 0 and 65535, e.g. (1,2) gives 65538.
            return X * 65536 + Y;
        }

        public override bool Equals(object obj)
        {
            if (obj is Node)
            {
                return Equals((obj as Node).ToCoord());
            }
            return obj is Coord && Equals(obj as Coord);
        }

        public bool Equals(Coord c)
        {
            if (c is null) return false;

            return X == c.X && Y == c.Y;
        }

        public static bool operator ==(Coord c1, Coord c2)
        {
            if (c1 is null)
            {
                if (c2 is null) return true;

                return false;
            }
            return c1.Equals(c2);
        }

        public static bool operator !=(Coord c1, Coord c2)
        {
            return !(c1 == c2);
        }


        public Vector2 ToPoint()
        {
            return new Vector2(X, Y);
        }

        public Vector3 ToPoint3D(Vector2 mapSize, float tileSize)
        {
            // Example: with a 10x10 map and tileSize 1, cell (0,0) maps to x = 0 + 0.5 - 5 = -4.5
            // and likewise z.
            return new Vector3(X + tileSize / 2 - mapSize.x / 2, 0.1f, Y + tileSize / 2 - mapSize.y / 2);
        }
    }
}
