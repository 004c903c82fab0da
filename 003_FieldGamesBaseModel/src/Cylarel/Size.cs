using System;

namespace Cylarel
{
    /// <summary>
    /// A width and a height.
    /// </summary>
    public struct Size : IEquatable<Size>
    {
        #region Constructors

        public Size(double width, double height)
        {
            Width = (float)width;
            Height = (float)height;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The size of no width and no height.
        /// </summary>
        public static Size Empty => new Size(0, 0);

        public float Height { get; set; }

        /// <summary>
        /// True when both the width and the height are zero.
        /// </summary>
        public bool IsEmpty => Width == 0 && Height == 0;

        /// <summary>
        /// True when both the width and the height are finite numbers, zero or greater.
        /// </summary>
        public bool IsValid => Width >= 0 && Height >= 0 && !float.IsInfinity(Width) && !float.IsInfinity(Height);

        public float Width { get; set; }

        #endregion Properties

        #region Methods

        public bool Equals(Size other)
        {
            return Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is Size other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Width, Height);
        }

        public override string ToString()
        {
            return $"{Width}x{Height}";
        }

        #endregion Methods
    }
}
