/*
 * Drives the digger's Spine skeleton from string notifications. Track 1 plays the shooting
 * animations on top of the body, and track 0 holds the death, move or stay animation. Setup
 * registers 0.1-second crossfades between the body animations and starts the idle "stay" loop.
 * Each later notification picks an animation by checking, in order: fire, shot readiness, broken,
 * moving, and otherwise idle.
 */
namespace Cylarel.Digger
{
    using Engine;
    using FieldGamesBaseModel;
    using FieldGamesCommonUI;
    using Microsoft.Xna.Framework.Graphics;
    using Spine;

    public class DiggerAnimator : TransformedSpineAnimator
    {
        public DiggerAnimator(GameFieldPanel gamePanel, Effect spineEffect) : base(gamePanel, spineEffect)
        {
            this.AnimationMeasure = new CellAnimatorMeasure();
        }

        public override void UpdateAnimationSettings(object updateParameters)
        {
            base.UpdateAnimationSettings(updateParameters);

            // Parameters that are not strings reach only the base update. The order of checks
            // matters: a broken digger that is still moving plays death rather than move.
            if (updateParameters is string action)
            {
                // animation for shot
                if (action == PlayerAction.Fire.ToString())
                {
                    this.AnimationState.SetAnimation(1, "shoot", false);
                }
                // animation loop when ready for shot
                else if (action == nameof(Engine.Digger.CanShoot) && (this.AnimatedObject is Engine.Digger digger))
                {
                    // If the digger can no longer shoot, nothing is set on track 1 here.
                    if (digger.CanShoot)
                    {
                        this.AnimationState.SetAnimation(1, "ready_to_shoot", true);
                    }
                }
                // animations for move and die
                else if (this.AnimatedObject.IsBroken)
                {
                    this.AnimationState.SetAnimation(0, "death", false);
                }
                else if (((BaseMovingObject)this.AnimatedObject).IsMoving)
                {
                    this.AnimationState.SetAnimation(0, "move", true);
                }
                // animation loop when no special actions performed
                else
                {
                    this.AnimationState.SetAnimation(0, "stay", true);
                }
            }
        }

        protected override void SetupAnimationParameters()
        {
            base.SetupAnimationParameters();
            // create animation style switching sequences
            this.AnimationState.Data.SetMix("stay", "move", 0.1f);
            this.AnimationState.Data.SetMix("move", "stay", 0.1f);
            this.AnimationState.Data.SetMix("move", "death", 0.1f);
            this.AnimationState.Data.SetMix("stay", "death", 0.1f);

            // setup default animation loop (animation doesn't depend on particular actions)
            this.AnimationState.SetAnimation(0, "stay", true);
        }
    }
}
