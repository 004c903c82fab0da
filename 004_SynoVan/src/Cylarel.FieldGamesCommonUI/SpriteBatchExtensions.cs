/*
 * Adds line and polyline drawing to SpriteBatch by stretching and rotating a single 1x1 white
 * texture. That texture is created on first use from the first batch's graphics device, then kept
 * in a static field and reused for every call.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI
{
    public static class SpriteBatchExtensions
    {
        private static Texture2D pixel;

        public static void DrawLine(this SpriteBatch spriteBatch, Vector2 point1, Vector2 point2, Color color, float thickness)
        {
            if (pixel == null)
            {
                CreatePixel(spriteBatch);
            }

            // The pixel is scaled to length by thickness and rotated about point1. For example,
            // (0,0) to (3,4) gives length 5 and an angle of about 0.93 radians.
            var distance = (point2 - point1).Length();
            var angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            spriteBatch.Draw(pixel, point1, null, color, angle, Vector2.Zero, new Vector2(distance, thickness), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Joins consecutive points into an open polyline; fewer than two points draw nothing.
        /// </summary>
        public static void DrawPoints(this SpriteBatch spriteBatch, List<Vector2> points, Color color, float thickness)
        {
            if (points.Count > 1)
            {
                for (var i = 1; i < points.Count; i++)
                {
                    spriteBatch.DrawLine(points[i - 1], points[i], color, thickness);
                }
            }
        }

        private static void CreatePixel(SpriteBatch spriteBatch)
        {
            pixel = new Texture2D(spriteBatch.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            pixel.SetData(new[] { Color.White });
        }
    }
}
