/*
 * Holds a 2D offset, origin, rotation and scale together as one value.
 */
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI
{
    public struct Transformation
    {
        #region Properties

        /// <summary>
        /// A default struct has Scale zero, so Identity sets it to one; IsIdentity checks for
        /// exactly these values.
        /// </summary>
        public static Transformation Identity => new Transformation { Scale = Vector2.One };

        public bool IsIdentity => Offset == Vector2.Zero && Origin == Vector2.Zero && Rotation == 0 && Scale == Vector2.One;

        public Vector2 Offset { get; set; }

        public Vector2 Origin { get; set; }

        public float Rotation { get; set; }

        public Vector2 Scale { get; set; }

        #endregion Properties
    }
}
