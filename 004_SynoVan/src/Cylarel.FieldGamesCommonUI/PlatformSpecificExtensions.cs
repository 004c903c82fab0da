using System;
using System.Collections.Generic;
using Cylarel.FieldGamesCommonUI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI
{
    /// <summary>
    /// Text measuring with the game's sprite font. A font size is the height of a text line in pixels.
    /// </summary>
    public static class PlatformSpecificExtensions
    {
        #region Fields

        /// <summary>
        /// The content asset of the font (DejaVu Sans, Latin and Cyrillic).
        /// </summary>
        public const string FontAssetName = "Fonts/DejaVuSans";

        private static Dictionary<char, SpriteFont.Glyph> glyphs;

        #endregion

        #region Properties

        /// <summary>
        /// The font that texts are measured and drawn with (every font family is drawn with it).
        /// </summary>
        public static SpriteFont Font { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Loads the font; the panel calls it when it loads its resources.
        /// </summary>
        public static void LoadFont(ContentManager content)
        {
            Font = content.Load<SpriteFont>(FontAssetName);
            glyphs = Font.GetGlyphs();
        }

        /// <summary>
        /// Measures the text at the style's font size (a share of the canvas height) and scales the font
        /// proportionally so that the text fills the given size as far as both its width and height allow.
        /// </summary>
        /// <param name="canvasSize">Canvas size in pixels.</param>
        /// <param name="text">The text.</param>
        /// <param name="absoluteSize">The size in pixels the text has to fit in.</param>
        /// <param name="fontFamily">The font family.</param>
        /// <param name="fontSize">The font size to measure with, as a share of the canvas height.</param>
        public static TextMeasurementsResult GetFontSizeProportionally(Size canvasSize, string text, Size absoluteSize,
            string fontFamily, double fontSize)
        {
            var measuredFontSize = fontSize * canvasSize.Height;
            var layoutSize = LayoutText(text, null);
            var scale = Math.Min(absoluteSize.Width / (layoutSize.X * measuredFontSize / Font.LineSpacing),
                                 absoluteSize.Height / (layoutSize.Y * measuredFontSize / Font.LineSpacing));

            var result = new TextMeasurementsResult { AbsoluteFontSize = measuredFontSize * scale };
            UpdateStringMeasurements(result, text, fontFamily, canvasSize);
            return result;
        }

        /// <summary>
        /// Measures the text at the result's absolute font size and fills in the rest of the result: the text
        /// size, the ascent (line top to baseline), the descent (baseline to line bottom) and the reference
        /// point (where the baseline of the first line starts).
        /// </summary>
        public static void UpdateStringMeasurements(TextMeasurementsResult result, string text, string fontFamily,
            Size canvasSize)
        {
            var scale = result.AbsoluteFontSize / Font.LineSpacing;
            var layoutSize = LayoutText(text, null);
            // Rounded to a ten-thousandth of a pixel, so that a text fitted to a size is not a hair larger.
            var width = Math.Round(layoutSize.X * scale, 4);
            var height = Math.Round(layoutSize.Y * scale, 4);
            var baseline = glyphs.TryGetValue('H', out var glyph)
                ? glyph.Cropping.Y + glyph.BoundsInTexture.Height
                : Font.LineSpacing;

            result.RelativeFontSize = result.AbsoluteFontSize / canvasSize.Height;
            result.AbsoluteTextSize = new Size(width, height);
            result.RelativeTextSize = new Size(width / canvasSize.Width, height / canvasSize.Height);
            result.Ascent = (float)(baseline * scale);
            result.Descent = (float)((Font.LineSpacing - baseline) * scale);
            result.ReferencePoint = new Vector2(0, result.Ascent);
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Lays the text out in the font's pixels: hands each glyph with the top left corner of its image to
        /// <paramref name="placeGlyph"/> and returns the size of the text (lines are <c>LineSpacing</c> high).
        /// </summary>
        internal static Vector2 LayoutText(string text, Action<SpriteFont.Glyph, Vector2> placeGlyph)
        {
            var pen = Vector2.Zero;
            var width = 0f;
            var lineStart = true;
            foreach (var character in text ?? string.Empty)
            {
                if (character == '\r')
                {
                    continue;
                }

                if (character == '\n')
                {
                    pen = new Vector2(0, pen.Y + Font.LineSpacing);
                    lineStart = true;
                    continue;
                }

                if (!glyphs.TryGetValue(character, out var glyph)
                    && !(Font.DefaultCharacter.HasValue && glyphs.TryGetValue(Font.DefaultCharacter.Value, out glyph)))
                {
                    continue;
                }

                pen.X += lineStart ? Math.Max(glyph.LeftSideBearing, 0) : Font.Spacing + glyph.LeftSideBearing;
                lineStart = false;

                var imageLocation = pen + new Vector2(glyph.Cropping.X, glyph.Cropping.Y);
                placeGlyph?.Invoke(glyph, imageLocation);

                pen.X += glyph.Width + glyph.RightSideBearing;
                width = Math.Max(width, Math.Max(pen.X, imageLocation.X + glyph.BoundsInTexture.Width));
            }

            return new Vector2(width, pen.Y + Font.LineSpacing);
        }

        #endregion
    }
}
