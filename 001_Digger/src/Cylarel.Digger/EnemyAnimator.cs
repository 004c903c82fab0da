/*
 * Drives an enemy's Spine skeleton. Setup picks the skin, starts the walk animation and sets 0.1
 * second blends between walk, angry and death, and each update then picks the track-0 animation
 * from the enemy's state.
 */
using Cylarel.Digger.Engine;
using Microsoft.Xna.Framework.Graphics;
using Cylarel.FieldGamesCommonUI;

namespace Cylarel.Digger
{
	public class EnemyAnimator : TransformedSpineAnimator
	{
		public EnemyAnimator(GameFieldPanel gamePanel, Effect spineEffect) : base(gamePanel, spineEffect)
		{
			AnimationMeasure = new CellAnimatorMeasure();
		}

		public override void UpdateAnimationSettings(object updateParameters)
		{
			base.UpdateAnimationSettings(updateParameters);

			// A broken enemy plays death once and returns before its mode is checked.
			if (AnimatedObject.IsBroken)
			{
				AnimationState.SetAnimation(0, "death", false);
				return;
			}

			if (AnimatedObject is Enemy enemy)
			{
				// Hobbin loops angry and Nobbin loops walk, while any other mode leaves the
				// current animation running.
				if (enemy.Mode == EneyMode.Hobbin)
				{
					AnimationState.SetAnimation(0, "angry", true);
					return;
				}

				if (enemy.Mode == EneyMode.Nobbin)
				{
					AnimationState.SetAnimation(0, "walk", true);
				}
			}
		}

		protected override void SetupAnimationParameters()
		{
			base.SetupAnimationParameters();

			Skeleton.SetSkin("leprechaun");

			AnimationState.SetAnimation(0, "walk", true);

			AnimationState.Data.SetMix("walk", "death", 0.1f);
			AnimationState.Data.SetMix("walk", "angry", 0.1f);

			AnimationState.Data.SetMix("angry", "walk", 0.1f);
			AnimationState.Data.SetMix("angry", "death", 0.1f);
		}
	}
}
