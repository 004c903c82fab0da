using System;

namespace Cylarel.FieldGamesCommonUI
{
    /// <summary>
    /// Describes the sprite sheet of an animator and how fast its sprites change.
    /// </summary>
    public class AnimatorParameters
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the bounding box of the object is drawn.
        /// </summary>
        public bool DrawBoundingBox { get; set; }

        /// <summary>
        /// Gets or sets the shift of the first sprite from the edges of the image, in pixels.
        /// </summary>
        public Size FirstSpriteShift { get; set; } = Size.Empty;

        /// <summary>
        /// Gets or sets the content name of the sprite sheet image.
        /// </summary>
        public string ImageUri { get; set; }

        /// <summary>
        /// Gets or sets the time all sprites of a sequence are shown in; TimeSpan.MaxValue keeps one sprite.
        /// </summary>
        public TimeSpan SpriteDuration { get; set; } = TimeSpan.MaxValue;

        /// <summary>
        /// Gets or sets the size of one sprite, in pixels.
        /// </summary>
        public Size SpriteSize { get; set; } = Size.Empty;

        #endregion Properties
    }
}
