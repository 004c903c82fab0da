/*
 * The player-controlled object. It turns PlayerAction commands into movement directions, digs
 * earth, collects emeralds, gold and bonuses, pushes gold, fights enemies, and fires bullets on a
 * reload timer. IsAlive advances the reload timer each tick, and OnMovingStarting records the
 * bullet direction and checks the emerald streak. Shoot spends the reload and saves the current
 * direction, which OnUpdating later resumes. Blocking rules depend on whether gold has pushed the
 * digger down and on the game's bonus mode.
 */
using System;
using System.Linq;

using Cylarel.FieldGamesBaseModel;

namespace Cylarel.Digger.Engine
{
    public class Digger : BreakableObject
    {
        #region Fields

        private bool canShoot;
        /// <summary>
        /// Counts consecutive emeralds; it is reset when a move starts toward a cell with no
        /// emerald, and after every eighth emerald.
        /// </summary>
        private int numberOfEmeraldsCollected;
        /// <summary>
        /// The direction held at the moment of firing; OnUpdating restores it when movement stops,
        /// until ClearMovememtDirection empties it.
        /// </summary>
        private Coordinates movementDirectionBeforeShoot = Coordinates.Empty;
        /// <summary>
        /// Time since the last shot, compared against the level's FireballReloadTime.
        /// </summary>
        private TimeSpan fireballReloadingTime = TimeSpan.Zero;

        #endregion

        public Digger(string name, BaseAnimatedFieldModel field, TimeSpan movementDuration, IObjectAnimator animator)
            : base(name, field, movementDuration, animator)
        {
            IsBreakable = true;
            RegisterStateProperty(nameof(CanShoot));
            RegisterStateProperty(nameof(IsMoving));
        }

        public bool CanShoot
        {
            get
            {
                return canShoot;
            }
            set
            {
                bool previousState = canShoot;
                canShoot = value;
                if (previousState != value)
                {
                    OnPropertyChanged(nameof(CanShoot));
                }
            }
        }

        /// <summary>
        /// Stays Empty until the first move starts, so Shoot does nothing before then.
        /// </summary>
        internal Coordinates BulletDirection { get; private set; } = Coordinates.Empty;

        public override bool CanBeBrokenBy(BaseAnimatedObject destroyer)
        {
            // Parsed as (IsPushedDown && (Earth or Emerald)) || Enemy: an enemy can always break
            // the digger, but earth and emeralds can only while it is pushed down.
            return IsPushedDown && (destroyer is Earth || destroyer is Emerald) || destroyer is Enemy;
        }

        public override bool CanExecute(GameObjectCommand command)
        {
            if (IsPushedDown)
            {
                // While pushed down, only ClearMovememtDirection is accepted; a null parameter
                // also yields false.
                return (PlayerAction?)command.CommandParameters == PlayerAction.ClearMovememtDirection;
            }
            else
            {
                return true;
            }
        }

        public override void Execute(GameObjectCommand command)
        {
            var action = (PlayerAction?)command.CommandParameters;
            if (action.HasValue)
            {
                switch (action.Value)
                {
                    case PlayerAction.ClearMovememtDirection:
                        movementDirectionBeforeShoot = Coordinates.Empty;
                        break;
                    case PlayerAction.Fire:
                        Shoot();
                        break;
                    // Vertical actions map to the opposite-named Coordinates: MoveDown sets
                    // Coordinates.Up and MoveUp sets Coordinates.Down, the same Coordinates.Up
                    // that PushDown uses.
                    case PlayerAction.MoveDown:
                        MovingDirection = Coordinates.Up;
                        break;
                    case PlayerAction.MoveLeft:
                        MovingDirection = Coordinates.Left;
                        break;
                    case PlayerAction.MoveRight:
                        MovingDirection = Coordinates.Right;
                        break;
                    case PlayerAction.MoveUp:
                        MovingDirection = Coordinates.Down;
                        break;
                }
            }
        }

        public override bool IsAlive(TimeSpan elapsedTime)
        {
            bool result = base.IsAlive(elapsedTime);

            fireballReloadingTime = fireballReloadingTime + elapsedTime;

            // Example: with a FireballReloadTime of 2 s and 0.5 s ticks after a shot, CanShoot
            // turns true on the fourth call.
            CanShoot = fireballReloadingTime >= ((GameFieldModel)GameModel).Level.FireballReloadTime;

            return result;
        }

        public override bool IsBlockedBy(Coordinates movingDirection, BaseMovingObject blockingObject)
        {
            bool isBlocked = base.IsBlockedBy(movingDirection, blockingObject);
            if (!isBlocked)
            {
                var earth = blockingObject as Earth;
                if (earth != null)
                {
                    isBlocked = IsBlockedByEarth(earth);
                }
                else
                {
                    var emerald = blockingObject as Emerald;
                    if (emerald != null)
                    {
                        isBlocked = IsBlockedByEmerald(emerald);
                    }
                    else
                    {
                        var gold = blockingObject as Gold;
                        if (gold != null)
                        {
                            isBlocked = IsBlockedByGold(movingDirection, gold);
                        }
                        else if (blockingObject is Enemy)
                        {
                            isBlocked = IsBlockedByEnemy(movingDirection, blockingObject);
                        }
                    }
                }
            }

            return isBlocked;
        }

        public override void Restore()
        {
            base.Restore();
            IsPushedDown = false;
        }

        public bool Shoot()
        {
            bool fired = false;
            // A recorded bullet direction and a finished reload are both required.
            if (!BulletDirection.IsEmpty && CanShoot)
            {
                OnStateChanged(PlayerAction.Fire.ToString());
                ((GameFieldModel)GameModel).CreateBullet(this);
                // CanShoot itself keeps its value until the next IsAlive recomputes it from the
                // reset timer.
                fireballReloadingTime = TimeSpan.Zero;
                movementDirectionBeforeShoot = MovingDirection;
                Animator.PlayEffect(GameSettings.DiggerFireSound, false);
                fired = true;
            }

            return fired;
        }

        protected override int GetScoreIncrement(BaseAnimatedObject neighborObject)
        {
            // Emeralds pay 25 each, except that the eighth in a streak pays 250 and restarts the
            // count; eight in a row give 7 × 25 + 250 = 425.
            int scoreIncrement = 0;
            if (neighborObject is Bonus)
            {
                scoreIncrement = 1000;
            }
            else if (neighborObject is Emerald)
            {
                numberOfEmeraldsCollected++;
                if (numberOfEmeraldsCollected == 8)
                {
                    numberOfEmeraldsCollected = 0;
                    scoreIncrement = 250;
                }
                else
                {
                    scoreIncrement = 25;
                }
            }
            else if (neighborObject is Gold)
            {
                scoreIncrement = 500;
            }

            return scoreIncrement;
        }

        protected override void OnBroken(BaseAnimatedObject destroyer)
        {
            // After the base handling, the number of available player objects drops by one.
            base.OnBroken(destroyer);
            ((GameFieldModel)GameModel).UpdateNumberOfAvailablePlayerObjects(-1);
        }

        protected override void OnMovingStarting()
        {
            base.OnMovingStarting();
            BulletDirection = MovingDirection;
            // Looks at the cell about to be entered: if there is no emerald there, the streak
            // ends, and any earth there is broken by the digger before it arrives.
            var nextCoordinates = NextCell;
            var movingObjects = GameModel.AllObjects.OfType<BaseMovingObject>().ToList();
            if (movingObjects.OfType<Emerald>().FirstOrDefault(o => o.Cell == nextCoordinates) == null)
            {
                numberOfEmeraldsCollected = 0;
            }

            Earth earth = movingObjects.OfType<Earth>().FirstOrDefault(o => o.Cell == nextCoordinates);
            Break(earth);
        }

        protected override void OnPositionChanged(Position oldValue, Position newValue)
        {
            base.OnPositionChanged(oldValue, newValue);
            ((GameFieldModel)GameModel).CollectEarthAtNextObjectPosition(this, newValue);
        }

        protected override void OnStateChanged(string propertyName)
        {
            base.OnStateChanged(propertyName);
            if (IsBroken)
            {
                // Plays on any state change while broken, not only on the change that broke it.
                Animator.PlaySound(GameSettings.DiggerDiesSound, false);
            }
        }

        protected override void OnUpdating()
        {
            // Resumes the direction saved by Shoot once MovingDirection has become empty.
            if (MovingDirection.IsEmpty && !movementDirectionBeforeShoot.IsEmpty)
            {
                MovingDirection = movementDirectionBeforeShoot;
            }
        }

        private bool IsBlockedByEarth(Earth earth)
        {
            // Normally the digger digs straight through earth without being blocked; only while
            // pushed down is it stopped, and then the digger breaks the earth.
            bool isBlocked = IsPushedDown;
            if (isBlocked)
            {
                earth.Break(this);
            }

            return isBlocked;
        }

        private bool IsBlockedByEmerald(Emerald emerald)
        {
            // Same rule as for earth: emeralds do not block unless the digger is pushed down, in
            // which case the emerald is broken.
            bool isBlocked = IsPushedDown;
            if (isBlocked)
            {
                emerald.Break(this);
            }

            return isBlocked;
        }

        private bool IsBlockedByGold(Coordinates movingDirection, Gold gold)
        {
            // Broken gold never blocks. Sideways moves push the gold through TryPushGold and are
            // blocked only if that fails. Moving along Coordinates.Down puts the digger itself
            // into the pushed-down state and lets it through. Other directions are blocked unless
            // the digger is pushed down or the gold is moving.
            bool isBlocked = !gold.IsBroken;
            if (isBlocked)
            {
                if (movingDirection == Coordinates.Left || movingDirection == Coordinates.Right)
                {
                    isBlocked = !((GameFieldModel)GameModel).TryPushGold(gold, movingDirection);
                }
                else if (movingDirection == Coordinates.Down)
                {
                    PushDown(gold);
                    isBlocked = false;
                }
                else
                {
                    isBlocked = !IsPushedDown && !gold.IsMoving;
                }
            }

            return isBlocked;
        }

        private bool IsBlockedByEnemy(Coordinates movingDirection, BaseMovingObject enemy)
        {
            // There is no contact while pushed down, when the enemy is already broken, or when
            // both move the same way. Otherwise, in bonus mode the digger breaks the enemy;
            // without bonus mode the enemy breaks the digger.
            bool isBlocked = !IsPushedDown && !enemy.IsBroken && !(enemy.IsMoving && movingDirection == enemy.MovingDirection);
            if (isBlocked)
            {
                if (((GameFieldModel)GameModel).IsBonusMode)
                {
                    Break(enemy);
                }
                else
                {
                    enemy.Break(this);
                }
            }

            return isBlocked;
        }
    }
}
