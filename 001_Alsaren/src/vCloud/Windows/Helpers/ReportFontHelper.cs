/*
 * Maps a font name to the family name of an installed font, matching either its Chinese
 * (Simplified, 2052) or English (US, 1033) name; when no installed family matches, it falls back
 * to Microsoft YaHei, or null if that is not installed either.
 */
using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;

namespace vCloud.Windows.Helpers
{
    /// <summary>
    /// 支持的打印字体
    /// </summary>
    public class ReportFontHelper
    {
        public static string GetFont(string fontName)
        {
            InstalledFontCollection installedFontCollection = new InstalledFontCollection();
            List<System.Drawing.FontFamily> fontFamilyList = installedFontCollection.Families.Where(f => !string.IsNullOrEmpty(f.Name)).ToList();
            var targetFont = fontFamilyList.FirstOrDefault(f => f.GetName(2052) == fontName || f.GetName(1033) == fontName);
            if (targetFont == null)
            {
               return fontFamilyList.FirstOrDefault(a => a.GetName(1033) == "Microsoft YaHei")?.Name;
            }

            return targetFont.Name;
        }
    }
}
