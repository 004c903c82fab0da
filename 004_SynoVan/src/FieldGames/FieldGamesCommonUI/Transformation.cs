using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI
{
    /// <summary>
    /// A shift, rotation and scale applied to what is drawn.
    /// </summary>
    public struct Transformation
    {
        #region Properties

        /// <summary>
        /// Gets the transformation that changes nothing.
        /// </summary>
        public static Transformation Identity => new Transformation { Scale = Vector2.One };

        /// <summary>
        /// Gets a value indicating whether the transformation changes nothing.
        /// </summary>
        public bool IsIdentity => Offset == Vector2.Zero && Origin == Vector2.Zero && Rotation == 0 && Scale == Vector2.One;

        /// <summary>
        /// Gets or sets the shift of the drawn item.
        /// </summary>
        public Vector2 Offset { get; set; }

        /// <summary>
        /// Gets or sets the point the rotation turns around.
        /// </summary>
        public Vector2 Origin { get; set; }

        /// <summary>
        /// Gets or sets the rotation.
        /// </summary>
        public float Rotation { get; set; }

        /// <summary>
        /// Gets or sets the scale along each axis.
        /// </summary>
        public Vector2 Scale { get; set; }

        #endregion Properties
    }
}
