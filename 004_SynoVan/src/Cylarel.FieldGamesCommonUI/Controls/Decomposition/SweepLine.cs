using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls.Decomposition
{
    /// <summary>
    /// The edges of a polygon crossed by a vertical line moving along x, ordered by y (Shamos–Hoey).
    /// </summary>
    public class SweepLine
    {
        #region Fields

        /// <summary>
        /// May be a closed ring; vertexCount leaves out a closing point equal to the first, so edge
        /// i runs from vertex i to vertex i + 1, wrapping.
        /// </summary>
        private readonly List<Vector2> polygon;

        private readonly int vertexCount;

        private readonly Dictionary<int, SweepLineSegment> segments = new Dictionary<int, SweepLineSegment>();

        /// <summary>
        /// Bottom of the segments on the line, linked upward through Below and Above; null when the
        /// line is empty.
        /// </summary>
        private SweepLineSegment lowest;

        #endregion

        #region Constructor

        public SweepLine(List<Vector2> polygon)
        {
            this.polygon = polygon;
            vertexCount = GetVertexCount(polygon);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Puts the edge of a <see cref="SweepLineEventType.Left"/> event on the sweep line, between the edges
        /// below and above its left end. An edge of no length is left out (null).
        /// </summary>
        public SweepLineSegment Add(SweepLineEvent ev)
        {
            var start = polygon[ev.Edge];
            // The last edge wraps round: with 4 vertices, edge 3 joins vertex 3 to vertex 0.
            var end = polygon[(ev.Edge + 1) % vertexCount];
            if (start == end)
            {
                return null;
            }

            var segment = new SweepLineSegment(ev.Edge, ev.Point, ev.Point == start ? end : start);
            SweepLineSegment below = null;
            var above = lowest;
            // Walks up from the bottom to the first segment the new one lies below, one step per
            // segment on the line.
            while (above != null && !IsBelow(segment, above))
            {
                below = above;
                above = above.Above;
            }

            segment.Below = below;
            segment.Above = above;
            if (below != null)
            {
                below.Above = segment;
            }
            else
            {
                lowest = segment;
            }

            if (above != null)
            {
                above.Below = segment;
            }

            segments[ev.Edge] = segment;
            return segment;
        }

        /// <summary>
        /// The segment of the event's edge, or null when the edge is not on the sweep line.
        /// </summary>
        public SweepLineSegment Find(SweepLineEvent ev)
        {
            segments.TryGetValue(ev.Edge, out var segment);
            return segment;
        }

        /// <summary>
        /// True when both segments exist, are not consecutive edges of the polygon (edges of no length between
        /// them left out), and share a point.
        /// </summary>
        public bool Intersect(SweepLineSegment first, SweepLineSegment second)
        {
            // Consecutive edges always share a vertex, which would otherwise count as a crossing.
            if (first == null || second == null
                || NextEdge(first.Edge) == second.Edge || NextEdge(second.Edge) == first.Edge)
            {
                return false;
            }

            var side1 = Orientation(second.Left, second.Right, first.Left);
            var side2 = Orientation(second.Left, second.Right, first.Right);
            var side3 = Orientation(first.Left, first.Right, second.Left);
            var side4 = Orientation(first.Left, first.Right, second.Right);
            // Both ends of one segment strictly on one side of the other's line means no crossing.
            if (side1 * side2 > 0 || side3 * side4 > 0)
            {
                return false;
            }

            if (side1 == 0 && side2 == 0)
            {
                // Collinear edges meet only when their ranges overlap.
                return SweepLineEvent.ComparePoints(first.Right, second.Left) >= 0
                       && SweepLineEvent.ComparePoints(second.Right, first.Left) >= 0;
            }

            // Touching at an end counts, since a zero side passes the test above.
            return true;
        }

        /// <summary>
        /// Takes the segment off the sweep line and joins its neighbours.
        /// </summary>
        public void Remove(SweepLineSegment segment)
        {
            if (segment == null)
            {
                return;
            }

            if (segment.Below != null)
            {
                segment.Below.Above = segment.Above;
            }
            else
            {
                lowest = segment.Above;
            }

            if (segment.Above != null)
            {
                segment.Above.Below = segment.Below;
            }

            segments.Remove(segment.Edge);
        }

        /// <summary>
        /// The number of vertices of a polygon given as a closed ring: a last point equal to the first one
        /// only closes the ring.
        /// </summary>
        public static int GetVertexCount(List<Vector2> polygon)
        {
            // Five points with the last equal to the first give 4 vertices; a single point gives
            // 1.
            return polygon.Count > 1 && polygon[0] == polygon[polygon.Count - 1] ? polygon.Count - 1 : polygon.Count;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The edge that follows the given one, passing over edges of no length.
        /// </summary>
        private int NextEdge(int edge)
        {
            var next = (edge + 1) % vertexCount;
            // Stops back at the start edge when every vertex is equal. With vertices A, B, B, C,
            // the edge after 0 is 2.
            while (next != edge && polygon[next] == polygon[(next + 1) % vertexCount])
            {
                next = (next + 1) % vertexCount;
            }

            return next;
        }

        /// <summary>
        /// Whether a segment entering at its left end lies below another segment on the sweep line.
        /// </summary>
        private static bool IsBelow(SweepLineSegment entering, SweepLineSegment other)
        {
            var point = entering.Left;
            double otherY;
            if (other.Left.X == other.Right.X)
            {
                // A vertical segment has no single y at that x, so the nearest point of its span
                // is used.
                otherY = Math.Clamp(point.Y, other.Left.Y, other.Right.Y);
            }
            else
            {
                // For a segment from (0, 0) to (4, 8), x = 1 gives y = 2.
                otherY = other.Left.Y + (double)(other.Right.Y - other.Left.Y) * (point.X - other.Left.X) / (other.Right.X - other.Left.X);
            }

            if (point.Y != otherY)
            {
                return point.Y < otherY;
            }

            // Both pass through the point: the one that rises less goes below.
            return Slope(entering) < Slope(other);
        }

        private static double Orientation(Vector2 lineStart, Vector2 lineEnd, Vector2 point)
        {
            // Sign of the cross product, in doubles: 0 for collinear points, opposite signs for
            // opposite sides.
            return Math.Sign(((double)lineEnd.X - lineStart.X) * ((double)point.Y - lineStart.Y)
                             - ((double)lineEnd.Y - lineStart.Y) * ((double)point.X - lineStart.X));
        }

        private static double Slope(SweepLineSegment segment)
        {
            // A vertical segment counts as rising most, so at a shared point it goes above any
            // sloped one.
            return segment.Left.X == segment.Right.X
                ? double.PositiveInfinity
                : ((double)segment.Right.Y - segment.Left.Y) / ((double)segment.Right.X - segment.Left.X);
        }

        #endregion
    }
}
