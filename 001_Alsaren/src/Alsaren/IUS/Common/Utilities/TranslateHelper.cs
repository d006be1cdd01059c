using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alsaren.IUS.Common.Configuration;

namespace Alsaren.IUS.Common.Utilities
{
    /// <summary>
    /// The client's texts per language: a language's texts are the key=value items of its language
    /// ini (all sections), added by AddLanguageResource. A key missing in the current language shows
    /// the key itself.
    /// </summary>
    public static class TranslateHelper
    {
        private static readonly object Locker = new object();
        private static readonly Dictionary<string, Dictionary<string, string>> Texts = new Dictionary<string, Dictionary<string, string>>();

        public static IEnumerable<string> SupportedLanguages { get; } = new[] { "English", "Chinese" };

        public static string CurrentLanguage { get; set; } = "English";

        /// <summary>
        /// "Chinese" when the system's UI language is Chinese, else "English".
        /// </summary>
        public static string GetDefaultSystemLanguage()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? "Chinese" : "English";
        }

        public static void AddLanguageResource(string language, string content)
        {
            lock (Locker)
            {
                if (!Texts.TryGetValue(language, out var texts))
                {
                    texts = new Dictionary<string, string>();
                    Texts[language] = texts;
                }
                foreach (var item in new ConfigManager().GetSections(content).SelectMany(s => s.Items))
                {
                    texts[item.Key] = item.Value;
                }
            }
        }

        /// <summary>
        /// Replaces the text of a key in every language.
        /// </summary>
        public static void UpdateTranslation(string key, string value)
        {
            lock (Locker)
            {
                foreach (var language in SupportedLanguages)
                {
                    if (!Texts.TryGetValue(language, out var texts))
                    {
                        texts = new Dictionary<string, string>();
                        Texts[language] = texts;
                    }
                    texts[key] = value;
                }
            }
        }

        public static string Translate(this string key)
        {
            if (key == null)
            {
                return string.Empty;
            }
            lock (Locker)
            {
                if (CurrentLanguage != null && Texts.TryGetValue(CurrentLanguage, out var texts) && texts.TryGetValue(key, out var text))
                {
                    return text;
                }
            }
            return key;
        }
    }
}
