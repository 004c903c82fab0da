using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls.Decomposition
{
    /// <summary>
    /// A polygon edge that lies on the sweep line, with its neighbours there.
    /// </summary>
    public class SweepLineSegment
    {
        public SweepLineSegment(int edge, Vector2 left, Vector2 right)
        {
            Edge = edge;
            Left = left;
            Right = right;
        }

        /// <summary>
        /// The next segment upwards (greater y) on the sweep line.
        /// </summary>
        public SweepLineSegment Above { get; internal set; }

        /// <summary>
        /// The next segment downwards (smaller y) on the sweep line.
        /// </summary>
        public SweepLineSegment Below { get; internal set; }

        public int Edge { get; }

        public Vector2 Left { get; }

        public Vector2 Right { get; }
    }
}
