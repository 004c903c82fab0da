namespace Cylarel.FieldGamesCommonUI.Media
{
    public enum BrushMappingMode
    {
        // Shares of the painted area; the default, as RadialGradientBrush's defaults are given in it.
        RelativeToBoundingBox,
        /// <summary>
        /// Absolute points are still offsets from the rect's location, not from the origin.
        /// </summary>
        Absolute
    }
}
