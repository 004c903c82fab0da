namespace Cylarel.FieldGamesCommonUI.Controls
{
    /// <summary>
    /// The side of the game surface a docked panel sticks to.
    /// </summary>
    public enum Dock
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
