/*
 * Style for text blocks, adding a foreground brush, font family and font size to the margin.
 */
using Cylarel.FieldGamesCommonUI.Media;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    public class TextBlockStyle : ControlStyle
    {
        public Media.Brush Foreground { get; set; }

        public string FontFamily { get; set; }

        public double FontSize { get; set; }
    }
}
