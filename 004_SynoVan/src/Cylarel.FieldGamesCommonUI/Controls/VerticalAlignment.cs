namespace Cylarel.FieldGamesCommonUI.Controls
{
    /// <summary>
    /// How a control is placed across the height of its parent.
    /// </summary>
    public enum VerticalAlignment
    {
        /// <summary>
        /// Top has value 0, so an unset field of this type reads Top.
        /// </summary>
        Top,
        Center,
        Bottom,
        Stretch
    }
}
