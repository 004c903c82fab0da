/*
 * A gem that starts collectable and can be collected by a Digger or by an enemy in Hobbin mode; it
 * overrides only the collector check.
 */
using System;

using Cylarel.FieldGamesBaseModel;

namespace Cylarel.Digger.Engine
{
    public class Emerald : BaseMovingObject
    {
        public Emerald(string name, BaseAnimatedFieldModel field, TimeSpan movementDuration, IObjectAnimator animator)
            : base(name, field, movementDuration, animator)
        {
            IsCollectable = true;
        }

        public override bool CanBeCollectedBy(BaseAnimatedObject collector)
        {
            return collector is Digger || (collector is Enemy && ((Enemy)collector).Mode == EneyMode.Hobbin);
        }
    }
}
