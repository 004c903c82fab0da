/*
 * Holds layout as fractions of an available size and turns it into pixels. Absolute location adds
 * the parent's absolute location recursively; the base parent is always null and ignores
 * assignment.
 */
using Microsoft.Xna.Framework;
using Cylarel.FieldGamesCommonUI.Controls;

namespace Cylarel.FieldGamesCommonUI
{
    public class MeasuredObject
    {
        #region Properties

        public Vector2 DesiredLocation { get; set; }
        public Size DesiredSize { get; set; } = Size.Empty;
        public Thickness Margin { get; set; } = new Thickness(0, 0, 0, 0);
        public virtual MeasuredObject MeasuredParent { get { return null; } internal set { } }

        #endregion Properties

        #region Methods

        public Vector2 GetAbsoluteLocation(Size availableSize)
        {
            return ( MeasuredParent?.GetAbsoluteLocation(availableSize) ?? Vector2.Zero) + new Vector2((DesiredLocation.X + (float)Margin.Left) * availableSize.Width, (DesiredLocation.Y + (float)Margin.Top) * availableSize.Height);
        }

        public Size GetAbsoluteSize(Size availableSize)
        {
            // Margins shrink the size: width 0.5 with left and right margins of 0.05 each, on 800
            // pixels, gives 0.4 × 800 = 320.
            return new Size((DesiredSize.Width - (Margin.Left + Margin.Right)) * availableSize.Width, (DesiredSize.Height - (Margin.Top + Margin.Bottom)) * availableSize.Height);
        }

        #endregion Methods
    }
}
