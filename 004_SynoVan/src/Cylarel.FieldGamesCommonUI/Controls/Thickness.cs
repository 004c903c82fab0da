/*
 * Four side values held in a struct. Because it is a value type, a copy read from a property
 * cannot be changed in place, so change a margin by assigning a whole new Thickness.
 */
namespace Cylarel.FieldGamesCommonUI.Controls
{
    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Bottom { get; set; }

        public double Left { get; set; }

        public double Right { get; set; }

        public double Top { get; set; }
    }
}
