/*
 * Moves a game object one grid cell at a time under a frame-driven update. Requested directions
 * wait in a locked queue of at most two entries: the head is the direction in use and a second
 * entry is a turn waiting for the current step to finish. Each frame UpdatePosition waits out
 * MovementDelay and checks CanMoveToNextCell. It then advances a fractional Position from 0 to 1
 * over MovementDuration; at 1 it moves Cell to NextCell and CleanupMovementAnimation pops the
 * head. Subclasses plug in through IsBlockedBy, CanMoveToNextCell and the On* hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cylarel.FieldGamesBaseModel
{
  /// <summary>
  /// Движущийся объект
  /// </summary>
  public class BaseMovingObject : BaseAnimatedObject
  {
    #region Fields

    private bool objectIsMoving;

    #endregion Fields

    #region Constructors

    public BaseMovingObject(string name, BaseAnimatedFieldModel field, TimeSpan movementDuration,
      IObjectAnimator animator)
      : base(name, field, animator)
    {
      MovementDuration = movementDuration;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Положение в игровом поле
    /// </summary>
    public Coordinates Cell { get; set; } = Coordinates.Empty;

    /// <summary>
    /// Признак объекта, который перемещается вдоль игрового поля
    /// </summary>
    public bool IsMoving
    {
      get { return objectIsMoving; }
      protected set
      {
        // Notifies only on a real change, since UpdatePosition sets this on many frames.
        var lastState = objectIsMoving;
        objectIsMoving = value;
        if (lastState != value)
        {
          OnPropertyChanged(() => IsMoving);
        }
      }
    }

    /// <summary>
    /// Time still to wait before the next step starts; each frame subtracts its elapsed time, and
    /// it is reset to zero once a step begins.
    /// </summary>
    public TimeSpan MovementDelay { get; set; } = TimeSpan.Zero;

    public TimeSpan MovementDuration { get; set; }

    /// <summary>
    /// Направление движения
    /// </summary>
    public Coordinates MovingDirection
    {
      get
      {
        // Empty when nothing is queued, which UpdatePosition treats as standing still.
        Coordinates result = Coordinates.Empty;
        lock (movingDirectionLock)
        {
          if (movingDirections.Count > 0)
          {
            result = movingDirections.Peek();
          }
        }
        return result;
      }

      set
      {
        lock (movingDirectionLock)
        {
          if (!value.IsEmpty)
          {
            // Queues a direction only when the queue is empty or holds one different direction;
            // moving Left, setting Up queues the turn, then setting Down is dropped, as is
            // repeating Left.
            if (movingDirections.Count == 0 ||
                movingDirections.Count == 1 && movingDirections.Peek() != value)
            {
              movingDirections.Enqueue(value);
            }
          }
        }
      }
    }

    /// <summary>
    /// Координаты следующей ячейки
    /// </summary>
    public Coordinates NextCell
    {
      get
      {
        var movingDirection = MovingDirection;
        if (movingDirection.IsEmpty)
        {
          return Cell;
        }
        else
        {
          // NextCell follows the head of the queue, not a waiting turn.
          return Cell + movingDirection;
        }
      }
    }

    public Coordinates PreviousCell { get; private set; } = Coordinates.Empty;

    #endregion Properties

    #region Events

    public event EventHandler MovingCompleted;

    public event EventHandler MovingStarting;

    #endregion Events

    #region Methods

    /// <summary>
    /// Returns the opposite of the four unit directions; any other value comes back unchanged.
    /// </summary>
    public static Coordinates ReverseMovingDirection(Coordinates movingDirection)
    {
      if (movingDirection == Coordinates.Down)
      {
        movingDirection = Coordinates.Up;
      }
      else if (movingDirection == Coordinates.Up)
      {
        movingDirection = Coordinates.Down;
      }
      else if (movingDirection == Coordinates.Left)
      {
        movingDirection = Coordinates.Right;
      }
      else if (movingDirection == Coordinates.Right)
      {
        movingDirection = Coordinates.Left;
      }
      return movingDirection;
    }
    public virtual bool CanMoveInDirection(Coordinates movingDirection)
    {
      // A broken object cannot move in any direction.
      bool result = !IsBroken;
      if (result)
      {
        var nextCell = Cell + movingDirection;
        result = ((BaseFieldModel)GameModel).IsCoordinatesValid(nextCell);
        if (result)
        {
          // Inside the field the step is refused only when another moving object on the target
          // cell blocks it; IsBlockedBy returns false here, so by default nothing blocks.
          result = !GameModel.AllObjects.OfType<BaseMovingObject>()
            .Where(o => o != this && o.Cell == nextCell)
            .Any(o => IsBlockedBy(movingDirection, o));
        }
        else
        {
          // When the target lies outside the field, an object registered at that coordinate is
          // asked to Break with this one, and the step is still refused.
          var restrictionBreaker = GameModel.AllObjects.OfType<BaseMovingObject>()
            .FirstOrDefault(o => o.Cell == nextCell);
          restrictionBreaker?.Break(this);
        }
      }
      return result;
    }

    public override bool IntersectWith(BaseAnimatedObject otherObject, double toleranceLevel)
    {
      bool result = false;
      if (otherObject is BaseMovingObject otherMovingObject)
      {
        if (Animator != null)
        {
          var delta = otherMovingObject.Cell - Cell;
          // Objects two or more cells apart on either axis are reported as not intersecting
          // without asking the animator; for example a column delta of 3 skips the check.
          if (Math.Abs(delta.Column) < 3 && Math.Abs(delta.Row) < 3)
          {
            result = Animator.IntersectWith(otherObject.Animator, toleranceLevel);
          }
        }
        else
        {
          // Without an animator only sharing a cell counts as intersecting; non-moving objects
          // never intersect.
          result = this.Cell == otherMovingObject.Cell;
        }
      }

      return result;
    }

    public virtual bool IsBlockedBy(Coordinates movingDirection, BaseMovingObject blockingObject)
    {
      return false;
    }

    public void ResetMoving()
    {
      lock (movingDirectionLock)
      {
        movingDirections.Clear();
      }
    }

    public void ReverseMoving()
    {
      // MovingDirection, ResetMoving and the setter take this lock again on the same thread, which
      // Monitor allows.
      lock (movingDirectionLock)
      {
        var movingDirection = MovingDirection;
        if (!movingDirection.IsEmpty)
        {
          PreviousCell = Cell;
          // Must run before ResetMoving because NextCell reads the queue; the object is treated as
          // already on the target and now returns toward where it came from.
          Cell = NextCell;
          // Clearing also drops a waiting turn, so only the reversed direction remains.
          ResetMoving();
          MovingDirection = ReverseMovingDirection(movingDirection);
          // Исправляем положение объекта, если он уже просто не двигается, а движение уже остоялась
          if (IsMoving)
          {
            // Mirrors the offset so nothing jumps on screen: 0.3 toward the old target becomes 0.7
            // measured from the new Cell, and an axis at zero stays zero.
            Position =
              new Position(Math.Abs(Position.X) > 0.00001f ? 1.0 - Position.X : 0.0,
              Math.Abs(Position.Y) > 0.00001f ? 1.0 - Position.Y : 0.0);
            // Step time is mirrored the same way: 60 ms into a 200 ms step becomes 140 ms.
            lastMovementUpdate = MovementDuration - lastMovementUpdate;
          }
        }
      }
    }

    /// <summary>
    /// Advances one frame and returns true when Position or Cell changed.
    /// </summary>
    public bool UpdatePosition(TimeSpan elapsedTime)
    {
      bool updated = false;

      OnUpdating();

      var movingDirection = MovingDirection;

      if (movingDirection.IsEmpty)
      {
        // IsMoving is cleared one frame after a completed step, only if no further direction was
        // queued, so consecutive steps keep it true throughout.
        if (deferredProcessMovementCompletion)
        {
          IsMoving = false;

          deferredProcessMovementCompletion = false;
        }
      }
      else
      {
        // Если время задержки не прошло, то добиваем его время, и закругляемся на этом
        if (MovementDelay.TotalMilliseconds - elapsedTime.TotalMilliseconds <= 0)
        {
          if (CanMoveToNextCell())
          {
            // Fraction of a cell per millisecond; a 200 ms step gives 0.005.
            var movementSpeed = 1.0 / MovementDuration.TotalMilliseconds;

            // Zero accumulated time marks the first frame of a step, where start hooks fire and
            // collectables are taken.
            if (Math.Abs(lastMovementUpdate.TotalMilliseconds) < 0.00001f)
            {
              // Тут идет инициализация начала перемещения. 
              MovementDelay = TimeSpan.Zero;

              OnMovingStarting();
              MovingStarting?.Invoke(this, EventArgs.Empty);

              IsMoving = true;

              var nextCell = NextCell;
              var collectableItems = GameModel.AllObjects.OfType<BaseMovingObject>().Where(o => o != this
                && o.Cell == nextCell
                && o.IsCollectable);
              // Collectables on the target cell are taken as the step begins, before the object
              // visibly arrives.
              foreach (var collectableObject in collectableItems)
              {
                UpdateScoreAndDestroyObject(collectableObject);
              }
            }

            lastMovementUpdate = lastMovementUpdate + elapsedTime;
            // Capped at 1: at 0.005 per ms, 120 ms gives 0.6 and 210 ms gives 1.0, completing the
            // step.
            var movementOffset = Math.Min(movementSpeed * lastMovementUpdate.TotalMilliseconds, 1.0);

            if (Math.Abs(movementOffset - 1) < 0.00001f)
            {
              // Cell is updated before cleanup, so MovingCompleted handlers already see the new
              // cell.
              PreviousCell = Cell;
              Cell = NextCell;

              CleanupMovementAnimation(true);

              updated = true;
            }
            else
            {
              // Если нет препятствия на следующей клетке, продолжаем двигаться дальше, а если есть - на месте стоим
              bool anyBlockObject = GameModel.AllObjects.OfType<BaseMovingObject>()
                .Where(o => o != this && IntersectWith(o, 0.25))
                .Any(o => IsBlockedBy(movingDirection, o));
              if (!anyBlockObject)
              {
                // Position holds a non-negative fraction on the moving axis only; the direction's
                // sign is not part of it.
                Position =
                  new Position(movementOffset * Math.Abs(movingDirection.Column),
                    movementOffset * Math.Abs(movingDirection.Row));

                updated = true;
              }
              else
              {
                CleanupMovementAnimation(false);
              }
            }
          }
          else
          {
            // A refused step pops the head direction, so a waiting turn becomes current on the
            // next frame.
            CleanupMovementAnimation(false);
          }
        }
        else
        {
          MovementDelay -= elapsedTime;
        }
      }

      return updated;
    }

    public virtual void ValidateMovementDirection()
    {
    }

    /// <summary>
    /// Common end of a step: on completion the hooks and events fire first, then the head direction
    /// is popped and Position and the step timer are reset. IsMoving stays true after completion
    /// until UpdatePosition finds the queue empty.
    /// </summary>
    private void CleanupMovementAnimation(bool movementCompleted)
    {
      if (movementCompleted)
      {
        OnMovingCompleted();
        MovingCompleted?.Invoke(this, EventArgs.Empty);
      }

      deferredProcessMovementCompletion = movementCompleted;
      IsMoving = movementCompleted;

      lock (movingDirectionLock)
      {
        if (movingDirections.Count > 0)
        {
          movingDirections.Dequeue();
        }
      }

      Position = Position.Empty;

      lastMovementUpdate = TimeSpan.Zero;
    }
    #endregion

    #region Other

    /// <summary>
    /// Holds at most two directions, guarded by movingDirectionLock on every access.
    /// </summary>
    private readonly Queue<Coordinates> movingDirections = new Queue<Coordinates>();
    private readonly object movingDirectionLock = new object();
    /// <summary>
    /// Time already spent in the current step; zero means no step has started.
    /// </summary>
    private TimeSpan lastMovementUpdate = TimeSpan.Zero;
    private bool deferredProcessMovementCompletion = false;

    protected virtual bool CanMoveToNextCell()
    {
      return CanMoveInDirection(MovingDirection);
    }

    protected virtual void OnMovingCompleted()
    {
    }

    protected virtual void OnMovingStarting()
    {
    }

    protected override void OnStateChanged(string propertyName)
    {
      base.OnStateChanged(propertyName);
      // The animator receives every state change after the base handling.
      Animator?.UpdateAnimationSettings(propertyName);
    }

    protected virtual void OnUpdating()
    {
    }

    #endregion Other
  }
}
