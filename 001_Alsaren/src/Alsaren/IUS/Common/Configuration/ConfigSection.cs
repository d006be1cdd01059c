using System.Collections.Generic;
using System.IO;

namespace Alsaren.IUS.Common.Configuration
{
    /// <summary>
    /// One [Name] section of an ini text with its key=value items in file order.
    /// </summary>
    public class ConfigSection
    {
        public string Name { get; }

        public List<KeyValuePair<string, string>> Items { get; } = new List<KeyValuePair<string, string>>();

        public ConfigSection(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Reads ini text: [Section] lines start a section, key=value lines add items to it, and lines
    /// starting with ';' or '#' are comments.
    /// </summary>
    public class ConfigManager
    {
        public IEnumerable<ConfigSection> GetSections(string content)
        {
            var sections = new List<ConfigSection>();
            using (var reader = new StringReader(content))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        sections.Add(new ConfigSection(line.Substring(1, line.Length - 2).Trim()));
                    }
                    else if (sections.Count > 0 && line.Contains("=") && !line.StartsWith(";") && !line.StartsWith("#"))
                    {
                        var index = line.IndexOf('=');
                        sections[sections.Count - 1].Items.Add(new KeyValuePair<string, string>(
                            line.Substring(0, index).Trim(), line.Substring(index + 1).Trim()));
                    }
                }
            }
            return sections;
        }
    }
}
