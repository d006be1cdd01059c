using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule
{
    /// <summary>
    /// Written from its callers (clip image lists of the clipboard, exam review, report, image
    /// maintenance): deletes the clip image given as parameter from the clipboard; a stored image
    /// also leaves its scan, the archive database and the image repository (its files).
    /// </summary>
    public class DeleteClipImageCommand : Command
    {
        public DeleteClipImageCommand()
            : base("DeleteClipImage", Delete, x => x is ClipImageSource)
        {
            Description = "Delete";
        }

        private static void Delete(object parameter)
        {
            var image = parameter as ClipImageSource;
            if (image == null)
            {
                return;
            }
            var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            if (clipboardService != null)
            {
                clipboardService.RemoveImages(new[] { image });
            }
            var clipImage = image as ClipImage;
            if (clipImage == null || clipImage.Scan == null)
            {
                return;
            }
            var pattern = clipImage.GetImageFilePathPattern();
            var folder = Path.GetDirectoryName(pattern);
            if (folder != null && Directory.Exists(folder))
            {
                foreach (var file in Directory.GetFiles(folder, Path.GetFileName(pattern) + ".*").ToList())
                {
                    File.Delete(file);
                }
            }
            clipImage.Scan.ImageEntities.Remove(clipImage);
            var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
            if (patientManager != null)
            {
                patientManager.DeleteImage(clipImage);
            }
        }
    }
}
