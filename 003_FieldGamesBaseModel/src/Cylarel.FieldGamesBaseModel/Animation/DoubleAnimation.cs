/*
 * Turns the per-tick progress computed by the base class into a value between From and To, and
 * passes that value to SetValueAction.
 */
using System;
using Cylarel.FieldGamesBaseModel;

namespace Cylarel.FieldGamesBaseModel.Animation
{
    public class DoubleAnimation : AnimationBase
    {
        public double? By { get; set; }
        public IEasingFunction EasingFunction { get; set; }
        public double? From { get; set; }
        public double? To { get; set; }
        public Action<double> SetValueAction { get; set; }

        protected override void OnCurrentTimeInvalidated()
        {
            // Progress is null after Stop with FillBehavior.Stop, so a stopped animation pushes no
            // value.
            if (From == null || To == null || CurrentProgress == null)
            {
                return;
            }

            double change = To.Value - From.Value;
            double progress = CurrentProgress.Value;
            // With AutoReverse, progress 0.75 gives normalizedTime 2 × 0.25 = 0.5, so From 10 and
            // To 20 yields 15 on the way back.
            double normalizedTime = AutoReverse
                ? (progress <= 0.5
                    ? 2 * progress
                    : 2 * (1 - progress))
                : progress;

            double valueInProgress = From.Value + normalizedTime * change;
            // Clamping toward To keeps the value from overshooting in either direction, rising or
            // falling.
            valueInProgress = From <= To
                ? Math.Min(valueInProgress, To.Value)
                : Math.Max(valueInProgress, To.Value);

            SetValueAction?.Invoke(valueInProgress);
        }
    }
}
