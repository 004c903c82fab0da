/*
 * Turns a brush point into an absolute point offset from the rectangle's location.
 */
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Media
{
    public static class BrushMappingExtensions
    {
        public static Vector2 GetAbsolutePoint(this Vector2 point, BrushMappingMode mappingMode, Rect rect)
        {
            // Relative points scale by the rectangle size: (0.5, 1) in 200×100 gives offset (100,
            // 100).
            var offset = mappingMode == BrushMappingMode.RelativeToBoundingBox
                ? point * new Vector2(rect.Width, rect.Height)
                : point;
            return rect.Location + offset;
        }
    }
}
