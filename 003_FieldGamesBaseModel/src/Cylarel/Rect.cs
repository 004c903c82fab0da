/*
 * A float rectangle whose Top is Y and whose Bottom is Y + Height, built from coordinates, a
 * corner and a size, or two corner points. The edge and corner properties are all derived from X,
 * Y, Width and Height on each read. Contains counts the border, while IntersectsWith needs a
 * shared area, and IntersectWith first shrinks both rectangles by a share of their size. Offset
 * and Union change the value in place, and since Rect is a struct they change only the variable
 * they are called on.
 */
using System;
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework;

namespace Cylarel
{
    /// <summary>
    /// A rectangle given by its top left corner, its width and its height.
    /// </summary>
    public struct Rect : IEquatable<Rect>
    {
        #region Constructors

        /// <summary>
        /// No check on the arguments: a negative width or height is stored as given, and IsValid is
        /// what reports it.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rect(Vector2 location, Size size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        /// <summary>
        /// The position's doubles are narrowed to float here.
        /// </summary>
        public Rect(Position location, Size size)
            : this((float)location.X, (float)location.Y, size.Width, size.Height)
        {
        }

        /// <summary>
        /// The smallest rectangle that holds both points.
        /// </summary>
        public Rect(Vector2 point1, Vector2 point2)
            : this(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y),
                  Math.Abs(point2.X - point1.X), Math.Abs(point2.Y - point1.Y))
        {
        }

        #endregion Constructors

        #region Properties

        public static Rect Empty => new Rect(0, 0, 0, 0);

        public float Bottom => Y + Height;

        public Vector2 BottomLeft => new Vector2(Left, Bottom);

        /// <summary>
        /// For example (10, 20, 30, 40) gives a centre of (25, 40).
        /// </summary>
        public Vector2 Center => new Vector2(X + Width / 2, Y + Height / 2);

        public float Height { get; set; }

        /// <summary>
        /// All four values must be zero, so a zero-size rectangle anywhere but the origin is not
        /// empty.
        /// </summary>
        public bool IsEmpty => X == 0 && Y == 0 && Width == 0 && Height == 0;

        /// <summary>
        /// True when the rectangle has a finite area greater than zero.
        /// </summary>
        public bool IsValid => Size.IsValid;

        public float Left => X;

        public Vector2 Location
        {
            get { return new Vector2(X, Y); }
            // Moves the rectangle and keeps its size.
            set
            {
                X = value.X;
                Y = value.Y;
            }
        }

        public float Right => X + Width;

        public Size Size
        {
            get { return new Size(Width, Height); }
            // Resizes the rectangle and keeps its top left corner.
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        public float Top => Y;

        public Vector2 TopLeft => new Vector2(Left, Top);

        public Vector2 TopRight => new Vector2(Right, Top);

        public float Width { get; set; }

        public float X { get; set; }

        public float Y { get; set; }

        #endregion Properties

        #region Methods

        public static bool operator ==(Rect left, Rect right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Rect left, Rect right)
        {
            return !left.Equals(right);
        }

        public bool Contains(Vector2 point)
        {
            // Inclusive on every edge, so (0, 0, 10, 10) contains (10, 10).
            return point.X >= Left && point.X <= Right && point.Y >= Top && point.Y <= Bottom;
        }

        public bool Equals(Rect other)
        {
            return X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is Rect other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Width, Height);
        }

        /// <summary>
        /// Checks whether both rectangles overlap after each one is shrunk on every side
        /// by the given share of its size.
        /// </summary>
        public bool IntersectWith(Rect other, double toleranceLevel)
        {
            // Each rectangle loses half the share on each side. For a width of 100 and a share of
            // 0.2, that is 10 from the left and 10 from the right, leaving 80.
            return Deflate(toleranceLevel).IntersectsWith(other.Deflate(toleranceLevel));
        }

        /// <summary>
        /// Checks whether both rectangles share an area.
        /// </summary>
        public bool IntersectsWith(Rect other)
        {
            // Strict comparisons, so rectangles that only touch do not intersect. For (0, 0, 10,
            // 10) and (10, 0, 5, 5), other.Left < Right is 10 < 10, which is false.
            return other.Left < Right && Left < other.Right && other.Top < Bottom && Top < other.Bottom;
        }

        public void Offset(Vector2 offset)
        {
            X += offset.X;
            Y += offset.Y;
        }

        /// <summary>
        /// Grows the rectangle so that it holds the point.
        /// </summary>
        public void Union(Vector2 point)
        {
            // A zero-size rectangle at the point, so the union stretches the edges just far enough
            // to reach it.
            Union(new Rect(point.X, point.Y, 0, 0));
        }

        /// <summary>
        /// Grows the rectangle so that it holds the other one.
        /// </summary>
        public void Union(Rect other)
        {
            // All four edges are taken before X and Y are assigned, because Right and Bottom are
            // computed from X and Y and would shift once those change.
            var left = Math.Min(Left, other.Left);
            var top = Math.Min(Top, other.Top);
            var right = Math.Max(Right, other.Right);
            var bottom = Math.Max(Bottom, other.Bottom);
            X = left;
            Y = top;
            Width = right - left;
            Height = bottom - top;
        }

        private Rect Deflate(double share)
        {
            // dx and dy are half the share of the size. Share 1 leaves a zero-size rectangle at
            // the centre.
            var dx = (float)(Width * share / 2);
            var dy = (float)(Height * share / 2);
            return new Rect(X + dx, Y + dy, Width - 2 * dx, Height - 2 * dy);
        }

        #endregion Methods
    }
}
