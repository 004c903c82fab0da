using Cylarel.FieldGamesCommonUI.Converters;
using Microsoft.Xna.Framework;
using System.ComponentModel;

namespace Cylarel.FieldGamesCommonUI.Media
{
    /// <summary>
    /// Color is default(Color), all channels zero, unless set. The TypeConverter lets Color be set
    /// from a string.
    /// </summary>
    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {

        }
        /// <summary>
        /// Chains to the parameterless constructor so any setup added there also runs here.
        /// </summary>
        public SolidColorBrush(Color color):this()
        {
            Color = color;
        }

        /// <summary>
        /// Gets or sets the solid color for the SolidColorBrush.
        /// </summary>
        [TypeConverter(typeof(StringToColorConverter))]
        public Color Color { get; set; }
    }
}
