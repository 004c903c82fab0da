/*
 * Animates a bonus as a moving object measured in cells, with a single fixed frame.
 */
using Cylarel.FieldGamesCommonUI;

namespace Cylarel.Digger
{
    public class BonusAnimator : MovingObjectAnimator
    {
        public BonusAnimator(AnimatorParameters parameters)
            : base(parameters)
        {
            this.AnimationMeasure = new CellAnimatorMeasure();
        }

        public override void UpdateAppearance(BaseGamePanel gamePanel, System.TimeSpan elapsedTime)
        {
            // Elapsed time is ignored, so the bonus always shows its first sprite.
            this.SpriteIdx = 0;
        }
    }
}
