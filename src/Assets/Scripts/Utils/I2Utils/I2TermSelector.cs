/*
 * A localization term picked in the inspector. The term key is kept as text, and GetTranslation
 * returns its translation in the current language.
 */
using System;
using I2.Loc;

namespace Assets.Scripts.Utils.I2Utils
{
    [Serializable]
    public class I2TermSelector
    {
        public string Term;

        public string GetTranslation()
        {
            return LocalizationManager.GetTranslation(Term);
        }
    }
}
