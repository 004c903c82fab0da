/*
 * Animates a bullet as a cell-measured moving object drawn at a quarter cell in each dimension.
 */
using Cylarel.FieldGamesCommonUI;

namespace Cylarel.Digger
{
    public class BulletAnimator : MovingObjectAnimator
    {
        public BulletAnimator(AnimatorParameters parameters) : base(parameters)
        {
            this.AnimationMeasure = new CellAnimatorMeasure()
            {
                ObjectSize = new Size(0.25, 0.25)   // quarter of a cell
            };
        }
    }
}
