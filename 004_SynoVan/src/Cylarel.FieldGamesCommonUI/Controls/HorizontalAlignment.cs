namespace Cylarel.FieldGamesCommonUI.Controls
{
    /// <summary>
    /// How a control is placed across the width of its parent.
    /// </summary>
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }
}
