/*
 * A collectable pickup that expires after GameTimings.BonusObjectLifetime; only a Digger may
 * collect it, and collecting it switches the game field into bonus mode.
 */
using System;

using Cylarel.FieldGamesBaseModel;

namespace Cylarel.Digger.Engine
{
    public class Bonus : BaseMovingObject
    {
        public Bonus(string name, BaseAnimatedFieldModel field, TimeSpan movementDuration, IObjectAnimator animator)
        : base(name, field, movementDuration, animator)
        {
            IsCollectable = true;
            Lifetime = GameTimings.BonusObjectLifetime;
        }

        public override bool CanBeCollectedBy(BaseAnimatedObject collector)
        {
            return collector is Digger;
        }

        protected override void OnCollected(BaseAnimatedObject collector)
        {
            // The type is checked again even though CanBeCollectedBy already admits only a Digger;
            // the cast assumes GameModel is a GameFieldModel.
            if (collector is Digger)
            {
                ((GameFieldModel)GameModel).StartBonusMode();
            }
        }
    }
}
