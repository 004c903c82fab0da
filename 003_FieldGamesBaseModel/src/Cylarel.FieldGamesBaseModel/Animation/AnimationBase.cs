using System;
using System.Linq;
using System.Xml.Serialization;
using Cylarel.FieldGamesBaseModel;

namespace Cylarel.FieldGamesBaseModel.Animation
{
    /// <summary>
    /// An abstract class for animating native types.
    /// </summary>
    public abstract class AnimationBase
    {
        /// <summary>
        /// Notifies that the animation has completed.
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// Begins the animation.
        /// </summary>
        public virtual void Begin()
        {
            CurrentState = ClockState.Active;
            IsCompletedInternal = false;
            // Clearing startTime makes the next Progress call anchor the clock to the frame
            // counter.
            startTime = null;
        }

        public virtual void Progress(TimeSpan elapsedTime, FrameCounter frameCounter)
        {
            if (CurrentState != ClockState.Stopped)
            {
                if (startTime == null)
                {
                    startTime = TimeSpan.FromSeconds(frameCounter.TotalSeconds);
                    CurrentTime = TimeSpan.Zero;
                    CurrentIteration = 1;
                    CurrentProgress = 0;
                }

                // Clock time comes from FrameCounter.TotalSeconds measured from the first Progress
                // call, not from the sum of elapsedTime.
                TimeSpan clockTime = TimeSpan.FromSeconds(frameCounter.TotalSeconds) - startTime.Value;

                //wait until we're supposed to be moving this obj around
                if (BeginTime == null || clockTime >= BeginTime.Value)
                {
                    //update progress to value between 0~1
                    var duration = IterationDuration.TotalMilliseconds;
                    // Progress uses the time from before this tick is added, so it trails by one
                    // tick. For example, Duration 1000 ms and CurrentTime 500 ms give 0.5.
                    var currentTime = CurrentTime ?? TimeSpan.Zero;
                    // A zero duration gives progress 0. A null Duration gives TimeSpan.MaxValue,
                    // so progress stays near 0.
                    CurrentProgress = Math.Abs(duration) > DoubleEpsilon
                        ? Math.Min(currentTime.TotalMilliseconds / duration, 1)  // get a interpolated value
                        : 0;

                    //iteration finished, start the next one
                    if (ViewModelBase.AreEquals(CurrentProgress ?? 0, 1))
                    {
                        // When an iteration completes, time restarts at zero and this tick's
                        // elapsed time is dropped.
                        CurrentIteration = CurrentIteration + 1;
                        CurrentTime = TimeSpan.Zero;
                    }
                    else
                    {
                        //0.5 trigger to move backward
                        var total = currentTime.TotalMilliseconds + elapsedTime.TotalMilliseconds;

                        if (AutoReverse)
                        {
                            // With AutoReverse, the tick that would cross Duration, the midpoint
                            // of the doubled iteration, sets a flag. The next tick reports exactly
                            // 0.5 and does not advance time.
                            if (currentTime.TotalMilliseconds < (Duration ?? TimeSpan.MaxValue).TotalMilliseconds
                                && total >= (Duration ?? TimeSpan.MaxValue).TotalMilliseconds)
                            {
                                timelineReachBorderStateAtNextTick = true;
                            }
                            else if (timelineReachBorderStateAtNextTick)
                            {
                                CurrentProgress = 0.5;
                                total = currentTime.TotalMilliseconds;
                                timelineReachBorderStateAtNextTick = false;
                            }
                        }

                        CurrentTime = TimeSpan.FromMilliseconds(total);
                    }

                    OnCurrentTimeInvalidated();

                    // Stops once the iteration count exceeds RepeatBehavior.Count or clock time
                    // passes RepeatBehavior.Duration. With Count 1, stopping happens when
                    // iteration 2 begins.
                    if ((RepeatBehavior.HasCount || RepeatBehavior.HasDuration)
                        && ((RepeatBehavior.HasCount && (CurrentIteration ?? 1) > RepeatBehavior.Count)
                            || (RepeatBehavior.HasDuration && clockTime > RepeatBehavior.Duration)))
                    {
                        IsCompletedInternal = true;
                        Stop();
                    }
                }
                // Completed fires on the tick that stops the animation. Later calls do nothing
                // because the state is Stopped.
                RaiseCompletedEvent();
            }
        }

        /// <summary>
        /// Pauses the animation.
        /// </summary>
        public void Pause()
        {
            // Progress itself does not read this flag.
            IsPaused = true;
        }

        /// <summary>
        /// Resumes the animation if it has been paused.
        /// </summary>
        public void Resume()
        {
            IsPaused = false;
        }

        /// <summary>
        /// Stops the animation.
        /// </summary>
        public virtual void Stop()
        {
            CurrentState = ClockState.Stopped;
            // FillBehavior.Stop clears iteration, progress and time to null. Any other value keeps
            // the last values.
            if (FillBehavior == FillBehavior.Stop)
            {
                CurrentIteration = null;
                CurrentProgress = null;
                CurrentTime = null;
            }
        }

        public bool AnimationStarted { get; private set; }
        public bool AutoReverse { get; set; }
        public TimeSpan? BeginTime { get; set; } = TimeSpan.Zero;
        public ClockState CurrentState { get; private set; } = ClockState.Stopped;

        /// <summary>
        /// Gets the current iteration (cycle) of this animation.
        /// </summary>
        /// <returns>
        /// Current iteration (cycle) of this animation
        /// </returns>
        public int? CurrentIteration { get; private set; }
        
        /// <summary>
        /// Gets the current iteration progress of this animation.
        /// </summary>
        /// <returns>
        /// Current iteration progress of this animation
        /// </returns>
        public double? CurrentProgress { get; private set; }

        /// <summary>
        /// Gets the time elapsed within the current iteration of this animation.
        /// </summary>
        /// <returns>
        /// Time elapsed within the current iteration of this animation
        /// </returns>
        public TimeSpan? CurrentTime { get; private set; }

        /// <summary>
        /// Gets or sets a value that gets time that the animation should end
        /// </summary>
        /// <returns>
        /// The duration time of the animation dedicated to an appropriate animated object.
        /// </returns>
        public TimeSpan? Duration { get; set; } = TimeSpan.Zero;

        /// <summary>
        /// Gets or sets a behavior of this animation that specifies how the animation 
        /// behaves after is has completed.
        /// </summary>
        /// <returns>
        /// The followed behavior of the animation.
        /// </returns>
        public FillBehavior FillBehavior { get; set; }

        /// <summary>
        /// Gets a description of the repetitive behaviour of this animation, specifying whether the 
        /// animation should stop after it completes or return to the initial postion.
        /// </summary>
        /// <returns>
        /// Repetitive behaviour of this animation.
        /// </returns>
        public RepeatBehavior RepeatBehavior { get; set; } = new RepeatBehavior(1);

        /// <summary>
        /// Gets a value showing the animation completion state.
        /// </summary>
        /// <returns>
        /// Completion status of this animation.
        /// </returns>
        public virtual bool IsCompleted => IsCompletedInternal;

        /// <summary>
        /// Gets a value indicating whether the animation is paused or not.
        /// </summary>
        /// <returns>True if this animation is paused; Otherwise, false</returns>
        public bool IsPaused { get; private set; }

        /// <summary>
        /// Returns a duration of a single iteration.
        /// Normally it would be the <see cref="Duration"/> but doubled
        /// if the <see cref="AutoReverse"/> state is true; <see cref="TimeSpan.MaxValue"/>
        /// if no duration is set.
        /// </summary>
        private TimeSpan IterationDuration
        {
            get
            {
                if (Duration is TimeSpan it)
                {
                    // AutoReverse doubles the iteration, so 300 ms becomes 600 ms.
                    return TimeSpan.FromMilliseconds((AutoReverse ? 2 : 1) * it.TotalMilliseconds);
                }
                else
                {
                    return TimeSpan.MaxValue;
                }
            }
        }

        internal virtual void RaiseCompletedEvent()
        {
            if (IsCompleted)
            {
                Completed?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCurrentTimeInvalidated()
        {
        }

        /// <summary>
        /// Indicates whether the animation has been completed or not.
        /// </summary>
        private bool IsCompletedInternal { get; set; }
        private TimeSpan? startTime;
        private const double DoubleEpsilon = float.Epsilon;
        private bool timelineReachBorderStateAtNextTick;
    }
}
