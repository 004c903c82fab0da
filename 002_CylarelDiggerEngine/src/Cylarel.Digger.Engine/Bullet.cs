/*
 * A projectile that keeps its direction from step to step until something stops it. A Digger never
 * blocks it. Earth, emerald or gold in its path has Break called with the bullet and stops it, and
 * meeting an enemy breaks both. When broken, the bullet becomes collectable and is passed to its
 * destroyer's UpdateScoreAndDestroyObject.
 */
using System;

using Cylarel.FieldGamesBaseModel;

namespace Cylarel.Digger.Engine
{
    public class Bullet : BaseMovingObject
    {
        #region Fields

        /// <summary>
        /// Empty until the first move completes; afterwards it holds the direction of the last
        /// completed step.
        /// </summary>
        private Coordinates previousMovingDirection = Coordinates.Empty;

        #endregion

        public Bullet(string name, BaseAnimatedFieldModel field, TimeSpan movementDuration, IObjectAnimator animator)
        : base(name, field, movementDuration, animator)
        {
            IsBreakable = true;
        }

        /// <summary>
        /// The same four types both break and collect a bullet.
        /// </summary>
        public override bool CanBeBrokenBy(BaseAnimatedObject destroyer)
        {
            return destroyer is Earth || destroyer is Gold || destroyer is Emerald || destroyer is Enemy;
        }

        public override bool CanBeCollectedBy(BaseAnimatedObject collector)
        {
            return collector is Earth || collector is Gold || collector is Emerald || collector is Enemy;
        }

        public override bool IsBlockedBy(Coordinates movingDirection, BaseMovingObject blockingObject)
        {
            bool isBlocked = base.IsBlockedBy(movingDirection, blockingObject);
            if (!isBlocked)
            {
                var digger = blockingObject as Digger;
                var earth = blockingObject as Earth;
                var emerald = blockingObject as Emerald;
                var gold = blockingObject as Gold;
                var enemy = blockingObject as Enemy;
                if (digger != null)
                {
                    isBlocked = false;
                }
                else if (earth != null || emerald != null || gold != null)
                {
                    isBlocked = IsBlockedByDestroyer(movingDirection, blockingObject);
                }
                else if (enemy != null)
                {
                    isBlocked = IsBlockedByEnemy(movingDirection, enemy);
                }
            }

            return isBlocked;
        }

        public override void ValidateMovementDirection()
        {
            // Keeps a live bullet on the direction of its last completed step, so it flies
            // straight.
            if (!IsBroken && !previousMovingDirection.IsEmpty)
            {
                MovingDirection = previousMovingDirection;
            }
        }

        protected override void OnBroken(BaseAnimatedObject destroyer)
        {
            // The bullet becomes collectable first, then is handed to the destroyer's
            // UpdateScoreAndDestroyObject.
            IsCollectable = true;
            destroyer.UpdateScoreAndDestroyObject(this);
        }

        protected override void OnMovingCompleted()
        {
            previousMovingDirection = MovingDirection;
            // The result of this check is not used here.
            CanMoveInDirection(MovingDirection);
        }

        private bool IsBlockedByEnemy(Coordinates movingDirection, Enemy enemy)
        {
            // Each object breaks the other, and the bullet counts as blocked either way.
            Break(enemy);
            enemy.Break(this);
            return true;
        }

        private bool IsBlockedByDestroyer(Coordinates movingDirection, BaseMovingObject blockingObject)
        {
            blockingObject.Break(this);
            return true;
        }
    }
}
