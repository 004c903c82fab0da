namespace Cylarel.FieldGamesCommonUI.Media
{
    /// <summary>
    /// Every brush starts with the identity transformation.
    /// </summary>
    public abstract class Brush
    {
        // Rotation in degrees around Origin for gradients; scale and rotation for images.
        public Transformation Transform { get; set; } = Transformation.Identity;
    }
}
