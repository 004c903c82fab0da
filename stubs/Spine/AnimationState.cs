// Stand-in for the Spine runtime (spine-csharp): animation state. Only the members that the Digger code calls: it
// keeps the animation set on each track, its time and the mix duration from the animation it replaced.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// The mix durations between the animations of one skeleton data.
    /// </summary>
    public class AnimationStateData
    {
        private readonly Dictionary<(string, string), float> mixes = new Dictionary<(string, string), float>();

        public AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData;
        }

        public SkeletonData SkeletonData { get; }

        /// <summary>
        /// Sets the time to mix from one animation to another; both must be animations of the data.
        /// </summary>
        public void SetMix(string fromName, string toName, float duration)
        {
            mixes[(SkeletonData.FindAnimation(fromName).Name, SkeletonData.FindAnimation(toName).Name)] = duration;
        }

        internal float GetMix(Animation from, Animation to)
        {
            return mixes.TryGetValue((from.Name, to.Name), out var duration) ? duration : 0;
        }
    }

    /// <summary>
    /// The animations playing on the tracks of a skeleton.
    /// </summary>
    public class AnimationState
    {
        private static readonly Animation EmptyAnimation = new Animation { Name = "<empty>" };
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data)
        {
            Data = data;
        }

        public AnimationStateData Data { get; }

        /// <summary>
        /// Sets the named animation on a track, replacing what it played; throws for an unknown animation.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetEntry(trackIndex, Data.SkeletonData.FindAnimation(animationName), loop, -1);
        }

        /// <summary>
        /// Mixes the track out to the setup pose over <paramref name="mixDuration"/>; then the track is cleared.
        /// </summary>
        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            return SetEntry(trackIndex, EmptyAnimation, false, mixDuration);
        }

        /// <summary>
        /// The entry playing on a track, or null.
        /// </summary>
        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        /// <summary>
        /// Advances the time of each track; an empty animation is cleared when its mix is over.
        /// </summary>
        public void Update(float delta)
        {
            for (var i = 0; i < tracks.Count; i++)
            {
                var entry = tracks[i];

                if (entry != null)
                {
                    entry.TrackTime += delta;

                    if (entry.Animation == EmptyAnimation && entry.TrackTime >= entry.MixDuration)
                    {
                        tracks[i] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Poses the skeleton by the tracks' animations. The placeholder data holds no timelines, so the pose stays.
        /// </summary>
        public void Apply(Skeleton skeleton)
        {
        }

        private TrackEntry SetEntry(int trackIndex, Animation animation, bool loop, float mixDuration)
        {
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }

            var previous = tracks[trackIndex];
            var entry = new TrackEntry(trackIndex, animation, loop);
            entry.MixDuration = mixDuration >= 0 ? mixDuration : previous == null ? 0 : Data.GetMix(previous.Animation, animation);
            tracks[trackIndex] = entry;

            return entry;
        }
    }

    /// <summary>
    /// An animation set on a track.
    /// </summary>
    public class TrackEntry
    {
        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
        }

        public int TrackIndex { get; }

        public Animation Animation { get; }

        public bool Loop { get; }

        public float TrackTime { get; internal set; }

        public float MixDuration { get; internal set; }
    }
}
