using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Alsaren.Infrastructure.Utilities
{
    /// <summary>
    /// 多语言翻译: looks a key up in the texts of the current language. A language's texts are the
    /// settings section named after it ([English], [Chinese], ...) in the etc\Setup ini files.
    /// </summary>
    public static class TranslateHelper
    {
        private static readonly object Locker = new object();
        private static Dictionary<string, string> _texts = new Dictionary<string, string>();
        private static Dictionary<string, string> _bilingualTexts;

        /// <summary>
        /// A national language mapped in nationalToLanguage takes the texts of the language it maps
        /// to; probe display names and product terms replace texts of the same key. With a second
        /// language mapped for the language in bilingualMapping, its texts are the bilingual ones.
        /// </summary>
        public static void Initialize(string language, Dictionary<string, string> nationalToLanguage = null,
            IList<KeyValuePair<string, string>> probeDisplayNames = null, IList<KeyValuePair<string, string>> productRedirectTerm = null,
            Dictionary<string, string> bilingualMapping = null)
        {
            string mapped;
            if (nationalToLanguage != null && language != null && nationalToLanguage.TryGetValue(language, out mapped))
            {
                language = mapped;
            }
            var texts = Load(language);
            foreach (var term in (probeDisplayNames ?? new KeyValuePair<string, string>[0]).Concat(productRedirectTerm ?? new KeyValuePair<string, string>[0]))
            {
                texts[term.Key] = term.Value;
            }
            string second;
            var bilingualTexts = bilingualMapping != null && language != null && bilingualMapping.TryGetValue(language, out second) ? Load(second) : null;
            lock (Locker)
            {
                _texts = texts;
                _bilingualTexts = bilingualTexts;
            }
        }

        public static string Translate(string key)
        {
            return Translate(key, true, false);
        }

        /// <summary>
        /// The text of the key, with the arguments put into its placeholders.
        /// </summary>
        public static string GetTranslation(string key, params object[] args)
        {
            var text = Translate(key);
            return args.Length == 0 ? text : string.Format(text, args);
        }

        /// <summary>
        /// A missing key gives the key itself when returnKeyIfMissing, else an empty string; the
        /// bilingual text is the second language's, empty without a second language.
        /// </summary>
        public static string Translate(string key, bool returnKeyIfMissing, bool bilingual = false)
        {
            if (key == null)
            {
                return string.Empty;
            }
            lock (Locker)
            {
                var texts = bilingual ? _bilingualTexts : _texts;
                string text;
                if (texts != null && texts.TryGetValue(key, out text))
                {
                    return text;
                }
            }
            return returnKeyIfMissing && !bilingual ? key : string.Empty;
        }

        /// <summary>
        /// The specific culture of the language named in English ("English" gives en-US,
        /// "Chinese" zh-CN); null for a name no culture has.
        /// </summary>
        public static CultureInfo ConvertLanguageToCulture(string language)
        {
            var culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                .FirstOrDefault(c => string.Equals(c.EnglishName, language, StringComparison.OrdinalIgnoreCase));
            return culture == null ? null : CultureInfo.CreateSpecificCulture(culture.Name);
        }

        /// <summary>
        /// The culture's name in its own language ("English", "中文(中国)"); empty for no culture.
        /// </summary>
        public static string GetCultureNativeName(CultureInfo culture)
        {
            return culture == null ? string.Empty : culture.NativeName;
        }

        private static Dictionary<string, string> Load(string language)
        {
            var texts = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(language))
            {
                foreach (var text in ResourceManager.AppSetting(language))
                {
                    texts[text.Key] = text.Value;
                }
            }
            return texts;
        }
    }
}
