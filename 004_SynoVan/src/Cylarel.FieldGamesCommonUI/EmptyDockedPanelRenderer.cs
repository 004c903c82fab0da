using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI
{
    public class EmptyDockedPanelRenderer : DockedPanelRenderer
    {
        public override Size GetSizeInCells()
        {
            return new Size(0, 0);
        }

        public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
        {
            
        }

        public override void UpdateAppearance(BaseGamePanel gamePanel, System.TimeSpan elapsedTime)
        {
            
        }
    }
}
