namespace Cylarel.FieldGamesCommonUI.Controls.Decomposition
{
    /// <summary>
    /// Which end of a polygon edge the sweep line reaches.
    /// </summary>
    public enum SweepLineEventType
    {
        /// <summary>
        /// The first end met by the sweep line: the edge enters the sweep line.
        /// </summary>
        Left,

        /// <summary>
        /// The last end met by the sweep line: the edge leaves the sweep line.
        /// </summary>
        Right
    }
}
