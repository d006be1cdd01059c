/*
 * Loads per-application lists of image comments from an ini file embedded in this assembly,
 * choosing the English or Chinese file by the current language. LoadComments parses the file once
 * into the static Items dictionary, and GetItems then looks lists up by application category and
 * id. GetItems returns empty lists until LoadComments has run successfully.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Alsaren.IUS.Common.Configuration;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    /// <summary>
    /// Load data from a resource file and return the value with a particular key.
    /// </summary>
    internal class LoadImageCommentsHelper
    {
        private const string CommentsEnglishName = ".Common.ImageComments.ImageCommentsEnglish.ini";
        private const string CommentsChineseName = ".Common.ImageComments.ImageCommentsChinese.ini";
        private const string KeyPrefix = @"Comments";

        private static readonly IDictionary<string, IEnumerable<string>> Items =
            new Dictionary<string, IEnumerable<string>>();

        private const char SplitSymbol = '*';

        public static void LoadComments()
        {
            // Items doubles as the loaded flag: if the resource is missing or yields no comments,
            // Items stays empty and the next call tries again.
            if (Items.Any())
            {
                return;
            }

            var sections = LoadData(GetCommentFileName());
            if (sections == null)
            {
                return;
            }

            foreach (var section in sections)
            {
                // Only the first key/value pair of each section is used; an empty section gives
                // the default pair and is skipped, and a key seen before keeps its first list.
                var item = section.Items.FirstOrDefault();
                if (item.Equals(default(KeyValuePair<string, string>)))
                {
                    continue;
                }

                var comments = ParseValue(item.Value).ToList();
                if (!Items.ContainsKey(item.Key) && comments.Any())
                {
                    Items.Add(item.Key, comments);
                }
            }
        }

        /// <summary>
        /// Get image commments for particular application.
        /// </summary>
        public static IEnumerable<string> GetItems(string applicationId, string applicationCategory)
        {
            // For category "A" and id "7" the key is "Comments_A_7"; an unknown key gives a new
            // empty list.
            var key = $"{KeyPrefix}_{applicationCategory}_{applicationId}";
            return Items.ContainsKey(key) ? Items[key] : new List<string>();
        }

        private static string GetCommentFileName()
        {
            var selectedLanguage = TranslateHelper.CurrentLanguage;
            // Any language other than exactly "English" selects the Chinese file.
            return selectedLanguage == "English" ? CommentsEnglishName : CommentsChineseName;
        }

        private static IEnumerable<string> ParseValue(string value)
        {
            // "a*b**a" gives "a" and "b": empty pieces and repeats are dropped.
            return value.Split(SplitSymbol).Where(m => !string.IsNullOrEmpty(m)).Distinct();
        }


        private static IEnumerable<ConfigSection> LoadData(string iniFileName)
        {
            var assembly = typeof(LoadImageCommentsHelper).Assembly;
            var applicationName = assembly.GetName().Name;
            // The resource name is the assembly name followed by the constant, e.g.
            // "App.Common.ImageComments.ImageCommentsEnglish.ini" for an assembly named App; a
            // missing resource makes this return null.
            using (var stream = assembly.GetManifestResourceStream($"{applicationName}{iniFileName}"))
            {
                if (stream != null)
                {
                    using (var textReader = new StreamReader(stream))
                    {
                        var fileConfigManager = new ConfigManager();
                        return fileConfigManager.GetSections(textReader.ReadToEnd());
                    }
                }
            }
            return null;
        }
    }
}
