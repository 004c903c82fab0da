using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls.Decomposition
{
    /// <summary>
    /// The sweep line reaching one end of a polygon edge.
    /// </summary>
    public class SweepLineEvent
    {
        public SweepLineEvent(int edge, SweepLineEventType type, Vector2 point)
        {
            Edge = edge;
            Type = type;
            Point = point;
        }

        /// <summary>
        /// Index of the edge: edge i goes from vertex i to vertex i + 1 (the last one back to vertex 0).
        /// </summary>
        public int Edge { get; }

        public Vector2 Point { get; }

        public SweepLineEventType Type { get; }

        /// <summary>
        /// Orders points as the sweep line (moving along x) meets them: by x, then by y.
        /// </summary>
        internal static int ComparePoints(Vector2 first, Vector2 second)
        {
            var result = first.X.CompareTo(second.X);
            return result != 0 ? result : first.Y.CompareTo(second.Y);
        }
    }
}
