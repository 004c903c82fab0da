/*
 * Places free-moving objects on screen by scaling model coordinates to pixels. Measure fixes the
 * viewport's screen origin and a pixels-per-model-unit factor, and GetDestinationRectangle uses
 * both, so Measure has to run before any rectangle is requested. IsInViewport checks an object
 * against the model's viewport.
 */
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI
{
    public class FreeAnimatorMeasure : AnimatorMeasure
    {
        #region Properties

        public Size LevelSize { get; private set; } = Size.Empty;

        #endregion Properties

        #region Methods

        public override Rect GetDestinationRectangle(BaseAnimatedObject animatedObject)
        {
            // Stays empty when the animator isn't a BaseAnimator or has no valid size.
            var result = Rect.Empty;

            var animator = animatedObject.Animator as BaseAnimator;
            if (animator != null)
            {
                if (animator.DesiredSize.IsValid)
                {
                    // Side effect: the animator's location is overwritten with the object's
                    // viewport-mapped position before it is scaled.
                    animator.DesiredLocation = animatedObject.MapToViewport().ToVector2();

                    var location = animator.GetAbsoluteLocation(LevelSize);
                    location += ViewportLocation;
                    var size = animator.GetAbsoluteSize(LevelSize);
                    result = new Rect(location, size);
                }
            }
            return result;
        }

        internal override bool IsInViewport(BaseAnimatedObject animatedObject)
        {
            // Strict overlap test: an object at X 9 with width 1 against a viewport starting at X
            // 10 gives 10 > 10, so an edge that only touches counts as outside.
            if (animatedObject.Position.X + animatedObject.Size.Width > animatedObject.GameModel.Viewport.X)
                if (animatedObject.Position.X < animatedObject.GameModel.Viewport.X + animatedObject.GameModel.Viewport.Width)
                    if (animatedObject.Position.Y + animatedObject.Size.Height > animatedObject.GameModel.Viewport.Y)
                        return (animatedObject.Position.Y < animatedObject.GameModel.Viewport.Y + animatedObject.GameModel.Viewport.Height);
            return false;
        }

        internal override void Measure(BaseGamePanel gamePanel)
        {
            base.Measure(gamePanel);

            var realSize = gamePanel.Viewport.GetAbsoluteSize(gamePanel.Canvas.Size);
            // Pixels per model unit: an 800-pixel-wide viewport showing 20 model units gives a
            // width factor of 40.
            LevelSize = new Size(realSize.Width / gamePanel.Model.Viewport.Width, realSize.Height / gamePanel.Model.Viewport.Height);
        }

        #endregion Methods
    }
}
