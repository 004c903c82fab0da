/*
 * Base for objects that gold can push down. While the object is moving in any direction other than
 * Coordinates.Up, unbroken gold resting on top switches it into a pushed-down state. After that it
 * keeps taking Coordinates.Up, moving at the pushing gold's pace.
 */
using System;
using System.Linq;

using Cylarel.FieldGamesBaseModel;

namespace Cylarel.Digger.Engine
{
    public class BreakableObject : BaseMovingObject
    {
        public BreakableObject(string name, BaseAnimatedFieldModel field, TimeSpan movementDuration, IObjectAnimator animator)
        : base(name, field, movementDuration, animator)
        {
        }

        /// <summary>
        /// Set by PushDown and not cleared in this class; Digger clears it in Restore.
        /// </summary>
        public bool IsPushedDown { get; set; }

        public override void ValidateMovementDirection()
        {
            if (IsPushedDown)
            {
                if (!IsMoving)
                {
                    MovingDirection = Coordinates.Up;
                }

                return;
            }

            Coordinates direction = MovingDirection;
            if (direction != Coordinates.Up)
            {
                Gold gold;
                // When moving along Coordinates.Down, any unbroken gold above pushes it; otherwise
                // only gold that is itself moving along Coordinates.Up does.
                if (direction != Coordinates.Down)
                {
                    gold = GameModel.AllAnimatedObjects.OfType<Gold>()
                        .FirstOrDefault(g => g.IsMoving && g.MovingDirection == Coordinates.Up && !g.IsBroken && g.IsOnTopOfObject(this));
                }
                else
                {
                    gold = GameModel.AllAnimatedObjects.OfType<Gold>()
                        .FirstOrDefault(g => !g.IsBroken && g.IsOnTopOfObject(this));
                }

                if (gold != null)
                {
                    PushDown(gold);
                }
            }
        }

        protected void PushDown(BaseMovingObject pushingObject)
        {
            // The direction is read before the flag changes: motion along Coordinates.Down is
            // reversed, and any other motion is reset.
            Coordinates previousMovingDirection = MovingDirection;
            IsPushedDown = true;
            if (previousMovingDirection == Coordinates.Down)
            {
                ReverseMoving();
            }
            else
            {
                ResetMoving();
            }

            MovementDuration = pushingObject.MovementDuration;
            MovingDirection = Coordinates.Up;
        }
    }
}
