/*
 * An earth block. The first break, by a Digger or a Hobbin-mode enemy, turns a Filled block into
 * an Empty state chosen by the destroyer's direction and restores it. A later break makes it
 * collectable by a Digger or any enemy.
 */
using System;

using Cylarel.FieldGamesBaseModel;

namespace Cylarel.Digger.Engine
{
    public class Earth : BaseMovingObject
    {
        private EarthState earthState;

        public Earth(string name, BaseAnimatedFieldModel field, TimeSpan movementDuration, IObjectAnimator animator)
            : base(name, field, movementDuration, animator)
        {
            IsBreakable = true;
            RegisterStateProperty(nameof(State));
        }

        public EarthState State
        {
            get
            {
                return earthState;
            }
            set
            {
                var previousState = earthState;
                earthState = value;
                // Notifies only when the value actually changes.
                if (previousState != value)
                {
                    OnPropertyChanged(nameof(State));
                }
            }
        }

        public override bool CanBeBrokenBy(BaseAnimatedObject destroyer)
        {
            return (destroyer is Digger) || (destroyer is Enemy && ((Enemy)destroyer).Mode == EneyMode.Hobbin);
        }

        public override bool CanBeCollectedBy(BaseAnimatedObject collector)
        {
            return collector is Digger || collector is Enemy;
        }

        protected override void OnBroken(BaseAnimatedObject destroyer)
        {
            if (State == EarthState.Filled)
            {
                var movingObject = destroyer as BaseMovingObject;
                if (movingObject != null)
                {
                    // Horizontal directions name the opposite side: a destroyer moving Left yields
                    // EmptyRight and one moving Right yields EmptyLeft, while Down and Up give
                    // EmptyBottom and EmptyTop. A non-moving destroyer or an empty direction
                    // leaves State as Filled.
                    if (movingObject.MovingDirection == Coordinates.Down)
                    {
                        State = EarthState.EmptyBottom;
                    }
                    else if (movingObject.MovingDirection == Coordinates.Left)
                    {
                        State = EarthState.EmptyRight;
                    }

                    if (movingObject.MovingDirection == Coordinates.Right)
                    {
                        State = EarthState.EmptyLeft;
                    }

                    if (movingObject.MovingDirection == Coordinates.Up)
                    {
                        State = EarthState.EmptyTop;
                    }
                }

                // Restored after the state change, whether or not a direction matched.
                Restore();
            }
            else
            {
                // Any state other than Filled, as after an earlier break, makes the earth
                // collectable.
                IsCollectable = true;
            }
        }
    }
}
