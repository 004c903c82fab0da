/*
 * Radial gradient brush whose center, origin and radii default to 0.5. It resolves them against a
 * rectangle into absolute points and one radius.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI.Media
{
    public class RadialGradientBrush : GradientBrush
    {
        public Vector2 Center { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 GradientOrigin { get; set; } = new Vector2(0.5f, 0.5f);

        public float RadiusX { get; set; } = 0.5f;

        public float RadiusY { get; set; } = 0.5f;

        public RadialGradientPoints GetGradientPoints(Rect rect)
        {
            var center = Center.GetAbsolutePoint(MappingMode, rect);
            var gradientOrigin = GradientOrigin.GetAbsolutePoint(MappingMode, rect);
            
            // The radii are converted like a point, and then the rectangle's location is
            // subtracted. This turns the result back into an offset from the rectangle's origin
            // rather than a position.
            var radiusPoint = new Vector2(RadiusX, RadiusY).GetAbsolutePoint(MappingMode, rect) - rect.Location;

            return new RadialGradientPoints
            {
                Center = center,
                GradientOrigin = gradientOrigin,
                Radius = Math.Min(radiusPoint.X, radiusPoint.Y)
            };
        }

        public class RadialGradientPoints
        {
            public Vector2 Center { get; set; }

            public Vector2 GradientOrigin { get; set; }

            public float Radius { get; set; }
        }
    }
}
