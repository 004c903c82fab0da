/*
 * Draws a popup window as a single rectangle texture built from its style and stroke thickness; it
 * is created once and then reused.
 */
using Microsoft.Xna.Framework;
using System;
using Cylarel.FieldGamesCommonUI.Controls;

namespace Cylarel.FieldGamesCommonUI
{
    public class PopupWindow : CachedTextureRenderer
    {
        #region Properties

        public new PopupWindowStyle Style
        {
            get
            {
                // Explicit cast: reading it throws InvalidCastException if the base style is of
                // another type.
                return (PopupWindowStyle)base.Style;
            }
            set
            {
                base.Style = value;
            }
        }

        #endregion Properties

        #region Methods

        public override void UpdateAppearance(BaseGamePanel gamePanel, TimeSpan elapsedTime)
        {
        }
        protected override void VerifyTexture(BaseGamePanel gamePanel)
        {
            // Built only when no cached texture exists, at the window's size from origin zero.
            if (CachedTexture == null)
            {
                var dest = new Rect(Vector2.Zero, Size);
                CachedTexture = Utilities.CreateRectangleTexture(gamePanel, dest, StrokeThickness, Style);
            }
        }

        #endregion Methods
    }
}
