/*
 * Draws an ellipse filling the control's Size. The ellipse is built once into a cached texture
 * from the stroke thickness and style, and reused while CachedTexture stays set.
 */
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    public class EllipseRenderer : CachedTextureRenderer
    {
        protected override void VerifyTexture(BaseGamePanel gamePanel)
        {
            if (CachedTexture == null)
            {
                var rect = new Rect(Vector2.Zero, Size);
                CachedTexture = Utilities.CreateEllipseTexture(gamePanel, rect, StrokeThickness, Style);
            }
        }
    }
}
