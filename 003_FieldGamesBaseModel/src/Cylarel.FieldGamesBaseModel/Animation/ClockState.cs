namespace Cylarel.FieldGamesBaseModel.Animation
{
    /// <summary>
    /// Specifies how animation operates according to time.
    /// </summary>
    public enum ClockState
    {
        /// <summary>
        /// Implicit values follow member order, so a default ClockState is Active; reordering
        /// changes values.
        /// </summary>
        Active,
        Filling,
        Stopped
    }
}
