/*
 * Draws the frame of one field cell as a rectangle texture that is built from the cell size, style
 * and stroke thickness, then reused until measurement is invalidated immediately. Measure places
 * the frame on the grid from the object's cell. Render builds the texture lazily through
 * VerifyTexture, and a click is forwarded to the cell's model.
 */
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Cylarel.FieldGamesCommonUI
{
    public class CellFrameAnimator : MovingObjectAnimator
    {
        public CellFrameAnimator(AnimatorParameters parameters)
            : base(parameters)
        {
            this.Style = new DefaultCellFrameStyle();
            this.AnimationMeasure = new CellAnimatorMeasure();
        }

        /// <summary>
        /// Looks the cell up in the field model. The casts throw if the animated object is not a
        /// BaseMovingObject or its model is not a BaseAnimatedFieldModel.
        /// </summary>
        public BaseCellModel Model
        {
            get
            {
                var movingObject = (BaseMovingObject)this.AnimatedObject;
                var fieldModel = (BaseAnimatedFieldModel)this.AnimatedObject.GameModel;
                return fieldModel[movingObject.Cell];
            }
        }

        public new Controls.RectangleStyle Style
        {
            get
            {
                return (Controls.RectangleStyle)base.Style;
            }
            set
            {
                base.Style = value;
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            this.DisposeTexture();
        }

        /// <summary>
        /// Only an immediate invalidation drops the texture and the image, so the next Render
        /// rebuilds them at the current cell size; a deferred one keeps them.
        /// </summary>
        public override void InvalidateMeasure(bool deferred = false)
        {
            base.InvalidateMeasure(deferred);

            if (!deferred)
            {
                this.DisposeTexture();
                this.StaticImage = null;
            }
        }

        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            base.Measure(gamePanel, availableSize);

            var fieldGamePanel = gamePanel as GameFieldPanel;
            if (fieldGamePanel != null)
            {
                var movingObject = (BaseMovingObject)this.AnimatedObject;
                // Example: a relative cell size of 0.1x0.1 and a cell at column 3, row 2 give a
                // location of (0.3, 0.2).
                this.DesiredSize = fieldGamePanel.RelativeCellSize;
                this.DesiredLocation = fieldGamePanel.RelativeCellSize.ToVector2() * new Vector2(movingObject.Cell.Column, movingObject.Cell.Row);
            }
        }

        public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (this.CanBeRendered)
            {
                this.VerifyTexture(gamePanel);

                // Drawing is skipped until an image is available.
                if (this.StaticImage != null)
                {
                    base.Render(gamePanel, spriteBatch, gameTime);
                }
            }
        }

        protected override void OnClicked()
        {
            this.Model.ExecuteCellPressedCommand();
        }

        /// <summary>
        /// Creates the texture at most once, and only on a GameFieldPanel. An image already
        /// assigned to StaticImage is left in place.
        /// </summary>
        protected void VerifyTexture(BaseGamePanel gamePanel)
        {
            if (cachedTexture == null && this.CanBeRendered)
            {
                var fieldGamePanel = gamePanel as GameFieldPanel;
                if (fieldGamePanel != null)
                {
                    var frame = new Rect(Vector2.Zero, fieldGamePanel.CellSize);
                    cachedTexture = Utilities.CreateRectangleTexture(gamePanel, frame, this.StrokeThickness, this.Style);
                }
            }

            if (this.StaticImage == null)
            {
                this.StaticImage = cachedTexture;
            }
        }

        /// <summary>
        /// Skips disposing a texture that is already disposed, and always clears the field so that
        /// VerifyTexture creates a new one.
        /// </summary>
        void DisposeTexture()
        {
            if (cachedTexture != null && !cachedTexture.IsDisposed)
            {
                cachedTexture.Dispose();
            }

            cachedTexture = null;
        }

        Texture2D cachedTexture;
    }
}
