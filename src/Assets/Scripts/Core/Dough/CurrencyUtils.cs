using System;

namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// Converts currencies to and from their save IDs, the names used in local saves, analytics
    /// and as the values of Currency.Abbreviations. A save ID is the currency's member name, for
    /// example "Coins".
    /// </summary>
    public static class CurrencyUtils
    {
        public static string IDToSaveID(CurrencyID id)
        {
            return id.ToString();
        }

        /// <summary>
        /// Null, unknown or numeric text gives Undefined, so a bad name never throws.
        /// </summary>
        public static CurrencyID SaveIDtoID(string saveID)
        {
            CurrencyID id;
            if (string.IsNullOrEmpty(saveID)
                || char.IsDigit(saveID[0])
                || !Enum.TryParse(saveID, false, out id)
                || !Enum.IsDefined(typeof(CurrencyID), id))
            {
                return CurrencyID.Undefined;
            }
            return id;
        }
    }
}
