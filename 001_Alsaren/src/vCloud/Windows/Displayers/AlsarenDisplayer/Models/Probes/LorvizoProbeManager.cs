/*
 * Acts as a probe manager for a display without probe hardware. It holds a list of scan images
 * plus a fallback image and reports whichever one is active. The constructor creates the images,
 * and ScanImage returns the first active one or the fallback; this is what the coordinate classes'
 * Download reads when the service manager hands back this manager. Hardware and slot members
 * return fixed values or do nothing, and probe creation is handed to a delegate set by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Acq;

using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Modes.ParamCategories;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Services.UIService;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.ScanImages;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Probes
{
    public partial class LorvizoProbeManager : IProbeManager
    {
        /// <summary>
        /// Returned as-is by ScanImages, so callers can change its contents.
        /// </summary>
        private List<LorvizoScanImage> _scanImages;
        /// <summary>
        /// Returned by ScanImage when no listed image is Active; it is the only image the
        /// constructor initializes.
        /// </summary>
        private IScanImage _defaultScanImage;
        public System.Windows.Threading.Dispatcher Dispatcher { get; private set; }
        public IProbeSlot ActiveSlot { get; private set; }
        public IProbe ActiveVisualProbe { get; private set; }
        public Func<ProbeTypeInfo, PhysicalProbeId, IProbe> CreateProbeHandler { get; set; }
        public IParameterMetasManager ParamMetasManager { get; private set; }
        public IReadableList<ApplicationCategoryInfo> PreDefinedApplications { get; private set; }
        public IReadableList<IProbeSlot> ProbeSlots { get; private set; }
        public int ProbeSlotCount { get; private set; }
        public IScanImage ScanImage
        {
            get
            {
                // If several images are Active, the first in list order wins; if none is, the
                // fallback is used.
                var currentImage = _scanImages.FirstOrDefault(x => x.Active);
                return currentImage ?? _defaultScanImage;
            }
        }        
        public IScanController ScannController { get; private set; }
        public IReadableList<ProbeTypeInfo> SupportedProbes { get; private set; }
        public ProbeTypeInfo[] AvailableProbes { get; private set; }
        public IReadableList<IModeMeta> SupportedModes { get; private set; }
        public IParamCategoryConfigurationManager ParamCategoryContainerManager { get; private set; }
        public event CollectionChangedEventHandler<IProbeSlot> ProbeSlotCountChanged;
        protected virtual void OnProbeSlotCountChanged(CollectionChangedArgs<IProbeSlot> e)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot make the call hit null.
            var handler = ProbeSlotCountChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        public void Initialize()
        {            
        }

        // A viewer of stored images: no probe hardware, slots or wireless probe.
        public bool Terminating { get; private set; }
        public bool HwExists => false;
        public bool IsWlanProbeOccupied => false;
        public List<ApplicationCategoryInfo> PreApplicationCategoryInfos { get; } = new List<ApplicationCategoryInfo>();
        public event EventHandler ActiveProbeSlotRemoved;
        /// <summary>
        /// Yields null when CreateProbeHandler is unset.
        /// </summary>
        public IProbe CreateProbe(ProbeTypeInfo probeTypeInfo, PhysicalProbeId ttCode) => CreateProbeHandler?.Invoke(probeTypeInfo, ttCode);
        public void InitializeProbeSlots()
        {
        }
        /// <summary>
        /// Only raises the flag; nothing is released.
        /// </summary>
        public void Terminate() => Terminating = true;
        public bool TryGetPhysicalName(int ttCodePhysicalId, out string name)
        {
            // No physical names are known, so this always fails with a null name.
            name = null;
            return false;
        }
        public void ResetWlanProbeState()
        {
        }
        public IList<LorvizoScanImage> ScanImages
        {
            get { return _scanImages; }
        }
        /// <summary>
        /// The cast holds only because the list and the fallback both hold LorvizoScanImage
        /// objects.
        /// </summary>
        public LorvizoScanImage ActiveScanImage
        {
            get { return (LorvizoScanImage)ScanImage; }
        }

        /// <summary>
        /// A scanImageCount of zero or less leaves the list empty, so ScanImage returns the
        /// fallback until images are added through ScanImages.
        /// </summary>
        public LorvizoProbeManager(int scanImageCount)
        {            
            _scanImages = new List<LorvizoScanImage>();
            for (int i = 0; i < scanImageCount; i++)
            {
                // Each listed image is given this manager, but unlike the fallback it is not
                // initialized here.
                var scanImage = new LorvizoScanImage(this);
                _scanImages.Add(scanImage);
            }
            _defaultScanImage = new LorvizoScanImage(this);
            _defaultScanImage.Initialize();
            // Starts as an empty list.
            PreDefinedApplications = new NotificationList<ApplicationCategoryInfo>();
        }        
    }
}
