/*
 * Polygon tests on lists of Vector2 used by clickable regions. IsConvexPolygon compares the turn
 * direction at every corner. IsSimplePolygon and GetIntersections run a sweep line over the edges,
 * driven by a queue of endpoint events and a SweepLine ordering the active edges, and they test
 * intersections only between edges that are neighbours in that order.
 */
using System;
using System.Collections.Generic;
using Cylarel.FieldGamesCommonUI.Controls.Decomposition;
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    public static class PolygonMath
    {
        /// <summary>
        /// Runs the same sweep as IsSimplePolygon but does not stop at the first crossing and
        /// returns nothing; lists with fewer than three points are left alone.
        /// </summary>
        public static void GetIntersections(List<Microsoft.Xna.Framework.Vector2> polygon)
        {
            if(polygon.Count > 2)
            {
                var eventQueue = new SweepLineEventQueue(polygon);
                var sweepLine = new SweepLine(polygon);

                while (eventQueue.Count > 0)
                {
                    var ev = eventQueue.Dequeue();
                    if(ev.Type == SweepLineEventType.Left)
                    {
                        // A left endpoint inserts its edge, which is then tested against the edges
                        // just above and below it.
                        var segment = sweepLine.Add(ev);
                        if(segment != null)
                        {
                            sweepLine.Intersect(segment, segment.Above);
                            if(sweepLine.Intersect(segment, segment.Below))
                            {
                                continue;
                            }
                        }
                    }
                    else if(ev.Type == SweepLineEventType.Right)
                    {
                        var segment = sweepLine.Find(ev);
                        if(segment != null)
                        {
                            // Removing an edge makes its two neighbours adjacent, so they are
                            // tested against each other.
                            sweepLine.Intersect(segment.Above, segment.Below);
                        }
                        sweepLine.Remove(segment);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for fewer than three points. For each i, p0 is the edge into vertex i+1
        /// and p1 is the edge out of it, with indices wrapping, so every corner is visited once.
        /// </summary>
        public static bool IsConvexPolygon(List<Microsoft.Xna.Framework.Vector2> polygon)
        {
            //See: http://geomalgorithms.com/a01-_area.html#Convex-Polygons
            var result = false;
            if(polygon.Count > 2)
            {
                result = true;
                int sign = 0;
                for (int i = 0; i < polygon.Count; i++)
                {
                    var p0 = polygon[(i + 1) % polygon.Count] - polygon[i];
                    var p1 = polygon[(i + 2) % polygon.Count] - polygon[(i + 1) % polygon.Count];

                    int xpSign = Math.Sign(p0.Skew(p1));
                    // The reference sign comes from the first corner and keeps being replaced
                    // while it is zero, so leading collinear corners do not decide the direction.
                    // After that, any corner with a different sign, zero included, makes the
                    // result false.
                    if(i == 0 || sign == 0)
                    {
                        sign = xpSign;
                    }
                    else
                    {
                        result = sign == xpSign;
                        if(!result)
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True for fewer than three points, since nothing is swept. Otherwise the sweep returns
        /// false at the first pair of neighbouring edges that Intersect reports, and true if it
        /// finds none.
        /// </summary>
        public static bool IsSimplePolygon(List<Microsoft.Xna.Framework.Vector2> polygon)
        {
            var result = true;
            if (polygon.Count > 2)
            {
                var eventQueue = new SweepLineEventQueue(polygon);
                var sweepLine = new SweepLine(polygon);

                while (eventQueue.Count > 0)
                {
                    var ev = eventQueue.Dequeue();
                    if (ev.Type == SweepLineEventType.Left)
                    {
                        var segment = sweepLine.Add(ev);
                        if (segment != null)
                        {
                            //Check top neighboor
                            if (sweepLine.Intersect(segment, segment.Above))
                            {
                                result = false;
                                break;
                            }

                            //Check Bottom neighboor
                            if (sweepLine.Intersect(segment, segment.Below))
                            {
                                result = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Every non-left event is handled as a right endpoint: the edge is looked
                        // up, its neighbours are tested, and then it is removed.
                        var segment = sweepLine.Find(ev);
                        if (segment != null)
                        {
                            if(sweepLine.Intersect(segment.Above, segment.Below))
                            {
                                result = false;
                                break;
                            }
                        }
                        sweepLine.Remove(segment);
                    }
                }
            }
            return result;
        }

    }
}
