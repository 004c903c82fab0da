/*
 * Distance helpers for Vector2, measuring point to point and point to line segment.
 */
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    public static class PointExtensions
    {
        public static double DistanceTo(this Vector2 p, Vector2 point)
        {
            return (point - p).Length();
        }

        public static double DistanceToLineSegment(this Vector2 p, Microsoft.Xna.Framework.Vector2 lineStart, Microsoft.Xna.Framework.Vector2 lineEnd)
        {
            var lineDirection = lineEnd - lineStart;
            double squareSegmentDistance = lineDirection.LengthSquared();
            if (squareSegmentDistance == 0)
            {
                //Line is reduced to a unique point
                return DistanceTo(p, lineStart);
            }

            // t is the projection's position along the segment, 0 at the start and 1 at the end.
            // For segment (0,0)-(10,0) and p (4,3), t = 40/100 = 0.4, the projection is (4,0) and
            // the distance is 3.
            var t = Vector2.Dot(lineDirection, (p - lineStart)) / squareSegmentDistance;
            // Outside the segment the nearest point is an endpoint: p (−2,1) gives t < 0 and a
            // distance of √5 to the start.
            if(t <= 0)
            {
                return DistanceTo(lineStart, p);
            }

            if(t >= 1)
            {
                return DistanceTo(lineEnd, p);
            }

            var projection = lineStart + (lineDirection * (float)t);
            return DistanceTo(p, projection);
        }
    }
}
