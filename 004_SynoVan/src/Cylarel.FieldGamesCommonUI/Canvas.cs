/*
 * Root measured object that holds the canvas Size, with a 1x1 desired size.
 */
namespace Cylarel.FieldGamesCommonUI
{
    public class Canvas : MeasuredObject
    {
        public Canvas()
        {
            this.DesiredSize = new Size(1, 1);
        }

        public Size Size { get; set; }
    }
}
