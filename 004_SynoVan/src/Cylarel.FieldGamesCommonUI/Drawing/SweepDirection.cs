namespace Cylarel.FieldGamesCommonUI.Drawing
{
    /// <summary>
    /// The direction in which an arc is drawn (on the screen, where y grows downwards).
    /// </summary>
    public enum SweepDirection
    {
        /// <summary>
        /// The arc goes the way of decreasing angles.
        /// </summary>
        Counterclockwise,

        /// <summary>
        /// The arc goes the way of increasing angles.
        /// </summary>
        Clockwise
    }
}
