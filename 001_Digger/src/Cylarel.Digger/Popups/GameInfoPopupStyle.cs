using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;

namespace Cylarel.Digger.Popups
{
    /// <summary>
    /// The look of the game information popup: a background image stretched over the popup, a frame and the text style
    /// of its items.
    /// </summary>
    public class GameInfoPopupStyle : PopupWindowStyle
    {
        #region Constants

        /// <summary>
        /// The bitmap name is the same as the normal image of the popup's button style.
        /// </summary>
        private const string BackgroundImage = "SkyBlueTransparent";

        #endregion

        #region	Constructors and Destructors

        /// <summary>
        /// GameInfoPopup derives its margins, sizes and positions from StrokeThickness, so changing
        /// it moves the whole layout.
        /// </summary>
        public GameInfoPopupStyle()
        {
            Background = new ImageBrush { Bitmap = BackgroundImage };
            Stroke = new SolidColorBrush(Color.Gold);
            StrokeThickness = 0.006;
            // This is above the on-screen controller's ZIndex of 5.
            ZIndex = 10;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the size, in pixels, of the background image.
        /// </summary>
        public static Size BackgroundImageSize { get; } = new Size(256, 64);

        /// <summary>
        /// The header and the result list items share this one instance. Editing it changes both.
        /// </summary>
        public TextBlockStyle TextStyle { get; } = new TextBlockStyle
        {
            FontSize = 0.006,
            Background = new SolidColorBrush(new Color(0, 0, 0, 10)),
            Foreground = new SolidColorBrush(Color.White),
            ZIndex = 1
        };

        #endregion
    }
}
