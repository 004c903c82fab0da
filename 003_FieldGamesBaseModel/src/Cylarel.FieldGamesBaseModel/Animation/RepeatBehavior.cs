/*
 * Says how long an animation repeats: by iteration count, by elapsed clock time, or forever when
 * neither flag is set; AnimationBase.Progress stops only once a flagged limit is exceeded.
 */
using System;

namespace Cylarel.FieldGamesBaseModel.Animation
{
    /// <summary>
    /// Instructs an animated element to repeat its animation.
    /// </summary>
    public struct RepeatBehavior
    {
        public static RepeatBehavior Forever => forever;

        public RepeatBehavior(double count)
        {
            Count = count;
            Duration = TimeSpan.Zero;
            HasCount = true;
            HasDuration = false;
        }

        public RepeatBehavior(TimeSpan duration)
        {
            // Count -1 is ignored because HasCount is false, so Progress never reads it.
            Count = -1;
            Duration = duration;
            HasCount = false;
            HasDuration = true;
        }

        private static RepeatBehavior CreateForever()
        {
            RepeatBehavior forever = new RepeatBehavior();

            forever.Count = -1;
            forever.Duration = TimeSpan.Zero;
            forever.HasCount = false;
            forever.HasDuration = false;

            return forever;
        }

        public double Count { get; private set; }
        public TimeSpan Duration { get; private set; }
        public bool HasCount { get; private set; }
        public bool HasDuration { get; private set; }

        /// <summary>
        /// Built once by the static initializer; Forever hands out copies of this struct.
        /// </summary>
        private static RepeatBehavior forever = CreateForever();
    }
}
