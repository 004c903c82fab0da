/*
 * Animates gold with a Spine skeleton: moving gold loops rotation, broken gold plays break once,
 * and resting gold fades to an empty track.
 */
using Cylarel.FieldGamesBaseModel;
using Cylarel.Digger.Engine;
using Cylarel.FieldGamesCommonUI;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.Digger
{
	public class GoldAnimator : SpineObjectAnimator, IGoldAnimator
	{
		public GoldAnimator(GameFieldPanel gamePanel, Effect spineEffect) : base(gamePanel, spineEffect)
		{
			AnimationMeasure = new CellAnimatorMeasure();
		}

		public bool IsOnTopOfObject(BaseMovingObject movingObject)
		{
			Rect rect = DestinationRect;
			Rect movingObjectRect = new Rect();

			if (movingObject.Animator is MovingObjectAnimator movingObjectAnimator)
			{
				movingObjectRect = movingObjectAnimator.DestinationRect;
			}
			else if (movingObject.Animator is SpineObjectAnimator spineObjectAnimator)
			{
				movingObjectRect = spineObjectAnimator.DestinationRect;
			}

			// Screen y grows downward, so a smaller top edge means the gold sits higher. An
			// animator of neither known type leaves the other rect as a default Rect.
			return rect.Y < movingObjectRect.Y;
		}

		public override void UpdateAnimationSettings(object updateParameters)
		{
			base.UpdateAnimationSettings(updateParameters);

			if (AnimatedObject is Gold gold)
			{
				if (gold.IsMoving)
				{
					AnimationState.SetAnimation(0, "rotation", true);
				}
				else
				{
					if (gold.IsBroken)
					{
						AnimationState.SetAnimation(0, "break", false);
					}
					else
					{
						// Clears track 0 with a 1.5 second mix out.
						AnimationState.SetEmptyAnimation(0, 1.5f);
					}
				}
			}
		}
	}
}
