using System;

using Microsoft.Xna.Framework;

using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI.Media;


namespace Cylarel.FieldGamesCommonUI.Drawing
{

    /// <summary>
    /// Class wraps ArcTo command and provides bounding box calculation.
    /// </summary>
    public class ArcTo
    {

        #region Fields

        /// <summary>
        /// This stays null until CalculateCenter runs, so Center reads Vector2.Zero before the
        /// first GetBoundingBox.
        /// </summary>
        private Vector2? center;

        /// <summary>
        /// These hold scratch results of the last GetBoundingBox call. Each t field is the angle
        /// around the center at which the matching extreme lies.
        /// </summary>
        private double xmin, xmax, ymin, ymax;
        private double txmin, txmax, tymin, tymax;
        private double startAngle, endAngle;
        private bool otherArc;


        #endregion

        #region Constructor

        /// <summary>
        /// Constructor. Sets command parameters.
        /// </summary>
        /// <param name="radius">Radius vector.</param>
        /// <param name="largeArc">Large arc flag.</param>
        /// <param name="sweepDirection">Arc sweep direction.</param>
        /// <param name="point">Point to draw to.</param>
        public ArcTo(Size radius, bool largeArc, SweepDirection sweepDirection, Vector2 point)
        {
            // RotationAngle is not set here and starts at 0.
            Size = radius;
            IsLargeArc = largeArc;
            SweepDirection = sweepDirection;
            Point = point;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Ellipse center.
        /// </summary>
        public Vector2 Center => center ?? Vector2.Zero;

        /// <summary>
        /// Large arc flag.
        /// </summary>
        public bool IsLargeArc { get; set; }

        /// <summary>
        /// Point to draw to.
        /// </summary>
        public Vector2 Point { get; set; }

        /// <summary>
        /// Rotation angle.
        /// </summary>
        public double RotationAngle { get; set; }

        /// <summary>
        /// Ellipse radiuses.
        /// </summary>
        public Size Size { get; set; }

        /// <summary>
        /// Arc direction
        /// </summary>
        public SweepDirection SweepDirection { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns command's bounding box.
        /// </summary>
        /// <param name="startPoint">Start point.</param>
        /// <returns>Bounding box</returns>
        public Rect GetBoundingBox(Vector2 startPoint)
        {
            // CalculateCenter must run first: the bounding box reads center.Value, and
            // CalculateCenter may enlarge Size.
            CalculateCenter(startPoint);
            return CalculateAnglesAndBoundingBox(startPoint);
        }

        /// <summary>
        /// Возвращает конечную точку команды.
        /// </summary>
        /// <param name="startPoint">Начальная точка.</param>
        /// <returns>Конечная точка команды.</returns>
        public Vector2 GetEndPoint(Vector2 startPoint)
        {
            // startPoint is not used, and the result is always Point.
            return Point;
        }

        /// <summary>
        /// Returns string representation of the command.
        /// </summary>
        public override string ToString()
        {
            return $"ArcTo (P:{Point}, R:{Size}, IsLarge: {IsLargeArc}, SweepDirection: {SweepDirection})";
        }

        #endregion

        #region Private methods

        private Rect CalculateAnglesAndBoundingBox(Vector2 startPoint)
        {
            // In the axis-aligned case the extremes are the center plus or minus a radius. 2π does
            // not match here and goes to the general branch.
            if (Math.Abs(RotationAngle) < 0.00001f || ViewModelBase.AreEquals(RotationAngle, Math.PI))
            {
                // ellipse projection
                xmin = center.Value.X - Size.Width;
                txmin = GetAngle(-Size.Width, 0);

                xmax = center.Value.X + Size.Width;
                txmax = GetAngle(Size.Width, 0);

                ymin = center.Value.Y - Size.Height;
                tymin = GetAngle(0, -Size.Height);

                ymax = center.Value.Y + Size.Height;
                tymax = GetAngle(0, Size.Height);
            }
            else if (ViewModelBase.AreEquals(RotationAngle, Math.PI / 2) || ViewModelBase.AreEquals(RotationAngle, 3 * Math.PI / 2))
            {
                // ellipse projection
                xmin = center.Value.X - Size.Height;
                txmin = GetAngle(-Size.Height, 0);

                xmax = center.Value.X + Size.Height;
                txmax = GetAngle(Size.Height, 0);

                ymin = center.Value.Y - Size.Width;
                tymin = GetAngle(0, -Size.Width);

                ymax = center.Value.Y + Size.Width;
                tymax = GetAngle(0, Size.Width);
            }
            else
            {
                // bounding extremums calculator
                var parametricDescr = new EllipseParametricDescription { Center = Center, RotationAngle = RotationAngle, Size = Size };

                // the equations below were solved for t, giving these values for min and max:
                txmin = -Math.Atan(Size.Height * Math.Tan(RotationAngle) / Size.Width);
                txmax = Math.PI - Math.Atan(Size.Height * Math.Tan(RotationAngle) / Size.Width);

                xmin = parametricDescr.GetX(txmin);
                xmax = parametricDescr.GetX(txmax);

                // since it moves along the ellipse either clockwise or not
                // we could mess up min and max a bit since they are quite close
                // i.e. if xmax < xmin let's swap them
                if (xmin > xmax)
                {
                    MathExtensions.Swap(ref xmin, ref xmax);
                    MathExtensions.Swap(ref txmin, ref txmax);
                }

                // The ellipse parameter t is not the geometric angle of the point, so it is
                // converted to the polar angle around the center. The start and end angles are
                // measured that way too.
                var y = parametricDescr.GetY(txmin);
                txmin = GetAngle(xmin - center.Value.X, y - center.Value.Y);
                y = parametricDescr.GetY(txmax);
                txmax = GetAngle(xmax - center.Value.X, y - center.Value.Y);

                // the equations below were solved for t, giving these values for min and max:
                tymin = Math.Atan(Size.Height / (Math.Tan(RotationAngle) * Size.Width));
                tymax = Math.Atan(Size.Height / (Math.Tan(RotationAngle) * Size.Width)) + Math.PI;

                ymin = parametricDescr.GetY(tymin);
                ymax = parametricDescr.GetY(tymax);
                // once again check for the correct order of min and max
                if (ymin > ymax)
                {
                    MathExtensions.Swap(ref ymin, ref ymax);
                    MathExtensions.Swap(ref tymin, ref tymax);
                }

                // The parameter is converted to a polar angle, as was done for x.
                var x = parametricDescr.GetX(tymin);
                tymin = GetAngle(x - center.Value.X, ymin - center.Value.Y);

                x = parametricDescr.GetX(tymax);
                tymax = GetAngle(x - center.Value.X, ymax - center.Value.Y);
            }

            // as seen above it's easy to get bounding box for arcs lying on one side of ellipse
            // what's more challenging is to get bounding box of the other side
            startAngle = (startPoint == Point && IsLargeArc) ? -0.5 * Math.PI : GetAngle(startPoint.X - center.Value.X, startPoint.Y - center.Value.Y);
            endAngle = (startPoint == Point && IsLargeArc) ? 1.5 * Math.PI : GetAngle(Point.X - center.Value.X, Point.Y - center.Value.Y);

            var a = startAngle;
            var b = endAngle;

            // After the swap, the span from a to b runs in the direction of increasing angle.
            if (SweepDirection == SweepDirection.Counterclockwise)
                MathExtensions.Swap(ref a, ref b);

            otherArc = false;
            // If a > b, the arc wraps past angle 0. It then covers everything outside [a, b], and
            // otherArc marks this.
            if (a > b)
            {
                MathExtensions.Swap(ref a, ref b);
                otherArc = true;
            }

            // Check if it's really the opposite arc
            // 1) otherArc = false - not the opposite arc, if there's no coincidence (the check show inverse result)
            //    otherArc = true - opposite arc, if there'no coincidence
            //
            // 2) otherArc = true - the opposite arc, if there's no coincidence (the check show inverse result)
            //    otherArc = false - not the opposite arc, if there's no coincidence
            if ((!otherArc && (a > txmin || b < txmin)) ||
                (otherArc && !(a > txmin) && !(b < txmin)))
            {
                // An extreme whose angle is not on the swept arc is replaced by the nearer
                // endpoint coordinate.
                xmin = Math.Min(startPoint.X, Point.X);
            }
            if ((!otherArc && (a > txmax || b < txmax)) ||
                (otherArc && !(a > txmax) && !(b < txmax)))
            {
                xmax = Math.Max(startPoint.X, Point.X);
            }
            if ((!otherArc && (a > tymin || b < tymin)) ||
                (otherArc && !(a > tymin) && !(b < tymin)))
            {
                ymin = Math.Min(startPoint.Y, Point.Y);
            }
            if ((!otherArc && (a > tymax || b < tymax)) ||
                (otherArc && !(a > tymax) && !(b < tymax)))
            {
                ymax = Math.Max(startPoint.Y, Point.Y);
            }

            // The doubles are narrowed to float, with the min corner first and the max corner
            // second.
            return new Rect(new Vector2((float)xmin, (float)ymin), new Vector2((float)xmax, (float)ymax));
        }

        /// <summary>
        /// This finds the ellipse center from the two endpoints, the radii, the large-arc flag and
        /// the sweep direction.
        /// </summary>
        private void CalculateCenter(Vector2 startPoint)
        {
            // This rotates the half-chord into the ellipse's own axes. The matrix built further
            // down is its transpose and undoes this rotation.
            var rotate = new Matrix3x3(
                Math.Cos(RotationAngle), Math.Sin(RotationAngle), 0,
                -Math.Sin(RotationAngle), Math.Cos(RotationAngle), 0,
                0, 0, 1);

            // When the start equals the end, the radicand below would be 0/0.
            if (startPoint == Point && IsLargeArc)
            {
                // if the arc is a full circle as defined above then we'll get a NaN for the center.
                // we can resolve this solution for any full circle by simply displacing the
                // center point to one side (any side will work).
                var delta = new Vector2(0f, Size.Height);
                // The center is shifted by Size.Height along y, to a side chosen by the sweep
                // direction.
                var temp = SweepDirection == SweepDirection.Clockwise ? 1f : -1f;

                // set the center of the ellipse display the same, but 90 degrees rotated:
                center = Point + (temp * delta);
            }
            else
            {
                // calculate the center of the ellipse used:
                var p = (startPoint - Point) * 0.5f;
                var t = rotate.Transform(p);

                double tempx = t.X;
                double tempy = t.Y;

                // ensure radius is correct
                double rx = Math.Abs(Size.Width);
                double ry = Math.Abs(Size.Height);

                // lsq > 1 means the radii are too short to span the chord. Both radii are then
                // scaled by √lsq and Size is overwritten. For example, rx=ry=1 with a half-chord
                // of (2,0) gives lsq=4, and the radii become 2.
                var lsq = (tempx * tempx) / (rx * rx) + (tempy * tempy) / (ry * ry);
                if (lsq > 1.0)
                {
                    // more correction in verious formats.
                    rx = Math.Sqrt(lsq) * rx;
                    ry = Math.Sqrt(lsq) * ry;
                    Size = new Size(rx, ry);
                }

                // construct center of ellipse.
                var sign = (IsLargeArc ^ (SweepDirection == SweepDirection.Counterclockwise)) ? -1f : 1f;

                double root = 0;
                var radicand = ((rx * rx) * (ry * ry) - (rx * rx) * (tempy * tempy) - (ry * ry) * (tempx * tempx)) / ((rx * rx) * (tempy * tempy) + (ry * ry) * (tempx * tempx));
                // A rounding error can make the radicand slightly negative, most often after the
                // scaling above. Clamping it to 0 puts the center on the chord midpoint.
                if (radicand < 0.0000001)
                {
                    root = 0;
                }
                else
                {
                    root = sign * Math.Sqrt(radicand);
                }

                // This is the center offset in the ellipse's rotated frame.
                p = new Vector2((float)(rx * tempy / ry), (float)(-ry * tempx / rx));
                var temp = p * (float)root;

                rotate = new Matrix3x3(
                    Math.Cos(RotationAngle), -Math.Sin(RotationAngle), 0,
                    Math.Sin(RotationAngle), Math.Cos(RotationAngle), 0,
                    0, 0, 1);

                // This is the midpoint of the chord.
                p = (startPoint + Point) * 0.5f;
                center = rotate.Transform(temp) + p;
            }
        }

        /// <summary>
        /// Returns the angle from +x in [0, 2π). For example, (0,1) gives π/2 and (0,-1) gives
        /// 3π/2. by = 0 counts as negative, and a zero vector gives NaN.
        /// </summary>
        private double GetAngle(double bx, double by, bool normalize = true)
        {
            return (2 * Math.PI + (by > 0 ? 1 : -1) * Math.Acos(bx / Math.Sqrt(bx * bx + by * by))) % (2 * Math.PI);
        }

        #endregion

    }

}
