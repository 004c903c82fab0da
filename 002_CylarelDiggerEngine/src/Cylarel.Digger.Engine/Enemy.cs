/*
 * Models an enemy that chases the digger along a route taken from the field's path connections,
 * switches between Nobbin and Hobbin mode on level timers, and reacts to each colliding object by
 * its type. ValidateMovementDirection rebuilds Route when the enemy stands still and the route has
 * at most one entry or enough steps were taken; otherwise it keeps following the stored route.
 * Directions are taken by dropping the last route entry and heading toward the entry that is then
 * last. StepsOnRouteCount is reset on each rebuild and increased after each completed move, so
 * routes are refreshed periodically. Mode also sets the score for breaking the enemy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cylarel.FieldGamesBaseModel;

namespace Cylarel.Digger.Engine {
    /// <summary>Представляет объект игры "Враг".</summary>
    public class Enemy : BreakableObject {
        #region Fields
        /// <summary>
        /// Once this many moves are completed on a route, CalculateRoute turns true: after the
        /// fourth move, 4 &lt; 4 fails, so the route is rebuilt.
        /// </summary>
        private const int StepsBeforeRouteCalculation = 4;
        private EneyMode enemyMode = EneyMode.Nobbin;
        /// <summary>
        /// Kept in step with Mode by its setter: 250 for Nobbin, 400 otherwise; 250 matches the
        /// initial Nobbin mode.
        /// </summary>
        private int gameScore = 250;
        /// <summary>
        /// Time spent in the current mode; only SwitchEnemyMode resets it, so assigning Mode
        /// directly keeps the accumulated time.
        /// </summary>
        private TimeSpan enemyInSameModeLifetime = TimeSpan.Zero;
        #endregion

        #region Properties

        /// <summary>Текущий маршрут врага к объекту - цели</summary>
        protected List<BaseRouteCellModel> Route { get; } = new List<BaseRouteCellModel>();

        #endregion

        #region Constructors

        /// <summary>Создает экземпляр врага игры</summary> <param name="name">Имя экземпляра врага</param> <param name="field">Поле, на котором действует враг</param> <param name="movementDuration">Время, за которое враг достигает следующую ячейку поля</param> <param name="animator">Аниматор враг</param>
        public Enemy(string name, BaseAnimatedFieldModel field, TimeSpan movementDuration, IObjectAnimator animator)
            : base(name, field, movementDuration, animator) {
            IsBreakable = true;
            RegisterStateProperty(nameof(Mode));
        }

        #endregion

        #region Public

        /// <summary>Возвращает или задает режим врага</summary>
        public EneyMode Mode {
            get => enemyMode;
            set {
                enemyMode = value;
                gameScore = enemyMode == EneyMode.Nobbin ? 250 : 400;
                OnPropertyChanged(nameof(Mode));
            }
        }

        #endregion

        #region Internal

        /// <summary>Возвращает истино, если враг должен вычислить маршрут, если нет - ложь</summary>
        internal bool CalculateRoute => !IsMoving && (Route.Count <= 1 || !(StepsOnRouteCount < StepsBeforeRouteCalculation));

        #endregion

        #region Protected

        /// <summary>Возвращает или задает количество выполненных шагов по текущему маршруту</summary>
        protected int StepsOnRouteCount { get; set; }

        #endregion

        #region Overrides

        public override bool CanBeBrokenBy(BaseAnimatedObject destroyer) {
            // && binds before ||: falling earth or an emerald breaks the enemy only while it is
            // pushed down, the digger only in bonus mode, and a bullet at any time.
            return (IsPushedDown && (destroyer is Earth || destroyer is Emerald)) ||
                ((GameFieldModel)GameModel).IsBonusMode && destroyer is Digger ||
                destroyer is Bullet;
        }

        public override bool CanBeCollectedBy(BaseAnimatedObject collector) {
            // Other enemies may collect it too; OnBroken makes a broken enemy collectable.
            return collector is Digger || collector is Enemy;
        }

        public override bool IsAlive(TimeSpan elapsedTime) {
            var isAlive = base.IsAlive(elapsedTime);
            // A broken enemy returns the base result without mode timing, so its body stays until
            // the lifetime set in OnBroken runs out.
            if (!isAlive || IsBroken) return isAlive;
            enemyInSameModeLifetime += elapsedTime;
            var field = (GameFieldModel)GameModel;
            // Stays MaxValue for any mode other than the two below, so such an enemy never
            // switches.
            var timeout = TimeSpan.MaxValue;
            switch (Mode) {
                case EneyMode.Hobbin:
                    timeout = field.Level.HobbinToNobbinTransformTime;
                    break;
                case EneyMode.Nobbin:
                    timeout = field.Level.NobbinToHobbinTransformTime;
                    break;
            }
            // Example: a Nobbin whose level sets the transform time to 10 seconds becomes a Hobbin
            // on the frame where the summed elapsed time reaches 10 seconds.
            if (enemyInSameModeLifetime >= timeout) SwitchEnemyMode();

            return true;
        }

        public override bool IsBlockedBy(Coordinates movingDirection, BaseMovingObject blockingObject) {
            var isBlocked = base.IsBlockedBy(movingDirection, blockingObject);
            // A block found by the base class wins; type checks below only add blocks or side
            // effects.
            if (isBlocked) return true;
            switch (blockingObject) {
                case Bullet bullet:
                    isBlocked = IsBlockedByBullet(bullet);
                    break;
                case Digger digger:
                    isBlocked = IsBlockedByDigger(movingDirection, digger);
                    break;
                case Earth earth:
                    isBlocked = IsBlockedByEarth(earth);
                    break;
                case Emerald emerald:
                    isBlocked = IsBlockedByEmerald(emerald);
                    break;
                case Gold gold:
                    isBlocked = IsBlockedByGold(movingDirection, gold);
                    break;
            }

            // Objects of types not listed keep the false value from the base check.
            return isBlocked;
        }

        public override void ValidateMovementDirection() {
            base.ValidateMovementDirection();

            // Pushed-down or broken enemies do not steer.
            if (IsPushedDown || IsBroken) return;
            if (CalculateRoute) {
                var field = (GameFieldModel)GameModel;
                var digger = field.AllAnimatedObjects.OfType<Digger>().FirstOrDefault();
                if (digger != null) {
                    var connection = Mode == EneyMode.Hobbin ? field.HobbinPathConnection : field.NobbinPathConnection;
                    // Each mode has its own connection; IsBlockedByEarth lets a Hobbin pass earth
                    // but blocks a Nobbin.
                    connection.CalculateRoute(Route, Cell, digger.Cell, null);
                    if (Route.Count > 0) {
                        MovingDirection = GetMovingDirection();
                    } else if (Mode == EneyMode.Nobbin) {
                        // A Nobbin that finds no route becomes a Hobbin, which uses the Hobbin
                        // connection on the next rebuild.
                        SwitchEnemyMode();
                    }

                    // Reset even when no route was found.
                    StepsOnRouteCount = 0;
                }
            } else if (!IsMoving) {
                // CalculateRoute is false here, so Route holds at least two entries, and
                // GetMovingDirection can drop one and still read the last.
                MovingDirection = GetMovingDirection();
            }
        }
        #endregion

        #region Privates

        protected override bool CanMoveToNextCell() {
            var canMove = base.CanMoveToNextCell();
            // Clearing the route leaves zero entries, so CalculateRoute is true on the next
            // validation once the enemy stops.
            if (!canMove) Route.Clear();
            return canMove;
        }

        protected Coordinates CheckMovingDirectionAvailability(Coordinates movingDirection) {
            // Only a Nobbin moving up into a cell with unbroken gold, while a digger exists, looks
            // for another way.
            if (Mode == EneyMode.Nobbin && movingDirection == Coordinates.Up) {
                var field = (GameFieldModel)GameModel;
                var objects = GameModel.AllAnimatedObjects.OfType<BaseMovingObject>().ToList();
                var digger = objects.OfType<Digger>().FirstOrDefault();
                var nextCell = Cell + movingDirection;
                var gold = objects.OfType<Gold>().FirstOrDefault(g => g.Cell == nextCell);
                if (digger != null && gold != null && !gold.IsBroken) {
                    // Forbids reversing and going up, so the new route avoids the gold above.
                    var prohibitedDirections = new List<Coordinates>{
                        ReverseMovingDirection(MovingDirection),
                        Coordinates.Up
                    };

                    var connection = Mode == EneyMode.Hobbin ? field.HobbinPathConnection : field.NobbinPathConnection;
                    connection.CalculateRoute(Route, Cell, digger.Cell, prohibitedDirections);
                    if (Route.Count == 0) {
                        // With no route avoiding them, each forbidden neighbour cell is set to
                        // Earth in the connection's cell array, and the route is recalculated
                        // without restrictions after each change.
                        foreach (var prohibitedDirection in prohibitedDirections) {
                            ((CellModel)connection.CellArray[Cell + prohibitedDirection]).State = CellState.Earth;
                            connection.CalculateRoute(Route, Cell, digger.Cell, null);
                        }
                    }

                    if (Route.Count > 0) {
                        // Same consumption as GetMovingDirection; without a route the proposed
                        // direction is kept.
                        Route.RemoveAt(Route.Count - 1);
                        movingDirection = Route[Route.Count - 1].Coordinates - Cell;
                    }

                    StepsOnRouteCount = 0;
                }

                objects.Clear();
            }
            return movingDirection;
        }

        protected override void OnBroken(BaseAnimatedObject destroyer) {
            ((GameFieldModel)GameModel).IncreaseScore(gameScore);
            IsCollectable = true;
            Lifetime = GameTimings.DeadEnemyObjectLifetime;
        }

        protected override void OnMovingStarting() {
            base.OnMovingStarting();
            // A Hobbin breaks earth in the cell it is about to enter, clearing its own path.
            if (Mode == EneyMode.Hobbin) {
                var nextCoordinates = NextCell;
                var earth = GameModel.AllObjects.OfType<Earth>().FirstOrDefault(o => o.Cell == nextCoordinates);
                Break(earth);
            }
        }

        protected override void OnMovingCompleted() {
            base.OnMovingCompleted();
            // Feeds CalculateRoute's step limit.
            StepsOnRouteCount++;
        }

        protected override void OnPositionChanged(Position oldValue, Position newValue) {
            base.OnPositionChanged(oldValue, newValue);
            // A Hobbin also removes earth as its position changes during the move.
            if (Mode == EneyMode.Hobbin) ((GameFieldModel)GameModel).CollectEarthAtNextObjectPosition(this, newValue);
        }

        private Coordinates GetMovingDirection() {
            // Example: a route ending in (3,2),(2,2) with the enemy at (2,2) drops (2,2) and gives
            // (3,2)−(2,2) = (1,0).
            Route.RemoveAt(Route.Count - 1);
            var movingDirection = Route[Route.Count - 1].Coordinates - Cell;
            movingDirection = CheckMovingDirectionAvailability(movingDirection);
            return movingDirection;
        }

        private bool IsBlockedByBullet(Bullet bullet) {
            // As in the other calls here, the receiver breaks the argument: the bullet breaks this
            // enemy.
            bullet.Break(this);
            return true;
        }

        private bool IsBlockedByDigger(Coordinates movingDirection, Digger digger) {
            // The meeting counts when the digger stands still or moves another way; in bonus mode
            // the digger breaks the enemy, otherwise the enemy breaks the digger, and neither
            // blocks.
            if (!IsPushedDown && (!digger.IsMoving || movingDirection != digger.MovingDirection)) {
                if (((GameFieldModel)GameModel).IsBonusMode)
                    digger.Break(this);
                else
                    Break(digger);
            }
            return false;
        }

        private bool IsBlockedByEarth(Earth earth) {
            var isBlocked = IsPushedDown;
            // A falling enemy is broken by earth and stops; otherwise earth blocks only a Nobbin.
            if (isBlocked) earth.Break(this);
            return isBlocked || Mode == EneyMode.Nobbin;
        }

        private bool IsBlockedByEmerald(Emerald emerald) {
            var isBlocked = IsPushedDown;
            // Same rule as earth: pushed down means broken and blocked, otherwise only a Nobbin is
            // blocked.
            if (isBlocked) emerald.Break(this);
            return isBlocked || Mode == EneyMode.Nobbin;
        }

        private bool IsBlockedByGold(Coordinates movingDirection, Gold gold) {
            var isBlocked = !gold.IsBroken;
            if (isBlocked) {
                // Sideways only a Hobbin may push gold, and it is blocked when the push fails; a
                // Nobbin stays blocked.
                if (movingDirection == Coordinates.Left || movingDirection == Coordinates.Right) {
                    if (Mode == EneyMode.Hobbin) {
                        isBlocked = !((GameFieldModel)GameModel).TryPushGold(gold, movingDirection);
                    }
                } else if (movingDirection == Coordinates.Down) {
                    // Moving down onto gold pushes it down and never blocks.
                    PushDown(gold);
                    isBlocked = false;
                } else {
                    // Moving up, gold blocks unless the enemy is pushed down or the gold is
                    // moving.
                    isBlocked = !IsPushedDown && !gold.IsMoving;
                }
            }
            return isBlocked;
        }

        private void SwitchEnemyMode() {
            // The timer is reset before toggling, and the Mode setter then updates the score.
            enemyInSameModeLifetime = TimeSpan.Zero;
            Mode = Mode == EneyMode.Nobbin ? EneyMode.Hobbin : EneyMode.Nobbin;
        }
        #endregion
    }
}
