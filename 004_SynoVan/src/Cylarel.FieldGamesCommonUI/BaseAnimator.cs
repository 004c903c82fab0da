/*
 * Base for the visuals of animated game objects: it caches the object's on-screen rectangle and
 * buffers sound requests. DestinationRect is computed lazily from AnimationMeasure and
 * AnimatedObject. It is dropped on each Measure or measure invalidation, so it is recomputed for
 * the new layout. The public sound methods only enqueue, and the protected PlaySound(gamePanel)
 * drains both queues in order. Subclasses supply hit testing, position updates and settings
 * changes.
 */
using System.Collections.Generic;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Media;

namespace Cylarel.FieldGamesCommonUI
{
    // The sounds the object asks for are queued and played through the game panel when the animator renders.
    public abstract class BaseAnimator : ClickableControlRenderer, IObjectAnimator
    {
        #region Fields

        private readonly Queue<SoundProperties> backgroundSounds = new Queue<SoundProperties>();
        private readonly Queue<SoundProperties> effectSounds = new Queue<SoundProperties>();
        /// <summary>
        /// Cached result of GetDestinationRectangle; null means not yet computed or invalidated
        /// since the last use.
        /// </summary>
        private Rect? destinationRect;

        #endregion Fields

        #region Properties

        public BaseAnimatedObject AnimatedObject { get; set; }

        public AnimatorMeasure AnimationMeasure { get; set; }

        public Rect DestinationRect
        {
            get
            {
                // If the measure or the object is missing, Rect.Empty is cached. It stays cached
                // even if both are set later, until the next reset.
                if (destinationRect == null)
                {
                    destinationRect = AnimationMeasure != null && AnimatedObject != null
                        ? AnimationMeasure.GetDestinationRectangle(AnimatedObject)
                        : Rect.Empty;
                }

                return destinationRect.Value;
            }
        }

        #endregion Properties

        #region Methods

        public abstract bool IntersectWith(IObjectAnimator otherObject, double toleranceLevel);

        public override void InvalidateMeasure(bool deferred = false)
        {
            base.InvalidateMeasure(deferred);
            ResetDestinationRectangle();
        }

        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            // Clearing the cache first makes the next read after this layout pass recompute the
            // rectangle.
            ResetDestinationRectangle();
            base.Measure(gamePanel, availableSize);
        }

        public void PlayEffect(string effectSoundName, bool loop)
        {
            effectSounds.Enqueue(new SoundProperties { SoundFileName = effectSoundName, LoopSound = loop });
        }

        public void PlaySound(string backgroundSoundName, bool loop)
        {
            backgroundSounds.Enqueue(new SoundProperties { SoundFileName = backgroundSoundName, LoopSound = loop });
        }

        public void ResetDestinationRectangle()
        {
            destinationRect = null;
        }

        public void StopBackgroundPlayer()
        {
            // A stop is queued as a marker with no file name, so it keeps its place among the
            // queued plays and runs after plays queued before it.
            backgroundSounds.Enqueue(new SoundProperties { StopSound = true });
        }

        public void StopEffectsPlayer()
        {
            effectSounds.Enqueue(new SoundProperties { StopSound = true });
        }

        public abstract void UpdateAnimationSettings(object updateParameters);

        public abstract void UpdatePosition();

        protected void PlaySound(BaseGamePanel gamePanel)
        {
            // All background requests are applied before any effect request, whatever order the
            // two kinds were queued in.
            while (backgroundSounds.Count > 0)
            {
                var sound = backgroundSounds.Dequeue();
                if (sound.StopSound)
                {
                    gamePanel.StopBackgroundPlayer();
                }
                else
                {
                    gamePanel.PlaySound(sound.SoundFileName, sound.LoopSound);
                }
            }

            while (effectSounds.Count > 0)
            {
                var sound = effectSounds.Dequeue();
                if (sound.StopSound)
                {
                    gamePanel.StopEffectsPlayer();
                }
                else
                {
                    gamePanel.PlayEffect(sound.SoundFileName, sound.LoopSound);
                }
            }
        }

        #endregion Methods
    }
}
