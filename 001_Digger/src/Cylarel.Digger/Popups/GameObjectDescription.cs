using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Controls;
using Microsoft.Xna.Framework;

namespace Cylarel.Digger.Popups
{
    /// <summary>
    /// A row of the game information popup: the image of a game object and its localized description
    /// (the string named after the row with "Text" added).
    /// </summary>
    public class GameObjectDescription : ControlRenderer
    {
        #region Constants

        /// <summary>
        /// The height of a row relative to the canvas.
        /// </summary>
        private const float RowHeight = 0.08f;

        #endregion

        #region Fields

        private readonly Image image = new Image();
        private readonly TextBlock text = new TextBlock { VerticalAlignment = FieldGamesCommonUI.Controls.VerticalAlignment.Center };

        #endregion

        #region	Constructors and Destructors

        /// <param name="name">The name of the row.</param>
        /// <param name="index">The place of the row in the list; the header is -1.</param>
        public GameObjectDescription(string name, int index)
        {
            Name = name;
            Index = index;
            Children.Add(image);
            Children.Add(text);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the size of the image relative to the height of the row.
        /// </summary>
        public Size ImageSizeMultiplier { get; set; } = new Size(1, 1);

        public int Index { get; }

        /// <summary>
        /// Gets or sets the place of the first row inside the popup.
        /// </summary>
        public Vector2 ShiftOfTheItemsList { get; set; }

        public new GameObjectDescriptionStyle Style
        {
            get => (GameObjectDescriptionStyle)base.Style;
            set => base.Style = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Parent must be set, because the row takes its parent's width. Style must be set, because
        /// its Image and TextStyle are read here.
        /// </summary>
        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            DesiredSize = new Size(Parent.DesiredSize.Width, RowHeight);
            // Rows are stacked by index. With no shift the header (-1) sits at y 0, row 0 at 0.08
            // and row 2 at 0.24.
            DesiredLocation = ShiftOfTheItemsList + new Vector2(0, (Index + 1) * RowHeight);

            var imageHeight = RowHeight * ImageSizeMultiplier.Height;
            image.Texture = Style.Image;
            // The width is scaled by height / width of the available size so a 1 x 1 multiplier
            // stays square on screen. For 800 x 480 the image is 0.08 high and 0.08 * 480 / 800 =
            // 0.048 wide.
            image.DesiredSize = new Size(imageHeight * ImageSizeMultiplier.Width * availableSize.Height / availableSize.Width, imageHeight);
            text.Style = Style.TextStyle;
            // The text starts where the image ends and fills the rest of the row.
            text.DesiredLocation = new Vector2(image.DesiredSize.Width, 0);
            text.DesiredSize = new Size(DesiredSize.Width - image.DesiredSize.Width, RowHeight);
            text.Text = gamePanel.GetLocalizedString(Name + "Text");

            base.Measure(gamePanel, availableSize);
        }

        #endregion
    }
}
