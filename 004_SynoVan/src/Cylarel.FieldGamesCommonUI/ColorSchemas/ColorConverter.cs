using System;
using System.Globalization;
using System.Reflection;

using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.ColorSchemas
{

    /// <summary>
    /// Reads colours from strings.
    /// </summary>
    public static class ColorConverter
    {

        #region Public methods

        /// <summary>
        /// Reads a colour given in hex (#RGB, #ARGB, #RRGGBB or #AARRGGBB; no alpha means opaque)
        /// or by the name of one of the named XNA colours (any case, e.g. "Red", "lightgray").
        /// </summary>
        /// <exception cref="FormatException">The string is neither.</exception>
        public static Color ColorFromString(string value)
        {
            // Surrounding spaces are ignored; a null value throws NullReferenceException here, not
            // FormatException.
            var text = value.Trim();
            if (text.StartsWith("#", StringComparison.Ordinal))
            {
                var hex = text.Substring(1);
                if (hex.Length == 3 || hex.Length == 4)
                {
                    // One digit a channel: each digit stands for itself twice (#F80 = #FF8800).
                    var doubled = string.Empty;
                    foreach (var digit in hex)
                    {
                        doubled += new string(digit, 2);
                    }
                    hex = doubled;
                }

                // Five or seven digits, or a non-hex digit, fall through to the FormatException.
                if ((hex.Length == 6 || hex.Length == 8)
                    && uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var argb))
                {
                    // Six digits leave the top byte zero, so alpha is taken as 255: "#F80" gives
                    // (255, 136, 0, 255); "#80FF0000" gives red with alpha 128.
                    var alpha = hex.Length == 8 ? (int)(argb >> 24) : 255;
                    return new Color((int)(argb >> 16) & 0xFF, (int)(argb >> 8) & 0xFF, (int)argb & 0xFF, alpha);
                }
            }
            else
            {
                var property = typeof(Color).GetProperty(text,
                    BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                // The type check passes over static properties of Color that are not colours.
                if (property != null && property.PropertyType == typeof(Color))
                {
                    return (Color)property.GetValue(null);
                }
            }

            throw new FormatException($"'{value}' is not a colour.");
        }

        #endregion

    }

}
