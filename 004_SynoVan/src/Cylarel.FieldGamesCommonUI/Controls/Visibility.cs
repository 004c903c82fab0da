namespace Cylarel.FieldGamesCommonUI.Controls
{
    /// <summary>
    /// Whether an element is drawn and whether it takes part in the input.
    /// </summary>
    public enum Visibility
    {
        /// <summary>
        /// Visible has value 0, so an unset field of this type reads Visible.
        /// </summary>
        Visible,
        Hidden,
        Collapsed
    }
}
