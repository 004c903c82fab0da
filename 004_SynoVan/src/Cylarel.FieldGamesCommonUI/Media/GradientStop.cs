/*
 * A single gradient stop: a color placed at a numeric offset.
 */
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Media
{
    public class GradientStop
    {
        public Color Color { get; set; }

        public double Offset { get; set; }
    }
}
