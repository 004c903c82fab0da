namespace Cylarel.FieldGamesBaseModel
{
    /// <summary>
    /// The state of an animated game.
    /// </summary>
    public enum AnimatedGameState
    {
        /// <summary>
        /// Members take implicit values from their order, so the default 0 is
        /// ProcessingLevelCompleted, not Undefined.
        /// </summary>
        ProcessingLevelCompleted,
        Undefined,
        Updating
    }
}
