/*
 * Keeps a game's objects in five dictionaries keyed by hash code: live animated objects, live
 * static objects, animated and static objects added since the last materialization, and objects
 * queued for destruction. Adding or destroying an object only queues it, and CleanDestroyedObjects
 * and MaterializeNewObjects apply the queues, so UpdateOverride can add or destroy objects while
 * it walks the live sets. The All* properties give the combined view (live plus pending, minus
 * destroyed), so reads see queued changes at once. Update runs one tick: it either updates
 * normally or, on the tick after completion is detected, processes the level completion. State
 * tells the clearing methods whether they may clean now or must leave it to the running update.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace Cylarel.FieldGamesBaseModel
{
    public abstract class BaseAnimatedGameModel : BaseMultilevelGameModel
    {
        #region Private Fields

        /// <summary>
        /// Starts empty, and only the Viewport setter changes it, after clamping.
        /// </summary>
        private Rect gameViewport = Rect.Empty;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// When a subclass returns false, Update does nothing at all.
        /// </summary>
        public virtual bool CanUpdate { get; } = true;

        public IEnumerable<BaseAnimatedObject> AllObjects
        {
            // Union removes duplicates, so an object found in both views appears once.
            get { return AllAnimatedObjects.Union(AllStaticObjects); }
        }

        public IEnumerable<BaseAnimatedObject> AllAnimatedObjects
        {
            get
            {
              // Fast path: with nothing pending, the live dictionary alone is the answer.
              if (NewAnimatedObjects.Count == 0 && DestroyedObjects.Count == 0)
              {
                return AnimatedObjects.Select(kv => kv.Value);
              }

              // Example: live {A, B}, new {C}, destroyed {B} gives A, C. The query is lazy, so it
              // reflects the dictionaries when it is enumerated, not when the property was read.
              return AnimatedObjects.Select(kv => kv.Value)
                .Union(NewAnimatedObjects.Select(kv => kv.Value))
                .Except(DestroyedObjects.Select(kv => kv.Value));
            }
        }

        public IEnumerable<BaseAnimatedObject> AllStaticObjects
        {
            get
            {
              if (NewStaticObjects.Count == 0 && DestroyedObjects.Count == 0)
              {
                return StaticObjects.Select(kv => kv.Value);
              }

              return StaticObjects.Select(kv => kv.Value)
                .Union(NewStaticObjects.Select(kv => kv.Value))
                .Except(DestroyedObjects.Select(kv => kv.Value));
            }
        }

        /// <summary>
        /// CleanDestroyedObjects passes each destroyed object to it, so it must be set before the
        /// first clean that has anything queued.
        /// </summary>
        public IDisruptor Disruptor { get; set; }

        public bool IsPaused { get; set; }

        /// <summary>
        /// Fallback executor for commands whose name matches no object; see SetCommandExecutor.
        /// </summary>
        public ICommandExecutor TopLevelCommandsExecutor { get; set; }

        /// <summary>
        /// Gets or sets current game viewport.
        /// </summary>
        public Rect Viewport
        {
            get { return gameViewport; }
            set
            {
                var oldViewport = gameViewport;

                // ensure new viewport is located inside game field
                value.X = Math.Max(0, value.X);
                value.Y = Math.Max(0, value.Y);

                // Coordinates are fractions of the field (0..1). Negative offsets become 0, and a
                // window that reaches past 1 is slid back: X 0.8 with Width 0.3 becomes X 0.7.
                if (value.X + value.Width > 1)
                {
                    value.X = 1 - value.Width;
                }

                if (value.Y + value.Height > 1)
                {
                    value.Y = 1 - value.Height;
                }

                gameViewport = value;

                // Animators are reset only on a real change, so assigning the same rectangle again
                // does nothing more.
                if (oldViewport != value)
                {
                    OnViewportChanged(oldViewport, value);
                }
            }
        }

        #endregion Public Properties

        #region Protected Properties

        /// <summary>
        /// Live animated objects keyed by GetHashCode(); adding an object that is already present
        /// overwrites its entry instead of adding a duplicate.
        /// </summary>
        protected ConcurrentDictionary<int, BaseAnimatedObject> AnimatedObjects { get; } =
          new ConcurrentDictionary<int, BaseAnimatedObject>();

        /// <summary>
        /// Objects queued for destruction; CleanDestroyedObjects empties it.
        /// </summary>
        protected ConcurrentDictionary<int, BaseAnimatedObject> DestroyedObjects { get; } =
          new ConcurrentDictionary<int, BaseAnimatedObject>();

        /// <summary>
        /// Pending objects, which MaterializeNewObjects moves into the live dictionaries.
        /// </summary>
        protected ConcurrentDictionary<int, BaseAnimatedObject> NewAnimatedObjects { get; } =
          new ConcurrentDictionary<int, BaseAnimatedObject>();

        protected ConcurrentDictionary<int, BaseAnimatedObject> NewStaticObjects { get; } =
          new ConcurrentDictionary<int, BaseAnimatedObject>();

        protected ConcurrentDictionary<int, BaseAnimatedObject> StaticObjects { get; } =
          new ConcurrentDictionary<int, BaseAnimatedObject>();

        /// <summary>
        /// Set to Updating only while UpdateOverride and OnGameFieldUpdated run; the clear methods
        /// read it to decide whether to clean now.
        /// </summary>
        protected AnimatedGameState State { get; set; } = AnimatedGameState.Undefined;

        #endregion Protected Properties

        #region Protected Constructors

        protected BaseAnimatedGameModel()
        {
        }

        #endregion Protected Constructors

        #region Abstract Methods

        public abstract void InitGame(bool setupPretenderBar = true);

        protected abstract void UpdateOverride(AnimationTimingInformation timing);

        #endregion Abstract Methods

        #region Public Methods

        public void AddAnimatedObject(BaseAnimatedObject animatedObject)
        {
            // Only queues the object: it joins AnimatedObjects at the next MaterializeNewObjects,
            // although AllAnimatedObjects shows it at once.
            NewAnimatedObjects[animatedObject.GetHashCode()] = animatedObject;
        }

        public void AddAnimatedObjects(IEnumerable<BaseAnimatedObject> animatedObjects)
        {
            foreach (var animatedObject in animatedObjects)
            {
                AddAnimatedObject(animatedObject);
            }
        }

        public void AddObjectToDestroy(BaseAnimatedObject gameObject)
        {
            // The object stays in its dictionary until CleanDestroyedObjects runs, but the All*
            // views already hide it.
            DestroyedObjects[gameObject.GetHashCode()] = gameObject;
        }

        public void AddStaticObject(BaseAnimatedObject staticObject)
        {
            NewStaticObjects[staticObject.GetHashCode()] = staticObject;
        }

        public void AddStaticObjects(IEnumerable<BaseAnimatedObject> staticObjects)
        {
            foreach (var staticObject in staticObjects)
            {
                AddStaticObject(staticObject);
            }
        }

        public void CleanDestroyedObjects()
        {
            // Each queued object goes to the Disruptor first and is then removed from whichever
            // dictionary holds it, checked in this order: live animated, live static, new
            // animated, new static. The inner loop repeats only while TryRemove reports failure;
            // an object found in none of them ends the loop at once.
            foreach (var destroyedObject in DestroyedObjects.Values)
            {
                Disruptor.DisposeObject(destroyedObject);

                bool removed;

                do
                {
                    removed = true;

                    if (AnimatedObjects.ContainsKey(destroyedObject.GetHashCode()))
                    {
                        removed = AnimatedObjects.TryRemove(destroyedObject.GetHashCode(), out _);
                    }
                    else if (StaticObjects.ContainsKey(destroyedObject.GetHashCode()))
                    {
                        removed = StaticObjects.TryRemove(destroyedObject.GetHashCode(), out _);
                    }
                    else if (NewAnimatedObjects.ContainsKey(destroyedObject.GetHashCode()))
                    {
                        removed = NewAnimatedObjects.TryRemove(destroyedObject.GetHashCode(), out _);
                    }
                    else if (NewStaticObjects.ContainsKey(destroyedObject.GetHashCode()))
                    {
                        removed = NewStaticObjects.TryRemove(destroyedObject.GetHashCode(), out _);
                    }
                }
                while (!removed);

            }

            // Clearing after the walk leaves the queue empty for the next tick.
            DestroyedObjects.Clear();
        }

        public void ClearLayerObjects()
        {
            // Runs with the model paused, so a call to Update made meanwhile returns at once while
            // every object is queued for destruction.
            PauseAndExecute(
              () =>
              {
                foreach (var animatedObject in AllObjects)
                {
                  AddObjectToDestroy(animatedObject);
                }

                // During an update the queue is left to UpdateOverride's own cleaning passes;
                // otherwise it is emptied now and a garbage collection is forced.
                if (State != AnimatedGameState.Updating)
                {
                  CleanDestroyedObjects();
                  GC.Collect();
                }

                ClearLevelCounters();

              });
        }

        public void ClearAnimatedObjects()
        {
            // Unlike ClearLayerObjects, this touches only live animated objects, leaves static and
            // pending objects alone, and does not pause.
            foreach (var animatedObject in AnimatedObjects.Select(kv => kv.Value))
            {
                AddObjectToDestroy(animatedObject);
            }

            if (State != AnimatedGameState.Updating)
            {
                CleanDestroyedObjects();
                GC.Collect();
            }

            ClearLevelCounters();
        }

        public override void Dispose()
        {
            // Base disposal runs first, then every object is queued for destruction and, outside
            // an update, cleaned.
            base.Dispose();
            ClearLayerObjects();
        }

        public virtual void Execute(GameObjectCommand gameObjectCommand)
        {
            // A command that arrives without an executor is bound for this one call and unbound
            // afterwards, so its next execution finds its target again; an executor that was
            // already set stays in place.
            var somethingChanged = SetCommandExecutor(gameObjectCommand);
            gameObjectCommand.Execute();

            if (somethingChanged)
            {
                gameObjectCommand.Executor = null;
            }
        }

        public virtual void IncreaseScore(int scoreChange)
        {
            // A zero change, such as the default GetScoreIncrement result, skips the bar update.
            if (scoreChange == 0)
            {
                return;
            }

            PretenderBar.Value += scoreChange;
            UpdateResultBarsState();
        }

        public void PauseAndExecute(Action action)
        {
            // Restoring the previous flag, instead of setting it to false, keeps an outer pause in
            // force when calls nest.
            var wasPaused = IsPaused;
            IsPaused = true;

            action?.Invoke();

            IsPaused = wasPaused;
        }

        public virtual void Update(AnimationTimingInformation timing)
        {
            // A paused model, a subclass that cannot update, or an OnGameFieldUpdating hook that
            // returns false skips the whole tick.
            if (IsPaused || !CanUpdate || !OnGameFieldUpdating(timing))
            {
                return;
            }

            // Completion found at the end of one tick is handled on the next. That tick runs
            // OnLevelCompleted instead of UpdateOverride and raises LevelCompleted only if the
            // hook returns true. The flag is reset before the hook runs, so each detection is
            // processed once.
            if (ProcessLevelCompleted)
            {
                State = AnimatedGameState.ProcessingLevelCompleted;

                ProcessLevelCompleted = false;

                if (OnLevelCompleted())
                {
                    RaiseLevelCompleted();
                }

                State = AnimatedGameState.Undefined;
            }
            else
            {
                State = AnimatedGameState.Updating;

                UpdateOverride(timing);
                OnGameFieldUpdated(timing);

                // Sampled after the update, so changes made during this tick count toward
                // completion.
                ProcessLevelCompleted = IsLevelCompleted;
                State = AnimatedGameState.Undefined;
            }

            // A game over flagged during the tick is raised here, after the update, and the flag
            // is then cleared so it fires once.
            if (UseDeferredGameOverEvent && DoesDeferredGameOverShouldBeRaised)
            {
              RaiseGameOverEvent();
              DoesDeferredGameOverShouldBeRaised = false;
            }
        }

        #endregion Public Methods

        #region Protected Methods

        protected void MaterializeNewObjects()
        {
            // Live entries use the same hash-code key, so an object that is already live replaces
            // itself instead of being added twice.
            if (NewAnimatedObjects.Count > 0)
            {
                foreach (var animatedObject in NewAnimatedObjects.Select(kv => kv.Value))
                {
                    AnimatedObjects[animatedObject.GetHashCode()] = animatedObject;
                }

                NewAnimatedObjects.Clear();
            }

            if (NewStaticObjects.Count > 0)
            {
                foreach (var staticObject in NewStaticObjects.Select(kv => kv.Value))
                {
                    StaticObjects[staticObject.GetHashCode()] = staticObject;
                }

                NewStaticObjects.Clear();
            }
        }

        protected virtual void OnGameFieldUpdated(AnimationTimingInformation timing)
        {
        }

        /// <summary>
        /// The default allows every tick; an override that returns false makes Update skip that
        /// tick.
        /// </summary>
        protected virtual bool OnGameFieldUpdating(AnimationTimingInformation timing)
        {
            return true;
        }

        protected virtual void OnViewportChanged(Rect oldValue, Rect newValue)
        {
            // Objects without an animator are skipped, and the list is built first so the reset
            // loop does not walk the lazy object view.
            var animators = AllObjects
              .Where(go => go.Animator != null)
              .Select(go => go.Animator)
              .ToList();

            foreach (var animator in animators)
            {
                animator.ResetDestinationRectangle();
            }
        }

        #endregion Protected Methods

        #region Private Methods

        private bool SetCommandExecutor(GameObjectCommand gameObjectCommand)
        {
            var somethingChanged = false;

            if (gameObjectCommand.Executor == null)
            {
                somethingChanged = true;

                // The first object whose Name equals the command's name receives the command; when
                // none matches, the top-level executor is used, which may itself be null.
                var executor = AllObjects.FirstOrDefault(o => o.Name == gameObjectCommand.Name);
                gameObjectCommand.Executor = executor ?? TopLevelCommandsExecutor;
            }

            return somethingChanged;
        }

        #endregion Private Methods
    }
}
