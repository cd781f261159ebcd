/*
 * A grid cell carrying A* costs: G from the start, H to the end, F their sum, and Parent for
 * rebuilding the path; equality stays by position.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class Node : Coord, System.IEquatable<Node>
    {
        public float G;
        public float H;

        public float F
        {
            get { return G + H; }
        }

        public Node Parent;

        public Node(Coord coord) : base(coord.X, coord.Y, coord.IsObstacle)
        {
            G = 0;
            H = 0;
            Parent = null;
        }

        public Coord ToCoord()
        {
            return new Coord(X, Y, IsObstacle);
        }

        public bool Equals(Node other)
        {
            return X == other.X && Y == other.Y;
        }
    }
}
