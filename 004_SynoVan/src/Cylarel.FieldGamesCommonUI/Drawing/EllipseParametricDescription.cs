using System;

using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Drawing
{
    /// <summary>
    /// Represents ellipse as parametric function.
    /// </summary>
    internal class EllipseParametricDescription
    {

        #region Public properties

        /// <summary>
        /// Ellipse center.
        /// </summary>
        public Vector2 Center { get; set; }

        /// <summary>
        /// Rotation angle.
        /// </summary>
        public double RotationAngle { get; set; }

        /// <summary>
        /// Ellipse size.
        /// </summary>
        public Size Size { get; set; } = Size.Empty;

        /// <summary>
        /// Number of samples to get discrete representation of the ellipse.
        /// </summary>
        public int SamplesCount => (int)Math.Ceiling(Math.Max(Size.Width, Size.Height) * 2);

        #endregion

        #region Public methods

        /// <summary>
        /// Get x-coordinate of the corresponding point on the ellipse
        /// </summary>
        /// <param name="angle">Angle.</param>
        /// <returns>X-coordinate of point on ellipse.</returns>
        public double GetX(double angle)
        {
            // x = cx + W·cos t·cosθ − H·sin t·sinθ. With θ=0 this is cx + W·cos t. t is the
            // ellipse parameter, not the angle to the point unless W equals H.
            return Center.X + Size.Width * Math.Cos(angle) * Math.Cos(RotationAngle) - Size.Height * Math.Sin(angle) * Math.Sin(RotationAngle);
        }

        /// <summary>
        /// Get y-coordinate of the corresponding point on the ellipse
        /// </summary>
        /// <param name="angle">Angle.</param>
        /// <returns>Y-coordinate of point on ellipse.</returns>
        public double GetY(double angle)
        {
            // y = cy + W·cos t·sinθ + H·sin t·cosθ. For example, θ=0 and t=π/2 give cy + H.
            return Center.Y + Size.Width * Math.Cos(angle) * Math.Sin(RotationAngle) + Size.Height * Math.Sin(angle) * Math.Cos(RotationAngle);
        }

        #endregion

    }
}
