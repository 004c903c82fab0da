/*
 * Style bundle for the result list. It extends the rectangle style with defaulted sub-styles for
 * the button, the button text, the header and each item, and loads or disposes all of them
 * together.
 */
using Cylarel.FieldGamesCommonUI.Controls;

namespace Cylarel.FieldGamesCommonUI.ResultList
{
    public class ResultListRendererStyle : RectangleStyle
    {
        public ButtonStyle ButtonStyle { get; set; } = new ButtonStyle{ Margin = new Thickness(0, 0.006, 0, 0.006) };
        /// <summary>
        /// Used directly as the button's desired height in the renderer, on the same fractional
        /// scale as the computed item heights.
        /// </summary>
        public double ButtonHeight { get; set; } = 0.07;
        public TextBlockStyle ButtonTextStyle { get; set; } = new TextBlockStyle();
        public TextBlockStyle HeaderStyle { get; set; } = new TextBlockStyle() { FontSize = 0.048, Background = new Media.SolidColorBrush(new Microsoft.Xna.Framework.Color(0, 0, 0, 10)), Foreground = new Media.SolidColorBrush(Microsoft.Xna.Framework.Color.Red) };
        public ResultListItemStyle ItemStyle { get; set; } = new ResultListItemStyle();

        /// <summary>
        /// Sub-styles load before the base style. Because Dispose sets them to null, loading works
        /// only on a style that has not been disposed.
        /// </summary>
        public override void LoadResources(BaseGamePanel gameField)
        {
            ButtonStyle.LoadResources(gameField);
            ButtonTextStyle.LoadResources(gameField);
            HeaderStyle.LoadResources(gameField);
            ItemStyle.LoadResources(gameField);
            base.LoadResources(gameField);
        }

        /// <summary>
        /// Each sub-style is disposed and then set to null, so a second call skips the ones already
        /// released.
        /// </summary>
        public override void Dispose()
        {
            if (ButtonStyle != null)
            {
                ButtonStyle.Dispose();
                ButtonStyle = null;
            }

            if (ButtonTextStyle != null)
            {
                ButtonTextStyle.Dispose();
                ButtonTextStyle = null;
            }

            if (HeaderStyle != null)
            {
                HeaderStyle.Dispose();
                HeaderStyle = null;
            }

            if (ItemStyle != null)
            {
                ItemStyle.Dispose();
                ItemStyle = null;
            }
        }

    }
}
