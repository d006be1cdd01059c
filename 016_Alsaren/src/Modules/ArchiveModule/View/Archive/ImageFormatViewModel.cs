/*
 * A toggle command that also carries the export image format it stands for. The two constructors
 * differ only in whether an execute action is passed to the ToggleCommand base.
 */
using System;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    public class ImageFormatViewModel : ToggleCommand
    {
        public ImageFormatViewModel(string name, ExportImageFormatEnum imageFormat, Action<object> executeMethod)
            : base(name, executeMethod)
        {
            ImageFormat = imageFormat;
        }

        public ImageFormatViewModel(string name, ExportImageFormatEnum imageFormat) : base(name)
        {
            ImageFormat = imageFormat;
        }

        public ExportImageFormatEnum ImageFormat { get; private set; }
    }
}
