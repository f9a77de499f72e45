/*
 * Colour utilities for values written as text in the inspector and in code.
 */
using System.Globalization;
using UnityEngine;

namespace DorlaVia.Utils
{
    public static class ColorHelper
    {
        /// <summary>
        /// Reads a hex colour "RRGGBB" or "RRGGBBAA" (a leading '#' is allowed); without alpha the
        /// colour is opaque. Text that is not a colour gives white, as Unity's parser leaves it.
        /// </summary>
        public static Color ConvertStringToColor(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return Color.white;
            }

            if (hex[0] == '#')
            {
                hex = hex.Substring(1);
            }

            uint value;
            if ((hex.Length != 6 && hex.Length != 8) ||
                !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return Color.white;
            }

            if (hex.Length == 6)
            {
                value = (value << 8) | 0xFF;
            }

            return new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }
    }
}
