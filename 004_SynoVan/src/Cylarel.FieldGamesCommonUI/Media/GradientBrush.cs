/*
 * Base for gradient brushes: holds the color stops, plus the mapping mode and spread method that
 * derived brushes use when they resolve their points.
 */
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Media
{
    public abstract class GradientBrush : Brush
    {
        public GradientBrush()
        {
            this.GradientStops = new GradientStopCollection();
        }

        public GradientStopCollection GradientStops { get; set; }

        public BrushMappingMode MappingMode { get; set; }

        public GradientSpreadMethod SpreadMethod { get; set; }
    }
}
