namespace Cylarel.FieldGamesBaseModel.Animation
{
    /// <summary>
    /// Specifies what a timeline does when it's finished.
    /// </summary>
    public enum FillBehavior
    {
        /// <summary>
        /// Implicit values follow member order, so a default FillBehavior is HoldEnd.
        /// </summary>
        HoldEnd,
        Stop
    }
}
