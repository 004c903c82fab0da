using System;

namespace Cylarel.FieldGamesCommonUI
{
    /// <summary>
    /// Defaults: no bounding box, an empty shift, an empty sprite size, and a SpriteDuration of
    /// TimeSpan.MaxValue.
    /// </summary>
    public class AnimatorParameters
    {
        #region Properties

        public bool DrawBoundingBox { get; set; }

        public Size FirstSpriteShift { get; set; } = Size.Empty;

        public string ImageUri { get; set; }

        // The time all sprites of a sequence are shown in; TimeSpan.MaxValue keeps one sprite.
        public TimeSpan SpriteDuration { get; set; } = TimeSpan.MaxValue;

        public Size SpriteSize { get; set; } = Size.Empty;

        #endregion Properties
    }
}
