namespace Cylarel.FieldGamesCommonUI.Media
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The Android colour of an XNA colour (both not premultiplied).
        /// </summary>
        public static Android.Graphics.Color ToAndroidColor(this Microsoft.Xna.Framework.Color color)
        {
            // Android's Color takes red, green, blue, alpha in this order, each 0 to 255.
            return new Android.Graphics.Color(color.R, color.G, color.B, color.A);
        }
    }
}
