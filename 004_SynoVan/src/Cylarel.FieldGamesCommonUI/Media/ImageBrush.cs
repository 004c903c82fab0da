/*
 * Brush that paints a bitmap named by a string, tiled separately on X and Y.
 */
namespace Cylarel.FieldGamesCommonUI.Media
{
    public class ImageBrush : Brush
    {
        public string Bitmap { get; set; }

        public TileMode TileX { get; set; }

        public TileMode TileY { get; set; }
    }
}
