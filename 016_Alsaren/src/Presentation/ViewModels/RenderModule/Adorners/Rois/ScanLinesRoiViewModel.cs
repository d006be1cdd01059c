/*
 * Exposes a scan-lines ROI's line count as a bindable property. The count is copied at
 * construction and again each time the ROI raises Updated.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.SpecificImpl.Adorner;
using Alsaren.Modules.RenderModule.View.Adorners.Rois;

namespace Alsaren.Presentation.ViewModels.RenderModule.Adorners.Rois
{
    public class ScanLinesRoiViewModel : LinearRoiViewModelBase<ScanLinesRoi>
    {
        private int _scanLineCount;

        public ScanLinesRoiViewModel(ScanLinesRoi roi, IViewPort viewPort)
            : base(roi, viewPort)
        {
            ScanLineCount = roi.ScanLineCount;
            // Subscribed after the initial copy, so the first value does not depend on an event.
            roi.Updated += RoiOnUpdated;
        }

        private void RoiOnUpdated(object sender, EventArgs e)
        {
            // Casts the sender, so Updated must be raised with the ScanLinesRoi itself as sender.
            var roi = (ScanLinesRoi) sender;
            ScanLineCount = roi.ScanLineCount;
        }

        public int ScanLineCount
        {
            get
            {
                return _scanLineCount;
            }
            private set
            {
                // Notifies bindings only when the count actually changes.
                if (_scanLineCount != value)
                {
                    _scanLineCount = value;
                    RaisePropertyChanged(()=>ScanLineCount);
                }
            }
        }

    }
}
