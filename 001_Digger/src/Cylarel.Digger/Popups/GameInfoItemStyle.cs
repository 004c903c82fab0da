using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Controls;

namespace Cylarel.Digger.Popups
{
    /// <summary>
    /// The look of an item of the game information popup: its text and its frame.
    /// </summary>
    public class GameInfoItemStyle : ControlStyle
    {
        #region Properties

        public TextBlockStyle TextStyle { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The base style is disposed first and the text style second; LoadResources runs in the
        /// reverse order. A null TextStyle is skipped.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            TextStyle?.Dispose();
        }

        /// <summary>
        /// The text style's resources are loaded before the base style's.
        /// </summary>
        public override void LoadResources(BaseGamePanel gameField)
        {
            TextStyle?.LoadResources(gameField);
            base.LoadResources(gameField);
        }

        #endregion
    }
}
