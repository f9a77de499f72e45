/*
 * Converts between ScreenID values and the string IDs ChangeScreen takes.
 */
using System;

namespace Assets.Scripts.Core.View.Screen
{
    public static class ScreenUtils
    {
        /// <summary>
        /// The ScreenID named by the string, or Undefined for an unknown or empty one.
        /// </summary>
        public static ScreenID ScreenIDToEnum(string screenID)
        {
            ScreenID result;
            if (!string.IsNullOrEmpty(screenID) && Enum.TryParse(screenID, false, out result) && Enum.IsDefined(typeof(ScreenID), result))
                return result;
            return ScreenID.Undefined;
        }

        /// <summary>
        /// The string ID of the screen, or null for Undefined.
        /// </summary>
        public static string ToStringID(this ScreenID screenID)
        {
            return screenID == ScreenID.Undefined ? null : screenID.ToString();
        }
    }
}
