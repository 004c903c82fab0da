/*
 * Animates an emerald with the cell-based measure and always shows sprite 0.
 */
using Cylarel.FieldGamesCommonUI;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.Digger
{
	public class EmeraldAnimator : MovingObjectAnimator
	{
		public EmeraldAnimator(AnimatorParameters parameters) : base(parameters)
		{
			AnimationMeasure = new CellAnimatorMeasure();
		}

		public override void UpdateAnimationSettings(object updateParameters)
		{
			base.UpdateAnimationSettings(updateParameters);
			// This is set after the base update, so it overrides whatever index that chose.
			SpriteIdx = 0;
		}
	}
}
