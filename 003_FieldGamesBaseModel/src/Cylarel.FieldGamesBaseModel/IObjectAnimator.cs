using System;
using Cylarel.FieldGamesBaseModel.Animation;

namespace Cylarel.FieldGamesBaseModel
{
    /// <summary>
    /// Defines properties and methods to animate internal property value of a .NET type.
    /// </summary>
    public interface IObjectAnimator : IDisposable
    {
        /// <summary>
        /// Both animators are compared within the given toleranceLevel.
        /// </summary>
        bool IntersectWith(IObjectAnimator otherObject, double toleranceLevel);
        void PlayEffect(string effectSoundName, bool loop);
        void PlaySound(string backgroundSoundName, bool loop);

        void ResetDestinationRectangle();
        /// <summary>
        /// Background and effect playback each have their own stop method.
        /// </summary>
        void StopBackgroundPlayer();
        void StopEffectsPlayer();
        void UpdateAnimationSettings(object updateParameters);
        void UpdatePosition();
        /// <summary>
        /// Settable, so an animator can be pointed at a different object.
        /// </summary>
        BaseAnimatedObject AnimatedObject { get; set; }
    }
}
