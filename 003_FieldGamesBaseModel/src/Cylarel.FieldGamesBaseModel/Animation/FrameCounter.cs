/*
 * Tracks frame timing from each frame's delta seconds: a window of up to 100 frame-rate samples, a
 * frame count and the summed seconds that AnimationBase.Progress reads as its clock.
 */
using System.Linq;
using System.Collections.Generic;

namespace Cylarel.FieldGamesBaseModel.Animation
{
    public class FrameCounter
    {
        public const int MaximumSamples = 100;
        public double AverageFramesPerSecond { get; private set; }
        public long TotalFrames { get; private set; }
        public double TotalSeconds { get; private set; }
        public double CurrentFramesPerSecond { get; private set; }

        public bool Update(double deltaTime)
        {
            // A deltaTime of 0.02 gives 50; zero gives infinity under double division.
            CurrentFramesPerSecond = 1.0 / deltaTime;
            sampleBuffer.Enqueue(CurrentFramesPerSecond);

            // Until the queue passes 100 samples, the average just mirrors the latest rate.
            if (sampleBuffer.Count > MaximumSamples)
            {
                sampleBuffer.Dequeue();
                AverageFramesPerSecond = sampleBuffer.Average();
            }
            else
            {
                AverageFramesPerSecond = CurrentFramesPerSecond;

            }

            TotalFrames++;
            TotalSeconds += deltaTime;
            return true;
        }

        private readonly Queue<double> sampleBuffer = new Queue<double>();
    }
}
