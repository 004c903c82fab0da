namespace Cylarel.FieldGamesBaseModel.Animation
{
    /// <summary>
    /// Defines an easing fuction for a tweaking animation.
    /// </summary>
    public interface IEasingFunction
    {
        /// <summary>
        /// Implementations map a normalized animation time to an eased one.
        /// </summary>
        double Ease(double normalizedTime);
    }
}
