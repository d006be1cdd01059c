/*
 * Storer for the DICOM server destination. It forwards DICOM-format stores to the clipboard
 * service and does nothing when no probe is active.
 */
using Alsaren.Modules.ClipboardModule;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;


namespace Alsaren.Modules.PrintModule.KeyAction
{
    class ToDicomServerStorer : Storer
    {
        public override void Store(StoreFileFormat format, ExtraCommand extraCommand)
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            // No active visual probe means nothing is stored and nothing is reported.
            if (probeManager.ActiveVisualProbe == null) return;
            var clipBoardService = ServiceManager.Instance.GetService<IClipboardService>();
            // Only the Dicom format is handled; every other format returns without storing.
            switch (format)
            {
                case StoreFileFormat.Dicom:
                    clipBoardService.StoreDicom(StoreDestinationEnum.DicomServer, extraCommand);
                    break;
            }
        }

        /// <summary>
        /// Default pairs the Dicom format with this destination.
        /// </summary>
        public override StoreConfiguration DefaultConfiguration()
        {
            return new StoreConfiguration
            {
                FileFormat = StoreFileFormat.Dicom,
                StoreDestination = StoreDestinationEnum.DicomServer
            };
            
        }
    }
}
