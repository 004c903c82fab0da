namespace Cylarel.FieldGamesCommonUI.Media
{
    /// <summary>
    /// The coordinate system of the points of a gradient brush.
    /// </summary>
    public enum BrushMappingMode
    {
        /// <summary>
        /// Points are shares of the painted area: (0, 0) its top left corner, (1, 1) its bottom right one
        /// (the default, as the defaults of <see cref="RadialGradientBrush"/> are given in it).
        /// </summary>
        RelativeToBoundingBox,

        /// <summary>
        /// Points are in pixels from the top left corner of the painted area.
        /// </summary>
        Absolute
    }
}
