/*
 * Default look for cell frames: a diagonal gradient from white at the top-left to light gray at
 * the bottom-right, mapped to each frame's bounding box, with a thin gray stroke.
 */
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI
{
    public class DefaultCellFrameStyle : Controls.RectangleStyle
    {
        public DefaultCellFrameStyle()
        {
            this.Background = new Media.LinearGradientBrush()
            {
                GradientStops = new Media.GradientStopCollection()
                {
                    new Media.GradientStop() { Offset = 0, Color = Color.White },
                    new Media.GradientStop() { Offset = 1, Color = Color.LightGray }
                },
                StartPoint = new Vector2(0, 0),
                EndPoint = new Vector2(1, 1),
                MappingMode = Media.BrushMappingMode.RelativeToBoundingBox,
            };
            this.Stroke = new Media.SolidColorBrush(Color.Gray);
            this.StrokeThickness = 0.001;
        }
    }
}
