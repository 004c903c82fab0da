using Cylarel.FieldGamesCommonUI.Controls;

namespace Cylarel.FieldGamesCommonUI.ResultList
{
    public class ResultListItemStyle : ControlStyle
    {
        /// <summary>
        /// Gets or sets the style of the name and the score texts.
        /// </summary>
        public TextBlockStyle TextStyle { get; set; } = new TextBlockStyle { FontSize = ResultBarStyle.HeaderBaseFontSize };

        /// <summary>
        /// The text style is handled before the base style, both when loading and when disposing. A
        /// null text style is skipped.
        /// </summary>
        public override void LoadResources(BaseGamePanel gameField)
        {
            TextStyle?.LoadResources(gameField);
            base.LoadResources(gameField);
        }

        public override void Dispose()
        {
            TextStyle?.Dispose();
            base.Dispose();
        }
    }
}
