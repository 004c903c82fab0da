namespace Cylarel.FieldGamesCommonUI.Media
{
    /// <summary>
    /// How an image brush fills the area beyond its image.
    /// </summary>
    public enum TileMode
    {
        /// <summary>
        /// Repeats the edge pixels of the image.
        /// </summary>
        Clamp,

        /// <summary>
        /// Repeats the image, mirrored every other time.
        /// </summary>
        Mirror,

        /// <summary>
        /// Repeats the image.
        /// </summary>
        Repeat
    }
}
