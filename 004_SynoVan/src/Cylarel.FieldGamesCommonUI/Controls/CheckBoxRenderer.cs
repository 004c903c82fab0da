/*
 * Draws a check box as one of two textures from its CheckBoxStyle. IsChecked chooses the texture,
 * which is stretched over the control's location and size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI.Controls
{

    /// <summary>
    /// Represents checkbox.
    /// </summary>
    public class CheckBoxRenderer : ControlRenderer
    {

        #region Public properties

        /// <summary>
        /// Is <c>true</c> if checkbox is checked.
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// Checkbox's style.
        /// </summary>
        public new CheckBoxStyle Style
        {
            get => (CheckBoxStyle)base.Style;
            set => base.Style = value;
        }

        #endregion

        #region ControlRenderer overriden methods

        public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
        {
            if(CanBeRendered)
            {
                var drawRect = new Rect(Location, Size);
                // If the style has no texture for the current state, for example because that path
                // was empty, nothing is drawn for that state.
                var checkBoxImage = IsChecked ? Style.CheckedImage : Style.UncheckedImage;

                if(checkBoxImage != null)
                {
                    // The clip covers the whole texture from its origin, so the full image is
                    // scaled into the destination rectangle.
                    var imageClip = new Rect(Vector2.Zero, new Size(checkBoxImage.Width, checkBoxImage.Height));
                    spriteBatch.Draw(checkBoxImage, drawRect.ToRectangle(), imageClip.ToRectangle(), Color.White);
                }
            }
        }

        #endregion
    }

}
