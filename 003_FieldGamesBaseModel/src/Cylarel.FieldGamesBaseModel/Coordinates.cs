using System;

namespace Cylarel.FieldGamesBaseModel
{
    /// <summary>
    /// A cell of the game field, or a step from one cell to the next.
    /// </summary>
    public struct Coordinates : IEquatable<Coordinates>
    {
        #region Constructors

        public Coordinates(int row, int column)
        {
            Row = row;
            Column = column;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// One row back.
        /// </summary>
        public static Coordinates Down => new Coordinates(-1, 0);

        /// <summary>
        /// No cell, or no step.
        /// </summary>
        public static Coordinates Empty => new Coordinates(0, 0);

        /// <summary>
        /// One column back.
        /// </summary>
        public static Coordinates Left => new Coordinates(0, -1);

        /// <summary>
        /// One column on.
        /// </summary>
        public static Coordinates Right => new Coordinates(0, 1);

        /// <summary>
        /// One row on.
        /// </summary>
        public static Coordinates Up => new Coordinates(1, 0);

        public int Column { get; set; }

        public bool IsEmpty => Row == 0 && Column == 0;

        /// <summary>
        /// True for a step along a row.
        /// </summary>
        public bool IsHorisontal => Row == 0 && Column != 0;

        public int Row { get; set; }

        #endregion Properties

        #region Methods

        public static Coordinates operator +(Coordinates left, Coordinates right)
        {
            return new Coordinates(left.Row + right.Row, left.Column + right.Column);
        }

        public static Coordinates operator -(Coordinates left, Coordinates right)
        {
            return new Coordinates(left.Row - right.Row, left.Column - right.Column);
        }

        public static Coordinates operator *(int factor, Coordinates coordinates)
        {
            return new Coordinates(factor * coordinates.Row, factor * coordinates.Column);
        }

        public static bool operator ==(Coordinates left, Coordinates right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Coordinates left, Coordinates right)
        {
            return !left.Equals(right);
        }

        public bool Equals(Coordinates other)
        {
            return Row == other.Row && Column == other.Column;
        }

        public override bool Equals(object obj)
        {
            return obj is Coordinates other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Row, Column);
        }

        public override string ToString()
        {
            return $"{Row},{Column}";
        }

        #endregion Methods
    }
}
