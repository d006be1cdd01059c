using System.Text;

namespace Alsaren.Modules.ArchiveModule.Exporters
{
    /// <summary>
    /// A system setting holds one line of text: line breaks are kept in it as "\n" and a
    /// backslash as "\\", and turned back into text with line breaks.
    /// </summary>
    public class SingalLineMultiLineTranslater
    {
        public string ToSysSettingString(string multiLine)
        {
            if (string.IsNullOrEmpty(multiLine))
            {
                return multiLine;
            }
            return multiLine.Replace("\\", "\\\\").Replace("\r\n", "\n").Replace("\n", "\\n");
        }

        public string FromSysSettingString(string singleLine)
        {
            if (string.IsNullOrEmpty(singleLine))
            {
                return singleLine;
            }
            var text = new StringBuilder(singleLine.Length);
            for (int i = 0; i < singleLine.Length; i++)
            {
                var c = singleLine[i];
                if (c == '\\' && i + 1 < singleLine.Length)
                {
                    var next = singleLine[i + 1];
                    if (next == 'n')
                    {
                        text.Append("\r\n");
                        i++;
                        continue;
                    }
                    if (next == '\\')
                    {
                        text.Append('\\');
                        i++;
                        continue;
                    }
                }
                text.Append(c);
            }
            return text.ToString();
        }
    }
}
