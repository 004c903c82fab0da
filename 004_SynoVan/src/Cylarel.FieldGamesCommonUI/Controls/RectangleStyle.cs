/*
 * Rectangle style adding RadiusX and RadiusY to the control style's margin.
 */
namespace Cylarel.FieldGamesCommonUI.Controls
{
    public class RectangleStyle : ControlStyle
    {
        public double RadiusX{ get; set; }

        public double RadiusY { get; set; }
    }
}
