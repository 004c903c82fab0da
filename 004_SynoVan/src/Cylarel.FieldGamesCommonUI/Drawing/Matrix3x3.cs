using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Drawing
{
    /// <summary>
    /// A 3x3 matrix of a plane transformation in homogeneous coordinates, applied to column vectors.
    /// </summary>
    public struct Matrix3x3
    {
        #region Constructor

        /// <summary>
        /// Arguments go row by row. m13 and m23 are the translation, and the third row is the
        /// projective part; an affine map has 0, 0, 1 there. For example, M13 = 5 on the identity
        /// maps (1, 2) to (6, 2).
        /// </summary>
        public Matrix3x3(double m11, double m12, double m13,
                         double m21, double m22, double m23,
                         double m31, double m32, double m33)
        {
            M11 = m11;
            M12 = m12;
            M13 = m13;
            M21 = m21;
            M22 = m22;
            M23 = m23;
            M31 = m31;
            M32 = m32;
            M33 = m33;
        }

        #endregion

        #region Properties

        public double M11 { get; }

        public double M12 { get; }

        public double M13 { get; }

        public double M21 { get; }

        public double M22 { get; }

        public double M23 { get; }

        public double M31 { get; }

        public double M32 { get; }

        public double M33 { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Transforms a point: (x, y, 1) is multiplied by the matrix and divided by its third coordinate.
        /// </summary>
        public Vector2 Transform(Vector2 point)
        {
            var x = M11 * point.X + M12 * point.Y + M13;
            var y = M21 * point.X + M22 * point.Y + M23;
            var w = M31 * point.X + M32 * point.Y + M33;
            // When w is zero the components become infinite or NaN.
            return new Vector2((float)(x / w), (float)(y / w));
        }

        #endregion
    }
}
