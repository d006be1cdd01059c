/*
 * Immutable description of a paper size: a key, a description, a width and a height, plus a
 * type-name constant.
 */
namespace Alsaren.Services.StorageVolumeService
{
	public class PrinterPaperSize
	{
        public string Key { get; private set; }
        public string Description { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        /// <summary>
        /// The parameterless form gives empty strings and -1 for both dimensions.
        /// </summary>
        public PrinterPaperSize()
            : this(string.Empty, string.Empty, -1, -1)
        {
        
        }

        public PrinterPaperSize(string key, string description, int width, int height)
        {
            Key = key;
            Description = description;
            Width = width;
            Height = height;
        }

        public static readonly string TypeName = "PrinterPaperSize";
    }
}
