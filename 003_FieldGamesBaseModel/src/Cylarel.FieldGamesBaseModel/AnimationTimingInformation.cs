/*
 * Carries the timing for one call to Update: time since the last update (BaseAnimatedFieldModel
 * feeds it to object lifetimes and movement), total time, a slow-running flag, an update count and
 * a frame counter.
 */
using Cylarel.FieldGamesBaseModel.Animation;
using System;

namespace Cylarel.FieldGamesBaseModel
{
    public class AnimationTimingInformation
    {
        #region Public Properties

        public TimeSpan ElapsedTime { get; set; }

        /// <summary>
        /// Returns animation information.
        /// </summary>
        /// <value>
        /// Animation information.
        /// </value>
        /// <since>1.0.2.0</since>
        public FrameCounter FrameCounter { get; set; }

        public bool IsRunningSlowly { get; set; }

        public TimeSpan TotalTime { get; set; }

        public long UpdateCount { get; set; }

        #endregion Public Properties
    }
}
