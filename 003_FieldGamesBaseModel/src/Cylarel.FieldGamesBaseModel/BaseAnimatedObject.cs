/*
 * Base for every game object. It holds a position and a size as fractions of the field, clamped to
 * 0..1, plus an animator it owns, an optional lifetime and the broken and collectable flags.
 * Interactions run from the acting object to its target: Break and Collect ask the target whether
 * it accepts, then call the target's hook, and a collected object is queued for destruction in
 * GameModel. IsAlive adds up lifetime tick by tick and queues the object once it expires. Removal
 * from the model happens later, in the model's cleaning pass.
 */
using System;

namespace Cylarel.FieldGamesBaseModel
{
    public abstract class BaseAnimatedObject : FiniteStateMachine, IDisposable, ICommandExecutor
    {
        #region Public Properties

        public int ZIndex { get; set; } = 1;

        public IObjectAnimator Animator
        {
            get { return animator; }
            set
            {
                // The replaced animator is disposed, so an animator handed to this setter belongs
                // to this object from then on; the new animator is bound back to this object.
                animator?.Dispose();
                animator = value;

                if (animator != null)
                {
                    animator.AnimatedObject = this;
                }
            }
        }

        public BaseAnimatedGameModel GameModel { get; set; }

        public bool IsBreakable { get; protected set; }

        public bool IsBroken
        {
            get { return objectIsBroken; }
            set
            {
                bool oldValue = objectIsBroken;
                objectIsBroken = value;

                // The change notification fires only when the value actually flips.
                if (oldValue != value)
                {
                    OnPropertyChanged("IsBroken");
                }
            }
        }

        public bool IsCollectable { get; protected set; }

        public TimeSpan? Lifetime { get; set; }

        public string Name { get; }

        public Position Position
        {
            get { return position; }
            set
            {
                // Each coordinate is clamped to 0..1 before CoercePosition sees it, e.g. (1.2,
                // -0.1) becomes (1, 0). The hook and PositionChanged fire on every set, even when
                // the value is unchanged.
                var newPosition = CoercePosition(new Position(Math.Max(0, Math.Min(1, value.X)), Math.Max(0, Math.Min(1, value.Y))));

                var oldValue = position;
                position = newPosition;

                OnPositionChanged(oldValue, newPosition);
                PositionChanged?.Invoke(this, new ValueChangedEventArgs<Position>(oldValue, newPosition));
            }
        }

        public event EventHandler<ValueChangedEventArgs<Position>> PositionChanged;

        public event EventHandler<ValueChangedEventArgs<Size>> SizeChanged;

        public Size Size
        {
            get { return size; }
            set
            {
                // Clamped the same way as Position, e.g. a width of 1.5 becomes 1; SizeChanged
                // fires on every set.
                var newSize = new Size(Math.Max(0, Math.Min(1, value.Width)), Math.Max(0, Math.Min(1, value.Height)));

                var oldValue = size;

                size = newSize;

                OnSizeChanged(oldValue, newSize);
                SizeChanged?.Invoke(this, new ValueChangedEventArgs<Size>(oldValue, newSize));
            }
        }

        #endregion Public Properties

        #region Protected Constructors

        protected BaseAnimatedObject(string name, BaseAnimatedGameModel field, IObjectAnimator animator)
        {
          Name = name;
            GameModel = field;
            Animator = animator;

            // Registers IsBroken with the base state machine as one of its state properties.
            RegisterStateProperty("IsBroken");
        }

        #endregion Protected Constructors

        #region Public Methods

        public void Break(BaseAnimatedObject gameObject)
        {
            // Every condition is checked on the target, so the target decides through
            // CanBeBrokenBy whether this object may break it; by default it refuses.
            if (gameObject != null && gameObject.IsBreakable && !gameObject.IsBroken && gameObject.CanBeBrokenBy(this))
            {
                gameObject.IsBroken = true;
                gameObject.OnBroken(this);
            }
        }

        public virtual bool CanBeBrokenBy(BaseAnimatedObject destroyer)
        {
            return false;
        }

        public virtual bool CanBeCollectedBy(BaseAnimatedObject collector)
        {
            return false;
        }

        public virtual bool CanExecute(GameObjectCommand command)
        {
            return false;
        }

        public bool Collect(BaseAnimatedObject gameObject)
        {
            // The target decides through IsCollectable and CanBeCollectedBy; on success its
            // OnCollected hook runs before it is queued for destruction.
            var collected =  gameObject.IsCollectable && gameObject.CanBeCollectedBy(this);

            if (collected)
            {
                gameObject.OnCollected(this);
                GameModel.AddObjectToDestroy(gameObject);
            }

            return collected;
        }

        public virtual void Dispose()
        {
            // Setting Animator to null goes through the setter, which disposes the current
            // animator.
            Animator = null;
            GameModel = null;
        }

        public virtual void Execute(GameObjectCommand command)
        {
        }

        public virtual bool IntersectWith(BaseAnimatedObject otherObject, double toleranceLevel)
        {
            return false;
        }

        /// <summary>
        /// Checks whether object is alive. Otherwise adds itself to the list of destroyed objects.
        /// </summary>
        /// <param name="elapsedTime">
        /// Time elapsed since last update.
        /// </param>
        /// <returns>True if object is still alive; otherwise, false.</returns>
        public virtual bool IsAlive(TimeSpan elapsedTime)
        {
          var alive = true;

          // With no Lifetime the object never expires. Time adds up across calls, and expiry needs
          // strictly more than Lifetime: with a 2s Lifetime and 1s ticks, the sum is 2s on the
          // second call (still alive) and 3s on the third, which queues destruction.
          if (Lifetime != null)
          {
            objectLifetime += elapsedTime;

            if (objectLifetime > Lifetime)
            {
              alive = false;
              GameModel.AddObjectToDestroy(this);
            }
          }

          return alive;
        }

        public Position MapToViewport()
        {
            // Converts field coordinates into coordinates relative to the viewport's top-left
            // corner.
            return Position - GameModel.Viewport.Location;
        }

        public virtual void Restore()
        {
            IsBroken = false;
        }

        /// <summary>
        /// Checks if the object can be collected, check its score and call OnCollected if can.
        /// </summary>
        /// <param name="neighborObject">
        /// The object with which current object meet.
        /// </param>
        public void UpdateScoreAndDestroyObject(BaseAnimatedObject neighborObject)
        {
            // The score comes from the collector's GetScoreIncrement, which returns 0 by default,
            // so the score changes only when that method is overridden.
            if (Collect(neighborObject))
            {
                int scoreChange = GetScoreIncrement(neighborObject);
                GameModel.IncreaseScore(scoreChange);
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Runs after clamping to 0..1, so an override can only narrow the position further.
        /// </summary>
        protected virtual Position CoercePosition(Position value)
        {
            return value;
        }

        protected virtual int GetScoreIncrement(BaseAnimatedObject neighborObject)
        {
            return 0;
        }

        protected virtual void OnBroken(BaseAnimatedObject destroyer)
        {
        }

        protected virtual void OnCollected(BaseAnimatedObject collector)
        {
        }

        protected virtual void OnPositionChanged(Position oldValue, Position newValue)
        {
            // Keeps the animator's target area in line with the new position; overrides should
            // call the base method to keep this.
            Animator?.ResetDestinationRectangle();
        }

        protected virtual void OnSizeChanged(Size oldValue, Size newValue)
        {
        }

        #endregion Protected Methods

        #region Private Fields

        IObjectAnimator animator;
        private bool objectIsBroken;
        private Position position = Position.Empty;
        private Size size = Size.Empty;
        /// <summary>
        /// Added up by IsAlive; nothing in this class resets it.
        /// </summary>
        TimeSpan objectLifetime = TimeSpan.Zero;

        #endregion Private Fields
    }
}
