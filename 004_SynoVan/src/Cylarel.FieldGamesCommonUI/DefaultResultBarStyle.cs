/*
 * Default result bar look: docked on the left, with gray header text, a light gray rounded
 * rectangle outlined by a white-to-gray diagonal gradient stroke, and an image name for each
 * result state.
 */
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI
{
    public class DefaultResultBarStyle : ResultBarStyle
    {
        public DefaultResultBarStyle()
        {
            // Docking on the left gives the bar a vertical Orientation. In
            // BaseGamePanel.MeasureViewport, it also shifts the viewport right by the bar's width.
            // Assigning Dock runs OnDockingChanged as well.
            this.Dock = Controls.Dock.Left;

            this.HeaderStyle.Foreground = new SolidColorBrush(Color.Gray);
            this.RectangleStyle.RadiusX = 20;
            this.RectangleStyle.RadiusY = 20;
            this.RectangleStyle.Background = new SolidColorBrush(Color.LightGray);
            this.RectangleStyle.Stroke = new LinearGradientBrush()
            {
                GradientStops = new GradientStopCollection()
                {
                    new GradientStop() { Color = Color.White, Offset = 0.0 },
                    new GradientStop() { Color = Color.Gray, Offset = 1.0 }
                },
                StartPoint = new Vector2(0, 0),
                EndPoint = new Vector2(1, 1),
                MappingMode = BrushMappingMode.RelativeToBoundingBox,
            };
            this.RectangleStyle.StrokeThickness = 0.005;

            // Each of the four states is given an image name equal to the state's own name.
            this.StateImageNames[ResultBarState.Champion] = "Champion";
            this.StateImageNames[ResultBarState.Looser] = "Looser";
            this.StateImageNames[ResultBarState.Pretender] = "Pretender";
            this.StateImageNames[ResultBarState.Winner] = "Winner";
        }
    }
}
