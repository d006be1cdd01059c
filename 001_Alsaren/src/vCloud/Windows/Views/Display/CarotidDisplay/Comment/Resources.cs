// Written for the build: the client's string table the carotid annotation control reads
// ({x:Static resx:Resources.Measure_Delete}); no resx of it is in the repo, so each text is the client's translation of its key.
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Resx
{
    public static class Resources
    {
        public static string Measure_Delete => TranslateHelper.Translate("Measure_Delete");
    }
}
