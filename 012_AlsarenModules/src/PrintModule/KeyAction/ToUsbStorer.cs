/*
 * Key-action storer that writes the clipboard content to USB as VRD, DICOM or image, according to
 * the requested format, using the Usb destination. Requests made while no visual probe is active
 * are dropped.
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
    internal class ToUsbStorer : Storer
    {
        public override void Store(StoreFileFormat format, ExtraCommand extraCommand)
        {
            if (ServiceManager.Instance.GetService<IProbeManager>().ActiveVisualProbe == null) return;

            var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            // A format without a case falls through the switch and nothing is stored.
            switch (format)
            {
                case StoreFileFormat.Vrd:
                    clipboardService.StoreVrd(StoreDestinationEnum.Usb,extraCommand);
                    break;
                case StoreFileFormat.Dicom:
                    clipboardService.StoreDicom(StoreDestinationEnum.Usb,extraCommand);
                    break;
                case StoreFileFormat.Image:
                    clipboardService.StoreImage(StoreDestinationEnum.Usb,extraCommand);
                    break;
            }
        }

        public override StoreConfiguration DefaultConfiguration()
        {
            // Unlike the local and server storers, which default to an image, this storer defaults
            // to VRD on USB.
            return new StoreConfiguration{FileFormat = StoreFileFormat.Vrd, StoreDestination = StoreDestinationEnum.Usb};
        }
    }
}
