// Stand-in for I2 Localization's LocalizationManager (I2.Loc): the current language and term
// translation. A term resolves to its own key unless a term file ships: an optional Resources text
// asset "I2Languages" holding plain JSON { "English": { "Term/Key": "Text", ... }, "Spanish": { ... } }.
// None ships by default. As in I2, a language set is kept in PlayerPrefs ("I2 Language") and is the
// current language of the next start.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        /// <summary>The Resources path of the optional term file.</summary>
        public const string TermFilePath = "I2Languages";

        /// <summary>The PlayerPrefs key of the chosen language.</summary>
        private const string LanguagePrefsKey = "I2 Language";

        private static Dictionary<string, Dictionary<string, string>> _languages;
        private static string _currentLanguage;
        private static readonly List<Localize> _active = new List<Localize>();

        public static string CurrentLanguage
        {
            get
            {
                EnsureLoaded();
                return _currentLanguage;
            }
            set
            {
                EnsureLoaded();
                if (string.IsNullOrEmpty(value) || value == _currentLanguage)
                {
                    return;
                }
                _currentLanguage = value;
                PlayerPrefs.SetString(LanguagePrefsKey, value);
                LocalizeAll();
            }
        }

        /// <summary>The term's text in the current language; the term itself when no text is known.</summary>
        public static string GetTranslation(string Term)
        {
            if (string.IsNullOrEmpty(Term))
            {
                return Term;
            }
            EnsureLoaded();
            Dictionary<string, string> terms;
            string text;
            if (_languages.TryGetValue(_currentLanguage, out terms) && terms.TryGetValue(Term, out text) && text != null)
            {
                return text;
            }
            return Term;
        }

        public static string GetTermTranslation(string Term)
        {
            return GetTranslation(Term);
        }

        /// <summary>Reads the term file again (e.g. after a test put one in Resources).</summary>
        public static void Reload()
        {
            _languages = null;
            EnsureLoaded();
            LocalizeAll();
        }

        /// <summary>Forgets the term file, the language and the active components (a fresh start).</summary>
        internal static void Reset()
        {
            _languages = null;
            _currentLanguage = null;
            _active.Clear();
        }

        internal static void Register(Localize localize)
        {
            if (!_active.Contains(localize))
            {
                _active.Add(localize);
            }
        }

        internal static void Unregister(Localize localize)
        {
            _active.Remove(localize);
        }

        private static void LocalizeAll()
        {
            foreach (Localize localize in _active.ToArray())
            {
                if (localize != null)
                {
                    localize.OnLocalize(true);
                }
            }
        }

        private static void EnsureLoaded()
        {
            if (_languages != null)
            {
                return;
            }
            _languages = new Dictionary<string, Dictionary<string, string>>();
            TextAsset file = Resources.Load<TextAsset>(TermFilePath);
            if (file != null && !string.IsNullOrEmpty(file.text))
            {
                _languages = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(file.text)
                    ?? new Dictionary<string, Dictionary<string, string>>();
            }
            if (_currentLanguage == null)
            {
                string saved = PlayerPrefs.GetString(LanguagePrefsKey, "");
                _currentLanguage = saved.Length > 0 ? saved : _languages.ContainsKey("English") || _languages.Count == 0
                    ? "English"
                    : new List<string>(_languages.Keys)[0];
            }
        }
    }
}
