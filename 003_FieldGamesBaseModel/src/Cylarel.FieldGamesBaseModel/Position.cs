/*
 * A point held as two doubles, which can be shifted by a float vector (adding takes a
 * System.Numerics vector, subtracting an XNA one) and compares by exact equality of X and Y.
 */
using System;

namespace Cylarel.FieldGamesBaseModel
{
    /// <summary>
    /// A point in relative units.
    /// </summary>
    public struct Position : IEquatable<Position>
    {
        #region Constructors

        public Position(double x, double y)
        {
            X = x;
            Y = y;
        }

        #endregion Constructors

        #region Properties

        public static Position Empty => new Position(0, 0);

        /// <summary>
        /// True only at (0, 0), so a real point at the origin cannot be told apart from Empty.
        /// </summary>
        public bool IsEmpty => X == 0 && Y == 0;

        public double X { get; set; }

        public double Y { get; set; }

        #endregion Properties

        #region Methods

        public static Position operator +(Position position, System.Numerics.Vector2 shift)
        {
            return new Position(position.X + shift.X, position.Y + shift.Y);
        }

        /// <summary>
        /// This operator takes the XNA vector type, while the addition above takes the
        /// System.Numerics one.
        /// </summary>
        public static Position operator -(Position position, Microsoft.Xna.Framework.Vector2 shift)
        {
            return new Position(position.X - shift.X, position.Y - shift.Y);
        }

        /// <summary>
        /// Exact comparison with no tolerance; ViewModelBase.AreEquals is the tolerant one.
        /// </summary>
        public bool Equals(Position other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is Position other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y);
        }

        #endregion Methods
    }
}
