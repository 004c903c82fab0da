using System;
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI
{
    /// <summary>
    /// Conversions between the model's geometry (<see cref="Rect"/>, <see cref="Size"/>, <see cref="Position"/>)
    /// and XNA's.
    /// </summary>
    public static class GeometryExtensions
    {
        public static Vector2 ToVector2(this Size size)
        {
            return new Vector2(size.Width, size.Height);
        }

        public static Vector2 ToVector2(this Position position)
        {
            // Position's coordinates are narrowed to float.
            return new Vector2((float)position.X, (float)position.Y);
        }

        public static Size ToSize(this Vector2 vector)
        {
            return new Size(vector.X, vector.Y);
        }

        /// <summary>
        /// The pixel rectangle of a rectangle: its edges rounded to whole pixels, so that adjoining
        /// rectangles stay adjoining.
        /// </summary>
        public static Rectangle ToRectangle(this Rect rect)
        {
            // Each edge is rounded on its own and the size is taken from the rounded edges.
            // Rounding the width instead would turn left 0.4, width 1.2 into 0..1, leaving a gap
            // before a neighbour at 1.6, which rounds to 2.
            var left = (int)Math.Round(rect.Left);
            var top = (int)Math.Round(rect.Top);
            return new Rectangle(left, top, (int)Math.Round(rect.Right) - left, (int)Math.Round(rect.Bottom) - top);
        }
    }
}
