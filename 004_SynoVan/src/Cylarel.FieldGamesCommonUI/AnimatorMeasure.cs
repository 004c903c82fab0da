using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI
{
    /// <summary>
    /// Works out where an animator draws its object on the screen.
    /// </summary>
    public abstract class AnimatorMeasure
    {
        #region Properties

        /// <summary>
        /// Gets the absolute location of the game panel's viewport, in pixels.
        /// </summary>
        public Vector2 ViewportLocation { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the rectangle, in pixels, the object is drawn in.
        /// </summary>
        public abstract Rect GetDestinationRectangle(BaseAnimatedObject animatedObject);

        /// <summary>
        /// Decided by each subclass for its own kind of object.
        /// </summary>
        internal abstract bool IsInViewport(BaseAnimatedObject animatedObject);

        internal virtual void Measure(BaseGamePanel gamePanel)
        {
            // The surface's absolute location, plus the viewport's location scaled by the canvas's
            // absolute size. A surface at (10, 20), a DesiredLocation of (0.1, 0) and a canvas
            // width of 800 give (90, 20).
            ViewportLocation = gamePanel.Surface.GetAbsoluteLocation(gamePanel.Canvas.Size)
                + gamePanel.Viewport.DesiredLocation * gamePanel.Canvas.GetAbsoluteSize(gamePanel.Canvas.Size).ToVector2();
        }

        #endregion Methods
    }
}
