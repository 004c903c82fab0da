/*
 * Linear gradient brush whose start and end points are resolved into absolute coordinates for a
 * given rectangle, using the inherited mapping mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI.Media
{
    public class LinearGradientBrush : GradientBrush
    {
        public Vector2 EndPoint { get; set; }

        public Vector2 StartPoint { get; set; }

        /// <summary>
        /// Both points go through the same GetAbsolutePoint conversion, so they share one
        /// coordinate space; the brush itself is left unchanged.
        /// </summary>
        public LinearGradientPoints GetGradientPoints(Rect rect)
        {
            var startPoint = StartPoint.GetAbsolutePoint(MappingMode, rect);
            var endPoint = EndPoint.GetAbsolutePoint(MappingMode, rect);

            return new LinearGradientPoints
            {
                EndPoint = endPoint,
                StartPoint = startPoint
            };
        }

        public class LinearGradientPoints
        {
            public Vector2 EndPoint { get; set; }

            public Vector2 StartPoint { get; set; }
        }
    }
}
