// Stand-in for the I2 Localization manager: terms and their translations per language code come
// from the term table Resources/I2Languages.json ({"terms": {"key": {"en": "...", ...}}}); the
// chosen language is kept in the player prefs.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private class TermTable
        {
            public Dictionary<string, Dictionary<string, string>> terms = new Dictionary<string, Dictionary<string, string>>();
        }

        private static TermTable _table;

        /// <summary>The chosen language is remembered in the player prefs, as the manager does.</summary>
        public static string CurrentLanguageCode
        {
            get => UnityEngine.PlayerPrefs.GetString("I2 Language", "en");
            set => UnityEngine.PlayerPrefs.SetString("I2 Language", value);
        }

        /// <summary>Every language code the term table has a text in, in order of first use.</summary>
        public static List<string> GetAllLanguagesCode()
        {
            var codes = new List<string>();
            foreach (var languages in Table.terms.Values)
            {
                foreach (var code in languages.Keys)
                {
                    if (!codes.Contains(code)) codes.Add(code);
                }
            }
            return codes;
        }

        private static TermTable Table
        {
            get
            {
                if (_table == null)
                {
                    var path = Path.Combine(UnityEngine.Resources.Root, "I2Languages.json");
                    _table = File.Exists(path) ? JsonConvert.DeserializeObject<TermTable>(File.ReadAllText(path)) : new TermTable();
                }
                return _table;
            }
        }

        /// <summary>False for a null term, a term not in the table, or one with no text in the current language.</summary>
        public static bool TryGetTermTranslation(string term, out string translation)
        {
            translation = null;
            return term != null && Table.terms.TryGetValue(term, out var languages) &&
                   languages.TryGetValue(CurrentLanguageCode, out translation) && !string.IsNullOrEmpty(translation);
        }
    }
}
