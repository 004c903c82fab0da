/*
 * Rasterises rounded rectangles, ellipses and text into new textures on the CPU, pixel by pixel.
 * Each public method turns the style's brushes into painter functions that give a premultiplied
 * colour at a point, computes each pixel's coverage, blends the painters by it and uploads the
 * colours through CreateTexture. Shapes get their coverage from GetCoverage for an outer rounded
 * rectangle and one inset by the stroke. Text gets it from LayoutText placing glyphs that
 * StampGlyph samples from a CPU copy of the font texture. That copy is cached in two static fields
 * and refreshed when the font object changes, so PlatformSpecificExtensions.LoadFont must have run
 * first.
 */
using System;
using System.Linq;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI
{
    /// <summary>
    /// Draws shapes and texts into textures. The pixels are computed on the CPU (premultiplied alpha, as
    /// SpriteBatch blends): the shape's edge is antialiased, its stroke lies inside its bounds.
    /// </summary>
    public static class Utilities
    {
        #region Fields

        /// <summary>
        /// The font that fontPixels was read from, compared by reference to notice a new font.
        /// </summary>
        private static SpriteFont fontOfPixels;

        /// <summary>
        /// CPU copy of the font texture, read by SampleGlyphAlpha.
        /// </summary>
        private static Color[] fontPixels;

        #endregion

        #region Public methods

        /// <summary>
        /// A texture of the size of <paramref name="rect"/> holding a rectangle with the style's corner radii,
        /// filled with its background and outlined with its stroke.
        /// </summary>
        public static Texture2D CreateRectangleTexture(BaseGamePanel gamePanel, Rect rect, double strokeThickness,
            RectangleStyle style)
        {
            return CreateShapeTexture(gamePanel, rect, strokeThickness, style, style.RadiusX, style.RadiusY);
        }

        /// <summary>
        /// A texture of the size of <paramref name="rect"/> holding the ellipse inscribed in it, filled with
        /// the style's background and outlined with its stroke.
        /// </summary>
        public static Texture2D CreateEllipseTexture(BaseGamePanel gamePanel, Rect rect, double strokeThickness,
            ControlStyle style)
        {
            // Radii of half the width and height make the corners meet, so a 40 by 20 rectangle
            // gets radii 20 and 10 and turns into its ellipse.
            return CreateShapeTexture(gamePanel, rect, strokeThickness, style, rect.Width / 2, rect.Height / 2);
        }

        /// <summary>
        /// A texture of the text block's size holding its text at its font size, painted with the style's
        /// foreground over its background.
        /// </summary>
        public static Texture2D CreateTextTexture(BaseGamePanel gamePanel, TextBlock textBlock)
        {
            var width = TextureLength(textBlock.Size.Width);
            var height = TextureLength(textBlock.Size.Height);
            var area = new Rect(0, 0, textBlock.Size.Width, textBlock.Size.Height);
            var foreground = CreatePainter(gamePanel, textBlock.Style.Foreground, area);
            var background = CreatePainter(gamePanel, textBlock.Style.Background, area);

            var font = PlatformSpecificExtensions.Font;
            if (fontOfPixels != font)
            {
                fontPixels = new Color[font.Texture.Width * font.Texture.Height];
                font.Texture.GetData(fontPixels);
                fontOfPixels = font;
            }

            // Starts at zero everywhere; only the glyph stamps raise it.
            var coverage = new float[width * height];
            // Layout works in font pixels, and this turns them into texture pixels: a font size of
            // 24 with a line spacing of 48 gives 0.5.
            var scale = (float)(textBlock.FontSize / font.LineSpacing);
            PlatformSpecificExtensions.LayoutText(textBlock.Text,
                (glyph, location) => StampGlyph(coverage, width, height, font.Texture.Width, glyph.BoundsInTexture, location * scale, scale));

            var pixels = new Color[width * height];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var point = new Vector2(x + 0.5f, y + 0.5f);
                    var alpha = coverage[y * width + x];
                    // Coverage 1 shows only the foreground, 0 only the background; both colours
                    // are premultiplied, so they add directly.
                    pixels[y * width + x] = new Color(foreground(point) * alpha + background(point) * (1 - alpha));
                }
            }

            return CreateTexture(gamePanel, width, height, pixels);
        }

        #endregion

        #region Private methods

        private static Texture2D CreateShapeTexture(BaseGamePanel gamePanel, Rect rect, double strokeThickness,
            UIElementStyle style, double radiusX, double radiusY)
        {
            var width = TextureLength(rect.Width);
            var height = TextureLength(rect.Height);
            var area = new Rect(0, 0, rect.Width, rect.Height);
            var fill = CreatePainter(gamePanel, style.Background, area);
            var stroke = CreatePainter(gamePanel, style.Stroke, area);
            // A negative thickness is treated as no stroke.
            var thickness = Math.Max(strokeThickness, 0);

            var pixels = new Color[width * height];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var point = new Vector2(x + 0.5f, y + 0.5f);
                    var outer = GetCoverage(point, area, radiusX, radiusY);
                    // The inner shape is inset by the thickness on every side, with radii smaller
                    // by the thickness. With no stroke it equals the outer one, so the stroke term
                    // below vanishes.
                    var inner = thickness > 0
                        ? GetCoverage(point, new Rect((float)thickness, (float)thickness, (float)(rect.Width - 2 * thickness), (float)(rect.Height - 2 * thickness)),
                            radiusX - thickness, radiusY - thickness)
                        : outer;
                    // inner is the fill's share and outer − inner the stroke ring's: a pixel fully
                    // inside the outer edge but half inside the inner one gets half fill and half
                    // stroke.
                    pixels[y * width + x] = new Color(fill(point) * inner + stroke(point) * (outer - inner));
                }
            }

            return CreateTexture(gamePanel, width, height, pixels);
        }

        private static Texture2D CreateTexture(BaseGamePanel gamePanel, int width, int height, Color[] pixels)
        {
            var texture = new Texture2D(gamePanel.Graphics.GraphicsDevice, width, height, false, SurfaceFormat.Color);
            texture.SetData(pixels);
            return texture;
        }

        private static int TextureLength(double length)
        {
            // Rounds up with a minimum of one pixel: 10.2 gives 11, and 0 or less gives 1.
            return Math.Max(1, (int)Math.Ceiling(length));
        }

        /// <summary>
        /// The share of a pixel (given by its centre) covered by a rectangle with rounded (elliptic) corners.
        /// </summary>
        private static float GetCoverage(Vector2 pixelCentre, Rect rect, double radiusX, double radiusY)
        {
            // A degenerate rectangle covers nothing. This also holds for the inner rectangle of a
            // stroke thicker than half the shape.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return 0;
            }

            // Radii beyond half the size are cut back, and negative ones (a radius smaller than
            // the stroke) become square corners.
            radiusX = Math.Clamp(radiusX, 0, rect.Width / 2);
            radiusY = Math.Clamp(radiusY, 0, rect.Height / 2);
            var x = pixelCentre.X - rect.X;
            var y = pixelCentre.Y - rect.Y;
            // dx and dy measure how far the point lies beyond the straight band between the corner
            // centres; both are zero inside it.
            var dx = x - Math.Clamp(x, radiusX, rect.Width - radiusX);
            var dy = y - Math.Clamp(y, radiusY, rect.Height - radiusY);

            double distance;
            if (radiusX > 0 && radiusY > 0 && dx != 0 && dy != 0)
            {
                // In a corner: distance to the corner's ellipse, to first order (the implicit function
                // divided by its gradient).
                var u = dx / radiusX;
                var v = dy / radiusY;
                var length = Math.Sqrt(u * u + v * v);
                var gradient = Math.Sqrt(u * u / (radiusX * radiusX) + v * v / (radiusY * radiusY)) / length;
                // Example with radii 10 and 10, dx 6 and dy 8: u 0.6, v 0.8, length 1, gradient
                // 0.1, distance 0, so the pixel is on the edge.
                distance = (length - 1) / gradient;
            }
            else
            {
                // Signed distance to the nearest side of the box, negative inside.
                distance = Math.Max(Math.Abs(x - rect.Width / 2) - rect.Width / 2, Math.Abs(y - rect.Height / 2) - rect.Height / 2);
            }

            // A centre on the edge gives 0.5, half a pixel inside gives 1 and half a pixel outside
            // gives 0.
            return (float)Math.Clamp(0.5 - distance, 0, 1);
        }

        /// <summary>
        /// A function giving the brush's premultiplied colour at a point of <paramref name="area"/>; no brush
        /// paints nothing.
        /// </summary>
        private static Func<Vector2, Vector4> CreatePainter(BaseGamePanel gamePanel, Brush brush, Rect area)
        {
            // Cases are tried in order. A gradient with no stops matches neither gradient case and
            // paints transparent.
            switch (brush)
            {
                case SolidColorBrush solid:
                    var color = Premultiply(solid.Color);
                    return point => color;
                case GradientBrush gradient when gradient.GradientStops.Count > 1:
                    return CreateGradientPainter(gradient, area);
                case GradientBrush gradient when gradient.GradientStops.Count == 1:
                    var stopColor = Premultiply(gradient.GradientStops[0].Color);
                    return point => stopColor;
                case ImageBrush image:
                    return CreateImagePainter(gamePanel, image);
                default:
                    return point => Vector4.Zero;
            }
        }

        private static Func<Vector2, Vector4> CreateGradientPainter(GradientBrush brush, Rect area)
        {
            // Stops are sorted by offset and premultiplied once, not per pixel.
            var stops = brush.GradientStops.OrderBy(s => s.Offset)
                             .Select(s => (Offset: (float)s.Offset, Color: Premultiply(s.Color))).ToArray();

            Func<Vector2, float> getOffset;
            if (brush is LinearGradientBrush linear)
            {
                var points = linear.GetGradientPoints(area);
                var direction = points.EndPoint - points.StartPoint;
                var lengthSquared = direction.LengthSquared();
                // Projects the point onto the start–end line, so the start point gets 0 and the
                // end point 1. A zero-length line gives 0 everywhere.
                getOffset = point => lengthSquared > 0 ? Vector2.Dot(point - points.StartPoint, direction) / lengthSquared : 0;
            }
            else
            {
                var points = ((RadialGradientBrush)brush).GetGradientPoints(area);
                // The offset is the distance from the centre in radii: 0 at the centre and 1 on
                // the radius.
                getOffset = point => Vector2.Distance(point, points.Center) / points.Radius;
            }

            // The brush's rotation (degrees) turns the gradient around the transformation's origin.
            var transform = brush.Transform;
            // With XNA's row-vector matrices the point is moved to the origin, turned by the
            // negative angle and moved back. Turning the sample point backwards turns the gradient
            // forwards.
            var rotation = !transform.IsIdentity && !ViewModelBase.AreEquals(transform.Rotation, 0)
                ? Matrix.CreateTranslation(-transform.Origin.X, -transform.Origin.Y, 0)
                  * Matrix.CreateRotationZ(MathHelper.ToRadians(-transform.Rotation))
                  * Matrix.CreateTranslation(transform.Origin.X, transform.Origin.Y, 0)
                : Matrix.Identity;

            return point =>
            {
                var offset = Spread(getOffset(Vector2.Transform(point, rotation)), brush.SpreadMethod);
                // Offsets at or before the first stop take its colour.
                if (offset <= stops[0].Offset)
                {
                    return stops[0].Color;
                }

                for (var i = 1; i < stops.Length; i++)
                {
                    if (offset <= stops[i].Offset)
                    {
                        var span = stops[i].Offset - stops[i - 1].Offset;
                        // Example: stops at 0.2 and 0.6 with offset 0.3 give a blend factor of
                        // 0.25. Two stops at the same offset give the later colour.
                        return Vector4.Lerp(stops[i - 1].Color, stops[i].Color, span > 0 ? (offset - stops[i - 1].Offset) / span : 1);
                    }
                }

                // Past the last stop the last colour holds.
                return stops[stops.Length - 1].Color;
            };
        }

        private static Func<Vector2, Vector4> CreateImagePainter(BaseGamePanel gamePanel, ImageBrush brush)
        {
            // The image texels are copied to the CPU once per painter and read by the closure
            // below.
            var texture = gamePanel.Content.Load<Texture2D>(brush.Bitmap);
            var texels = new Color[texture.Width * texture.Height];
            texture.GetData(texels);

            // The image is scaled, then rotated (degrees) around the area's origin: undo both for each point.
            var toImage = Matrix.CreateRotationZ(MathHelper.ToRadians(-brush.Transform.Rotation))
                          * Matrix.CreateScale(1 / brush.Transform.Scale.X, 1 / brush.Transform.Scale.Y, 1);

            return point =>
            {
                // Maps an area point back to image pixels, and the tile mode then folds it into
                // the image.
                var imagePoint = Vector2.Transform(point, toImage);
                var column = Tile((int)Math.Floor(imagePoint.X), texture.Width, brush.TileX);
                var row = Tile((int)Math.Floor(imagePoint.Y), texture.Height, brush.TileY);
                return texels[row * texture.Width + column].ToVector4();
            };
        }

        /// <summary>
        /// Brings a gradient offset into the range of the stops as the spread method says.
        /// </summary>
        private static float Spread(float offset, GradientSpreadMethod spreadMethod)
        {
            switch (spreadMethod)
            {
                case GradientSpreadMethod.Repeat:
                    // Repeat keeps the fractional part: 1.3 gives 0.3 and −0.2 gives 0.8.
                    return offset - (float)Math.Floor(offset);
                case GradientSpreadMethod.Reflect:
                    var period = offset - 2 * (float)Math.Floor(offset / 2);
                    // Reflect runs 0 to 1 and back over a period of 2: 1.3 gives 0.7 and 2.4 gives
                    // 0.4.
                    return period > 1 ? 2 - period : period;
                default:
                    // Any other spread method pads by clamping to 0…1.
                    return Math.Clamp(offset, 0, 1);
            }
        }

        private static int Tile(int index, int length, TileMode tileMode)
        {
            switch (tileMode)
            {
                case TileMode.Repeat:
                    // The second modulo keeps negative indices in range: −1 with length 4 gives 3.
                    return (index % length + length) % length;
                case TileMode.Mirror:
                    var period = (index % (2 * length) + 2 * length) % (2 * length);
                    // With length 4, index 5 gives 2 and index −1 gives 0.
                    return period < length ? period : 2 * length - 1 - period;
                default:
                    // Other modes clamp to the border texel.
                    return Math.Clamp(index, 0, length - 1);
            }
        }

        private static Vector4 Premultiply(Color color)
        {
            var vector = color.ToVector4();
            // For example (1, 0, 0, 0.5) becomes (0.5, 0, 0, 0.5).
            return new Vector4(vector.X * vector.W, vector.Y * vector.W, vector.Z * vector.W, vector.W);
        }

        /// <summary>
        /// Adds a glyph's image, scaled, to the coverage of the text texture (averaging a few samples of the
        /// font texture per pixel, bilinearly).
        /// </summary>
        private static void StampGlyph(float[] coverage, int width, int height, int fontWidth, Rectangle glyphBounds,
            Vector2 location, float scale)
        {
            // Shrinking takes more samples per side: a scale of 0.5 gives 2 by 2 samples, a scale
            // of 1 or more gives one, and at most 4 by 4.
            var samples = Math.Clamp((int)Math.Ceiling(1 / scale), 1, 4);
            // The pixel range covered by the scaled glyph image, clipped to the texture.
            var right = Math.Min(width, (int)Math.Ceiling(location.X + glyphBounds.Width * scale));
            var bottom = Math.Min(height, (int)Math.Ceiling(location.Y + glyphBounds.Height * scale));
            for (var y = Math.Max(0, (int)Math.Floor(location.Y)); y < bottom; y++)
            {
                for (var x = Math.Max(0, (int)Math.Floor(location.X)); x < right; x++)
                {
                    var sum = 0f;
                    for (var sy = 0; sy < samples; sy++)
                    {
                        for (var sx = 0; sx < samples; sx++)
                        {
                            // Maps the sample point back into glyph texels; the −0.5 puts texel
                            // centres on whole numbers for the bilinear lookup.
                            var u = (x + (sx + 0.5f) / samples - location.X) / scale - 0.5f;
                            var v = (y + (sy + 0.5f) / samples - location.Y) / scale - 0.5f;
                            sum += SampleGlyphAlpha(glyphBounds, fontWidth, u, v);
                        }
                    }

                    var index = y * width + x;
                    // The maximum rather than the sum keeps overlapping glyphs from going over
                    // full coverage.
                    coverage[index] = Math.Max(coverage[index], sum / (samples * samples));
                }
            }
        }

        private static float SampleGlyphAlpha(Rectangle glyphBounds, int fontWidth, float u, float v)
        {
            var left = (int)Math.Floor(u);
            var top = (int)Math.Floor(v);
            var fx = u - left;
            var fy = v - top;
            // Only the alpha channel is read. Texels outside the glyph count as 0, so its border
            // fades out.
            float Texel(int column, int row) =>
                column < 0 || row < 0 || column >= glyphBounds.Width || row >= glyphBounds.Height
                    ? 0
                    : fontPixels[(glyphBounds.Y + row) * fontWidth + glyphBounds.X + column].A / 255f;

            return MathHelper.Lerp(MathHelper.Lerp(Texel(left, top), Texel(left + 1, top), fx),
                                   MathHelper.Lerp(Texel(left, top + 1), Texel(left + 1, top + 1), fx), fy);
        }

        #endregion
    }
}
