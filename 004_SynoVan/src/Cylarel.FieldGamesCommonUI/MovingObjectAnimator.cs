/*
 * Draws a game object either as a static texture or as frames of a sprite sheet, moving through
 * the frames as time passes. SetupSpriteAnimation and ChangeSpriteSequence set the frame count,
 * and its setter derives the per-frame duration; until one of them runs, UpdateAppearance does
 * nothing. Measure gives the animator a default size before layout, and Render draws the current
 * frame into the destination rectangle with the transformation.
 */
using Cylarel.BinaryTrees;
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Cylarel.FieldGamesCommonUI.Controls;

namespace Cylarel.FieldGamesCommonUI
{
    public class MovingObjectAnimator : BaseAnimator
    {
        #region Fields

        /// <summary>
        /// Null until UpdateSpriteTimings runs through the SpriteCount setter; while it is null,
        /// frames never advance.
        /// </summary>
        private TimeSpan? spriteUpdateDuration;
        private TimeSpan lastSpriteUpdate = TimeSpan.Zero;
        private int spriteCount = 1;

        #endregion Fields

        #region Constructors

        public MovingObjectAnimator(AnimatorParameters parameters)
        {
            AnimatorParameters = parameters;
        }

        #endregion Constructors

        #region Properties

        public bool LoopImages { get; set; } = true;
        /// <summary>
        /// Starts far below zero, so SourceRect ignores the sprite sheet until an animation is set
        /// up.
        /// </summary>
        public int SpriteIdx { get; protected set; } = int.MinValue;

        protected Color TintColor { get; set; } = Color.White;
        public AnimatorParameters AnimatorParameters { get; }
        public Texture2D Image
        {
            get
            {
                if (SpriteSheet != null)
                    return SpriteSheet.Image;
                else if (StaticImage != null)
                    return StaticImage;
                return null;
            }
        }

        public bool IsImmediateAppearanceUpdateRequested { get; set; }
        public override MeasuredObject MeasuredParent { get; internal set; }

        public Rect SourceRect
        {
            get
            {
                var result = Rect.Empty;
                // With a sprite sheet but a negative index, this falls back to the static image,
                // or stays empty if there is none.
                if (SpriteSheet != null && SpriteIdx >= 0)
                    result = SpriteSheet.GetSourceRect(SpriteIdx);
                else if (StaticImage != null)
                    return new Rect(0, 0, StaticImage.Width, StaticImage.Height);
                return result;
            }
        }

        public int SpriteCount
        {
            get
            {
                return spriteCount;
            }
            protected set
            {
                spriteCount = value;
                UpdateSpriteTimings();
            }
        }

        public SpriteSheet SpriteSheet { get; private set; }
        public int StartSpriteIdx { get; protected set; }
        public virtual Transformation Transform { get { return Transformation.Identity; } }
        protected Texture2D StaticImage { get; set; }
        protected Texture2D BoundingBoxTexture { get; set; }

        #endregion Properties

        #region Methods
        public override void Dispose()
        {
            base.Dispose();
            // Only the bounding box texture is disposed here; the sprite sheet and the static
            // image are just dropped.
            BoundingBoxTexture?.Dispose();
            MeasuredParent = null;
            AnimatedObject = null;
            SpriteSheet = null;
            StaticImage = null;
        }
        public override bool IntersectWith(IObjectAnimator otherObject, double toleranceLevel)
        {
            var result = false;

            // Moving animators compare destination rectangles, spine animators apply their own
            // test, and any other type gives false.
            var animator = otherObject as MovingObjectAnimator;
            if (animator != null)
                result = DestinationRect.IntersectWith(animator.DestinationRect, toleranceLevel);
            else
            {
                var spineObjectAnimator = otherObject as SpineObjectAnimator;
                if (spineObjectAnimator != null)
                    result = spineObjectAnimator.IntersectWith(this, toleranceLevel);
            }
            return result;
        }

        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            // Refreshes the viewport location before layout uses it.
            AnimationMeasure.Measure(gamePanel);
            // An unsized animator gets one relative cell on a grid panel, or the object's model
            // size otherwise.
            if (!DesiredSize.IsValid)
            {
                var fieldGamePanel = gamePanel as GameFieldPanel;
                if (fieldGamePanel != null)
                    DesiredSize = fieldGamePanel.RelativeCellSize;
                else
                    DesiredSize = new Size(AnimatedObject.Size.Width, AnimatedObject.Size.Height);
            }

            base.Measure(gamePanel, availableSize);
        }

        public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (CanBeRendered && Image != null)
            {
                var destRect = DestinationRect;
                var sourceRect = SourceRect;
                if (destRect.IsValid && sourceRect.IsValid)
                {
                    if (AnimatorParameters.DrawBoundingBox)
                    {
                        // The last frame's box is drawn by now: the batch may draw this one only at its end.
                        BoundingBoxTexture?.Dispose();
                        BoundingBoxTexture = Utilities.CreateRectangleTexture(gamePanel, destRect, 2, new RectangleStyle()
                        {
                            Background = new Media.SolidColorBrush(Color.Transparent),
                            Stroke = new Media.SolidColorBrush(Color.Red)
                        });
                        spriteBatch.Draw(BoundingBoxTexture, destRect.Location, Color.White);
                    }

                    // The offset is applied after the bounding box is drawn, so the box marks the
                    // unshifted rectangle.
                    destRect.Offset(Transform.Offset);
                    spriteBatch.Draw(Image, destRect.ToRectangle(), sourceRect.ToRectangle(), TintColor, Transform.Rotation, Transform.Origin, SpriteEffects.None, 0);

                }

                // Sound plays whenever rendering is allowed and an image exists, even if an
                // invalid rectangle meant nothing was drawn.
                PlaySound(gamePanel);
            }
        }

        public void SetupSpriteAnimation(SpriteSheet spriteSheet)
        {
            SpriteSheet = spriteSheet;
            SpriteCount = spriteSheet.SpriteCount;
            // Set to -1 so that the first advance lands on frame 0.
            SpriteIdx = -1;
        }

        public override void UpdateAnimationSettings(Object updateParameters)
        {
            IsImmediateAppearanceUpdateRequested = true;
        }

        public override void UpdateAppearance(BaseGamePanel gamePanel, TimeSpan elapsedTime)
        {
            lastSpriteUpdate += elapsedTime;
            // Frame stepping: with 100 ms per frame and 250 ms accumulated, the loop advances two
            // frames and 50 ms carries over into the next call.
            if (spriteUpdateDuration != null && ((lastSpriteUpdate > spriteUpdateDuration.Value) || IsImmediateAppearanceUpdateRequested))
            {
                var start = spriteUpdateDuration.Value;
                while (start < lastSpriteUpdate)
                {
                    SpriteIdx++;
                    // Past the sequence's last frame, it loops back to the start or holds the last
                    // frame; leftover time stays accumulated for later calls.
                    if (SpriteIdx >= (StartSpriteIdx + SpriteCount))
                    {
                        OnSpriteLoopCompleted();
                        SpriteIdx = LoopImages ? StartSpriteIdx : StartSpriteIdx + SpriteCount - 1;
                        break;
                    }
                    start += spriteUpdateDuration.Value;
                }
                lastSpriteUpdate -= ( start - spriteUpdateDuration.Value);
                IsImmediateAppearanceUpdateRequested = false;
            }


        }

        public override void UpdatePosition()
        {
        }

        protected virtual void ChangeSpriteSequence(int startIdx, int sequenceLength)
        {
            StartSpriteIdx = startIdx;
            SpriteCount = sequenceLength;
            // One before startIdx so the next advance shows startIdx; clearing the accumulated
            // time restarts frame timing.
            SpriteIdx = startIdx - 1;
            lastSpriteUpdate = TimeSpan.Zero;
        }

        protected virtual void OnSpriteLoopCompleted()
        {
        }

        protected void UpdateSpriteTimings()
        {
            // The whole cycle is split across the frames, so 600 ms over 6 frames gives 100 ms;
            // MaxValue means frames never advance on elapsed time alone.
            spriteUpdateDuration = AnimatorParameters.SpriteDuration != TimeSpan.MaxValue ? TimeSpan.FromMilliseconds(AnimatorParameters.SpriteDuration.TotalMilliseconds / spriteCount) : TimeSpan.MaxValue;
        }
        #endregion Methods
    }
}
