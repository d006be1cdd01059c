/*
 * Storer for the FTP destination. It sends Vrd, Dicom and Picture stores to the matching
 * clipboard-service call with the FTP destination, and does nothing when no probe is active.
 */
using Alsaren.Modules.ClipboardModule;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;


namespace Alsaren.Modules.PrintModule.KeyAction
{
    class ToFtpStorer : Storer
    {
        public override void Store(StoreFileFormat format, ExtraCommand extraCommand)
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            // No active visual probe means nothing is stored and nothing is reported.
            if (probeManager.ActiveVisualProbe == null) return;
            var clipBoardService = ServiceManager.Instance.GetService<IClipboardService>();
            // Each of the three handled formats maps to its own clipboard call; any other format
            // returns without storing.
            switch (format)
            {
                case StoreFileFormat.Vrd:
                    clipBoardService.StoreVrd(StoreDestinationEnum.Ftp, extraCommand);
                    break;
                case StoreFileFormat.Dicom:
                    clipBoardService.StoreDicom(StoreDestinationEnum.Ftp, extraCommand);
                    break;
                case StoreFileFormat.Picture:
                    clipBoardService.StoreImage(StoreDestinationEnum.Ftp, extraCommand);
                    break;
            }
        }

        /// <summary>
        /// Default pairs the Picture format with FTP.
        /// </summary>
        public override StoreConfiguration DefaultConfiguration()
        {
            return new StoreConfiguration
            {
                FileFormat = StoreFileFormat.Picture,
                StoreDestination = StoreDestinationEnum.Ftp
            };
        }
    }
}
