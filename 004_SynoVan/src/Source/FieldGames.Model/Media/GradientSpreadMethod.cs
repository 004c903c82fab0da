namespace Cylarel.FieldGamesCommonUI.Media
{
    /// <summary>
    /// How a gradient paints the area beyond its start and end.
    /// </summary>
    public enum GradientSpreadMethod
    {
        /// <summary>
        /// The colours of the end stops fill the rest of the area.
        /// </summary>
        Pad,

        /// <summary>
        /// The gradient is repeated, reversed every other time.
        /// </summary>
        Reflect,

        /// <summary>
        /// The gradient is repeated.
        /// </summary>
        Repeat
    }
}
