/*
 * Captures the screen through the registered clipboard service and puts the bitmap on the Windows
 * clipboard when the key fires. The builder's Key matches ToString, and the action carries no
 * settings, so parsing ignores its input and every instance of the exact type compares equal.
 */
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.PrintModule.KeyAction;

namespace Alsaren.Services.InputServices.KeyboardViewModels
{
    /// <summary>
    /// Written from its callers: a configurable key set to "PrintScreen" puts a picture of the
    /// screen on the Windows clipboard, as the Print Screen key does.
    /// </summary>
    public class PrintScreenShotAction : PressKeyAction
    {
        public PrintScreenShotAction()
        {
            Type = KeyFuntionType.ScreenShot;
        }

        public override void Action(object obj)
        {
            var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            // Without a registered clipboard service, the key press does nothing.
            if (clipboardService != null)
            {
                var image = clipboardService.TakeSnapShot(SnapshotType.RelayoutScreen, true, true);
                Clipboard.SetImage(image.GetBitmap());
            }
        }

        public override void FromString(string value)
        {
        }

        public override string ToString()
        {
            return "PrintScreenShotAction";
        }

        public override PressKeyAction Clone()
        {
            return new PrintScreenShotAction();
        }

        public override bool Equals(object obj)
        {
            return obj != null && obj.GetType() == GetType();
        }

        public override int GetHashCode()
        {
            // This agrees with Equals because the constructor always sets Type to ScreenShot, so
            // equal instances share a hash.
            return Type.GetHashCode();
        }
    }

    internal class PrintScreenShotActionBuilder : PressedKeyActionBuilder
    {
        public PrintScreenShotActionBuilder()
        {
            Key = "PrintScreenShotAction";
        }

        /// <summary>
        /// The value is ignored, as in FromString, since the action has nothing to configure.
        /// </summary>
        public override PressKeyAction Create(string value)
        {
            return new PrintScreenShotAction();
        }
    }
}
