/*
 * Control that stretches a whole texture over its Location and Size, then lets the base draw its
 * children, region markers and frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    public class Image : ControlRenderer
    {
        public Texture2D Texture { get; set; }

        public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (Visibility == Visibility.Visible)
            {
                // With no texture set, only the base rendering runs.
                if (Texture != null)
                {
                    var rect = new Rect(Location, Size);
                    var textureRect = new Rect(0, 0, Texture.Width, Texture.Height);
                    spriteBatch.Draw(Texture, rect.ToRectangle(), textureRect.ToRectangle(), Color.White, 0, Vector2.Zero, SpriteEffects.None, 0);
                }
            }
            // Runs whatever the visibility; any further check is left to base.Render.
            base.Render(gamePanel, spriteBatch, gameTime);
        }
    }
}
