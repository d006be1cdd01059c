using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace vCloud.Windows.Report.SaveAs
{
    /// <summary>
    /// Written for FormatEnum.Image (the JPEG export of ReportEditorWindow): each page of the XPS
    /// report becomes a JPEG; the first at DestinationFilePath, page n beside it as name_n.jpg.
    /// </summary>
    public class SaveReportAsImage : SaveAsFormat
    {
        public SaveReportAsImage()
        {
            Format = FormatEnum.Image;
        }

        public override void Save()
        {
            if (XpsDocument == null || string.IsNullOrEmpty(DestinationFilePath))
                return;
            var paginator = XpsDocument.DocumentPaginator;
            for (var i = 0; i < paginator.PageCount; i++)
            {
                var page = paginator.GetPage(i);
                var bitmap = new RenderTargetBitmap((int)page.Size.Width, (int)page.Size.Height, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(page.Visual);
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                var path = i == 0 ? DestinationFilePath
                    : Path.Combine(Path.GetDirectoryName(DestinationFilePath) ?? string.Empty, $"{Path.GetFileNameWithoutExtension(DestinationFilePath)}_{i + 1}{Path.GetExtension(DestinationFilePath)}");
                using (var stream = File.Create(path))
                {
                    encoder.Save(stream);
                }
            }
        }
    }
}
