/*
 * Text measurement result filled by the platform helpers, holding font size and text size in both
 * absolute and relative form, plus ascent, descent and a reference point.
 */
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    public class TextMeasurementsResult
    {
        public double AbsoluteFontSize { get; set; }

        public Size AbsoluteTextSize { get; set; }

        public float Ascent { get; set; }

        public float Descent { get; set; }

        public Vector2 ReferencePoint { get; set; }

        public double RelativeFontSize { get; set; }

        public Size RelativeTextSize { get; set; }
    }
}
