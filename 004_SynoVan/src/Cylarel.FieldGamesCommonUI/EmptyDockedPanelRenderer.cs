/*
 * Docked panel that takes no cells, draws nothing and skips appearance updates, while measurement
 * still goes through its base classes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI
{
    public class EmptyDockedPanelRenderer : DockedPanelRenderer
    {
        public override Size GetSizeInCells()
        {
            return Size.Empty;
        }

        public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
        {
            
        }

        public override void UpdateAppearance(BaseGamePanel gamePanel, System.TimeSpan elapsedTime)
        {
            
        }
    }
}
