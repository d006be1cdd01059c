/*
 * Key-action storer that sends the clipboard content to the RD server, and only in DICOM format.
 * Any other format is ignored, as is any request made while no visual probe is active. Its default
 * configuration matches this: DICOM to the RD server.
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
    internal class ToRdServerStorer:Storer
    {
        public override void Store(StoreFileFormat format, ExtraCommand extraCommand)
        {
            if (ServiceManager.Instance.GetService<IProbeManager>().ActiveVisualProbe == null) return;

            var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            // Only Dicom has a case, so Vrd and Image requests do nothing here.
            switch (format)
            {
                case StoreFileFormat.Dicom:
                    clipboardService.StoreDicom(StoreDestinationEnum.RdServer,extraCommand);
                    break;
            }
        }

        public override StoreConfiguration DefaultConfiguration()
        {
            return new StoreConfiguration { FileFormat = StoreFileFormat.Dicom, StoreDestination = StoreDestinationEnum.RdServer };
        }
    }
}
