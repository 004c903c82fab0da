/*
 * Holds two durations, one for animation and one for movement.
 */
using System;

namespace Cylarel.FieldGamesBaseModel {
    public class MovingObjectTimings {
        public TimeSpan AnimationDuration { get; set; }
        public TimeSpan MovementDuration { get; set; }
    }
}
