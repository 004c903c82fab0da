using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls.Decomposition
{
    /// <summary>
    /// The ends of all polygon edges in the order the sweep line meets them; at one point the edges that
    /// enter come before the edges that leave.
    /// </summary>
    public class SweepLineEventQueue : Queue<SweepLineEvent>
    {
        public SweepLineEventQueue(List<Vector2> polygon)
            : base(CreateEvents(polygon))
        {
        }

        private static IEnumerable<SweepLineEvent> CreateEvents(List<Vector2> polygon)
        {
            var count = SweepLine.GetVertexCount(polygon);
            var events = new List<SweepLineEvent>();
            for (var edge = 0; edge < count; edge++)
            {
                var start = polygon[edge];
                var end = polygon[(edge + 1) % count];
                var startIsLeft = SweepLineEvent.ComparePoints(start, end) <= 0;
                events.Add(new SweepLineEvent(edge, SweepLineEventType.Left, startIsLeft ? start : end));
                events.Add(new SweepLineEvent(edge, SweepLineEventType.Right, startIsLeft ? end : start));
            }

            return events.OrderBy(e => e.Point, Comparer<Vector2>.Create(SweepLineEvent.ComparePoints))
                         .ThenBy(e => e.Type);
        }
    }
}
