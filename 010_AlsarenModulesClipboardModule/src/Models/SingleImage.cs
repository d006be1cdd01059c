/*
 * Immutable pair of a device name and a file path, both set once by the constructor and never
 * checked.
 */
namespace Alsaren.Modules.ClipboardModule.Models
{
    public class SingleImage
    {
        #region Properties

        public string FilePath { get; private set; }

        public string Device { get; private set; }

        #endregion

        #region Construct

        public SingleImage(string device, string filePath)
        {
            Device = device;

            FilePath = filePath;
        }

        #endregion
    }
}
