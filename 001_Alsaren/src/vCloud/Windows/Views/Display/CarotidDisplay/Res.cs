// Written for the build: the carotid 3D viewer's texts (declared nowhere in the first commit). The viewer takes
// each member's name as the key of its text; a member gives the text in the current language.
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Views.Display.CarotidDisplay
{
    internal static class Res
    {
        public static string RotateR => TranslateHelper.Translate(nameof(RotateR));
        public static string RotateL => TranslateHelper.Translate(nameof(RotateL));
        public static string Move => TranslateHelper.Translate(nameof(Move));
        public static string Clip => TranslateHelper.Translate(nameof(Clip));
        public static string AIClip => TranslateHelper.Translate(nameof(AIClip));
        public static string AIClipFail => TranslateHelper.Translate(nameof(AIClipFail));
        public static string Delete => TranslateHelper.Translate(nameof(Delete));
        public static string Reset => TranslateHelper.Translate(nameof(Reset));
        public static string Loading => TranslateHelper.Translate(nameof(Loading));
    }
}
