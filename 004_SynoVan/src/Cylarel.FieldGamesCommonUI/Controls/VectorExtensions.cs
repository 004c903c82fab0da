using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    public static class VectorExtensions
    {
        /// <summary>
        /// Skew (2D cross) product: positive when <paramref name="other"/> turns from <paramref name="vector"/>
        /// towards the positive angles (from +x to +y).
        /// </summary>
        public static float Skew(this Vector2 vector, Vector2 other)
        {
            return vector.X * other.Y - vector.Y * other.X;
        }

        /// <summary>
        /// True when the point lies inside the triangle or on its border, whatever the order of its vertices.
        /// </summary>
        public static bool InTriangle(this Vector2 point, Vector2 vertex1, Vector2 vertex2, Vector2 vertex3)
        {
            var side1 = (vertex2 - vertex1).Skew(point - vertex1);
            var side2 = (vertex3 - vertex2).Skew(point - vertex2);
            var side3 = (vertex1 - vertex3).Skew(point - vertex3);
            var hasNegative = side1 < 0 || side2 < 0 || side3 < 0;
            var hasPositive = side1 > 0 || side2 > 0 || side3 > 0;
            return !(hasNegative && hasPositive);
        }
    }
}
