using Microsoft.Xna.Framework;

using System;
using System.ComponentModel;
using System.Globalization;

using Cylarel.FieldGamesCommonUI.ColorSchemas;

namespace Cylarel.FieldGamesCommonUI.Converters
{

    /// <summary>
    /// Converter which converts string to color (hex or system colors).
    /// </summary>
    public class StringToColorConverter : TypeConverter
    {

        /// <summary>
        /// Can convert from.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only string sources are accepted.
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Can convert to.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(Color);
        }

        /// <summary>
        /// Overridden method.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var stringValue = value as string;
            // Null, empty or whitespace-only input, and any non-string value, give null rather
            // than a Color.
            if (!string.IsNullOrWhiteSpace(stringValue))
            {
                return ColorConverter.ColorFromString(stringValue);
            }

            return null;
        }

    }

}
