namespace Cylarel.FieldGamesCommonUI.Media
{
    /// <summary>
    /// Describes how an area is painted: the base of the solid, gradient and image brushes.
    /// </summary>
    public abstract class Brush
    {
        /// <summary>
        /// Gets or sets the transformation applied to the brush (rotation in degrees around
        /// <c>Origin</c> for gradients; scale and rotation for images).
        /// </summary>
        public Transformation Transform { get; set; } = Transformation.Identity;
    }
}
