// Stand-in for the Spine runtime (spine-csharp): animation state. Only the members that the Digger code calls: it
// checks that the animations set and mixed are animations of the skeleton; the placeholder data holds no timelines.
namespace Spine
{
    /// <summary>
    /// The mix durations between the animations of one skeleton data.
    /// </summary>
    public class AnimationStateData
    {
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
            SkeletonData.FindAnimation(fromName);
            SkeletonData.FindAnimation(toName);
        }
    }

    /// <summary>
    /// The animations playing on the tracks of a skeleton.
    /// </summary>
    public class AnimationState
    {
        public AnimationState(AnimationStateData data)
        {
            Data = data;
        }

        public AnimationStateData Data { get; }

        /// <summary>
        /// Sets the named animation on a track; throws for an unknown animation.
        /// </summary>
        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Data.SkeletonData.FindAnimation(animationName);
        }

        /// <summary>
        /// Mixes the track out to the setup pose over <paramref name="mixDuration"/>.
        /// </summary>
        public void SetEmptyAnimation(int trackIndex, float mixDuration)
        {
        }

        public void Update(float delta)
        {
        }

        /// <summary>
        /// Poses the skeleton by the tracks' animations. The placeholder data holds no timelines, so the pose stays.
        /// </summary>
        public void Apply(Skeleton skeleton)
        {
        }
    }
}
