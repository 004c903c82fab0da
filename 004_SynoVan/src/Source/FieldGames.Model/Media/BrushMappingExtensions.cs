using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Media
{
    public static class BrushMappingExtensions
    {
        /// <summary>
        /// Maps a point of a brush into the coordinates of the painted area.
        /// </summary>
        /// <param name="point">The point, in the brush's mapping mode.</param>
        /// <param name="mappingMode">The mapping mode of the brush.</param>
        /// <param name="rect">The painted area.</param>
        /// <returns>The point in the coordinates that <paramref name="rect"/> is given in.</returns>
        public static Vector2 GetAbsolutePoint(this Vector2 point, BrushMappingMode mappingMode, Rect rect)
        {
            var offset = mappingMode == BrushMappingMode.RelativeToBoundingBox
                ? point * new Vector2((float)rect.Width, (float)rect.Height)
                : point;
            return rect.Location + offset;
        }
    }
}
