/*
 * Draws a rectangle filling the control's Size, built once into a cached texture from the stroke
 * thickness and a typed RectangleStyle.
 */
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    public class RectangleRenderer : CachedTextureRenderer
    {
        /// <summary>
        /// The getter casts, so a base style of another type throws InvalidCastException.
        /// </summary>
        public new RectangleStyle Style
        {
            get
            {
                return (RectangleStyle)base.Style;
            }
            set
            {
                base.Style = value;
            }
        }

        protected override void VerifyTexture(BaseGamePanel gamePanel)
        {
            if (CachedTexture == null)
            {
                var rect = new Rect(Vector2.Zero, Size);
                CachedTexture = Utilities.CreateRectangleTexture(gamePanel, rect, StrokeThickness, Style);
            }
        }
    }
}
