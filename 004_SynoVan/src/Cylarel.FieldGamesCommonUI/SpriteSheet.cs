/*
 * Cuts a sprite-sheet texture into a grid of equal sprites with a margin of FirstSpriteShift on
 * every side. The constructor counts the whole sprites that fit. GetSourceRect maps an index to
 * its source rectangle in row-major order.
 */
using System;
using Android.OS;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI
{
    public class SpriteSheet : IDisposable
    {
        private int spritesPerRow;

        public SpriteSheet(Texture2D bitmap, AnimatorParameters parameters)
        {
            AnimatorParameters = parameters;
            Image = bitmap;
            // The margin is removed from both sides and partial sprites are dropped. For example,
            // width 520, shift 10 and sprite width 100 give (520 - 20) / 100 = 5 per row.
            spritesPerRow = (int)((bitmap.Width - 2d * AnimatorParameters.FirstSpriteShift.Width) / AnimatorParameters.SpriteSize.Width);
            var spritesPerColumn = (int)((bitmap.Height - 2d * AnimatorParameters.FirstSpriteShift.Height) / AnimatorParameters.SpriteSize.Height);
            SpriteCount = spritesPerRow * spritesPerColumn;
        }

        public AnimatorParameters AnimatorParameters { get; private set; }

        public Texture2D Image { get; private set; }

        /// <summary>
        /// The constructor always overwrites this initial value.
        /// </summary>
        public int SpriteCount { get; private set; } = 1;

        public static SpriteSheet Load(ContentManager content, AnimatorParameters parameters)
        {
            return new SpriteSheet(content.Load<Texture2D>(parameters.ImageUri), parameters);
        }

        public void Dispose()
        {
        }

        public Rect GetSourceRect(int sprite)
        {
            // Row-major: with 5 per row, sprite 7 is row 1, column 2, at x = shift + 2 * width and
            // y = shift + height.
            var row = sprite / spritesPerRow;
            var column = sprite % spritesPerRow;

            return new Rect(new Vector2(AnimatorParameters.FirstSpriteShift.Width + AnimatorParameters.SpriteSize.Width * column,
                                                    AnimatorParameters.FirstSpriteShift.Height + AnimatorParameters.SpriteSize.Height * row), AnimatorParameters.SpriteSize);
        }
    }
}
