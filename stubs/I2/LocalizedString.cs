// Stand-in for I2 Localization's LocalizedString (I2.Loc): a serialized term that reads as its
// translation in the current language.
using System;

namespace I2.Loc
{
    [Serializable]
    public struct LocalizedString
    {
        /// <summary>The term (serialized under I2's field name).</summary>
        public string mTerm;

        public LocalizedString(string term)
        {
            mTerm = term;
        }

        public static implicit operator string(LocalizedString s)
        {
            return s.ToString();
        }

        public static implicit operator LocalizedString(string term)
        {
            return new LocalizedString(term);
        }

        /// <summary>The translation of the term in the current language.</summary>
        public override string ToString()
        {
            return LocalizationManager.GetTranslation(mTerm);
        }
    }
}
