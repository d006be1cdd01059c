using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.Exporters
{
    /// <summary>
    /// Written from the archive service's callers: writes the images of a save group to one
    /// medium. The files of a clip image are those of its repository path pattern (id.*).
    /// </summary>
    public abstract class ExporterBase
    {
        public abstract void Export(SaveItemGroup group);

        protected static IEnumerable<string> ImageFiles(ClipImage image)
        {
            var pattern = image.GetImageFilePathPattern();
            var folder = Path.GetDirectoryName(pattern);
            if (folder == null || !Directory.Exists(folder))
            {
                return Enumerable.Empty<string>();
            }
            return Directory.GetFiles(folder, Path.GetFileName(pattern) + ".*");
        }
    }

    /// <summary>
    /// Copies the images' files into a folder of the medium (USB drive, file server, disc staging).
    /// </summary>
    public class FolderExporter : ExporterBase
    {
        public const string ExportFolderName = "UltrasoundImages";

        private readonly System.Func<string> _rootFolder;

        public FolderExporter(System.Func<string> rootFolder)
        {
            _rootFolder = rootFolder;
        }

        public override void Export(SaveItemGroup group)
        {
            var root = _rootFolder();
            if (string.IsNullOrEmpty(root))
            {
                throw new IOException("The medium is not ready.");
            }
            var target = Path.Combine(root, ExportFolderName);
            Directory.CreateDirectory(target);
            foreach (var file in group.Images.SelectMany(ImageFiles))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
        }
    }

    /// <summary>
    /// Sends the images' files as the attachments of the message, through the mail server of the
    /// settings.
    /// </summary>
    public class EmailExporter : ExporterBase
    {
        private const int SendTimeout = 60 * 1000;
        private readonly System.Func<EmailSettings> _settings;

        public EmailExporter(System.Func<EmailSettings> settings)
        {
            _settings = settings;
        }

        public EmailMessage EmailMessage { get; set; }

        public override void Export(SaveItemGroup group)
        {
            var message = EmailMessage;
            if (message == null)
            {
                return;
            }
            message.Attachments.AddRange(group.Images.SelectMany(ImageFiles));
            EmailFileSender.CreateSender().Send(message, _settings(), SendTimeout);
        }
    }

    /// <summary>
    /// Sends the images to the paired Bluetooth device. The machine's Bluetooth radio is a device
    /// that is not here: the discoverer finds no device, so nothing is ever sent.
    /// </summary>
    public class BluetoothExporter : ExporterBase
    {
        public BluetoothDevice SelectedBluetoothDevice { get; set; }

        public override void Export(SaveItemGroup group)
        {
            throw new IOException("No Bluetooth radio: the images can't be sent to " +
                                  (SelectedBluetoothDevice != null ? SelectedBluetoothDevice.DeviceName : "a device") + ".");
        }
    }
}
