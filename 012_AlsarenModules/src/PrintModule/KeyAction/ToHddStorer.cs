/*
 * Key-action storer that saves the current clipboard content to the local machine as VRD, DICOM or
 * image, according to the requested format. Its default configuration is an image stored on the
 * local machine.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.PrintModule.KeyAction
{
    internal class ToHddStorer:Storer
    {
        public override void Store(StoreFileFormat format, ExtraCommand extraCommand)
        {
            // With no active visual probe, the request is dropped without error.
            if (ServiceManager.Instance.GetService<IProbeManager>().ActiveVisualProbe == null) return;

            var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            // Each format maps to one clipboard call with the LocalMachine destination; a format
            // without a case does nothing.
            switch (format)
            {
                case StoreFileFormat.Vrd:
                    clipboardService.StoreVrd(StoreDestinationEnum.LocalMachine,extraCommand);
                    break;
                case StoreFileFormat.Dicom:
                    clipboardService.StoreDicom(StoreDestinationEnum.LocalMachine,extraCommand);
                    break;
                case StoreFileFormat.Image:
                    clipboardService.StoreImage(StoreDestinationEnum.LocalMachine,extraCommand);
                    break;
            }
        }

        public override StoreConfiguration DefaultConfiguration()
        {
            return new StoreConfiguration { FileFormat = StoreFileFormat.Image, StoreDestination = StoreDestinationEnum.LocalMachine };
        }
    }
}
