namespace Cylarel.FieldGamesCommonUI.Controls
{
    /// <summary>
    /// The direction in which a panel lays out its content.
    /// </summary>
    public enum Orientation
    {
        Horizontal,
        Vertical
    }
}
