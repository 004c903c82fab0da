using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    /// <summary>
    /// Class represents ControlRenderer which caches its texture
    /// </summary>
    public abstract class CachedTextureRenderer : ControlRenderer
    {

        #region Abstract methods

        /// <summary>
        /// Checks if texture is up to date and redraws it if it isn't.
        /// </summary>
        protected abstract void VerifyTexture(BaseGamePanel gamePanel);

        #endregion

        #region Auto properties

        /// <summary>
        /// Cached texture of control.
        /// </summary>
        public Texture2D CachedTexture { get; set; }

        #endregion

        #region IDisposable members

        /// <summary>
        /// The base is disposed first and then the cached texture.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            DisposeTexture();
        }

        #endregion

        #region ControlRenderer overriden methods

        public override void InvalidateMeasure(bool deferred = false)
        {
            base.InvalidateMeasure(deferred);

            // Only an immediate invalidation drops the cached texture. A deferred one keeps
            // drawing the current texture until something else replaces it.
            if(!deferred)
            {
                DisposeTexture();
            }
        }

        /// <summary>
        /// Renders cached texture or recreates it if it is obsolete
        /// </summary>
        /// <param name="gamePanel">Field.</param>
        /// <param name="spriteBatch">Sprite batch.</param>
        /// <param name="gameTime">Game time.</param>
        public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
        {
            if(CanBeRendered)
            {
                // VerifyTexture runs before the null check, so an implementation can create
                // CachedTexture and have it drawn in the same frame.
                VerifyTexture(gamePanel);

                // Кешированная текстура может отсуствовать.
                if(CachedTexture != null)
                {
                    var drawRect = new Rect(Location, Size);
                    // The whole texture is stretched into Location and Size, whatever its pixel
                    // dimensions.
                    spriteBatch.Draw(CachedTexture, drawRect.ToRectangle(), new Rectangle(0, 0, CachedTexture.Width, CachedTexture.Height), Color.White);
                }
            }

            base.Render(gamePanel, spriteBatch, gameTime);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Clearing the reference after Dispose turns later calls, such as Dispose after
        /// InvalidateMeasure, into no-ops.
        /// </summary>
        private void DisposeTexture()
        {
            if(CachedTexture != null)
            {
                CachedTexture.Dispose();
                CachedTexture = null;
            }
        }

        #endregion

    }

}
