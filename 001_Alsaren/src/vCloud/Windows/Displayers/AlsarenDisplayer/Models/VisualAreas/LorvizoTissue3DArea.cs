/*
 * Area for 3D tissue display that follows the visual's working modes and refreshes its viewport on
 * image changes. An added LorvizoTissue3DMode becomes the area's mode, and its ImageChanged is
 * hooked and fired once; removing one clears the mode and unhooks it. The indicator sets whether
 * the area reports itself as Tissue3D or plain Tissue. The viewport is the millimetre 3D one in
 * both cases.
 */
using System;
using Alsaren.DataManager;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.ViewPorts;
using Alsaren.Models.FourDMode;
using Alsaren.Infrastructure.Enums;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas
{
    public class LorvizoTissue3DArea : VisualArea<LorvizoTissue3DViewPort>, IDisposable
    {
        public ILorvizoMode LorvizoMode { get { return this.Mode as ILorvizoMode; } }
        public VisualAreaIndicator Indicator { get; private set; }
        public LorvizoTissue3DArea(IVisual visual, VisualAreaIndicator indicator)
            : base(visual)
        {
            this.Indicator = indicator;
            // Only VisualAreaIndicator.ThreeD yields Tissue3D; any other indicator value maps to
            // Tissue.
            this.VisualAreaType = (indicator == VisualAreaIndicator.ThreeD) ? VisualAreaTypeEnum.Tissue3D : VisualAreaTypeEnum.Tissue;
            this.ViewPort = new LorvizoTissue3DViewPort(this);
            visual.WorkingModesChanged += this.OnWorkingModesChanged;
        }

        private void OnWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            if (e.RemovedItems != null)
            {
                foreach (var removedItem in e.RemovedItems)
                {
                    var lorvizoMode = removedItem as LorvizoTissue3DMode;
                    if (lorvizoMode != null)
                    {
                        this.AssociateMode(null);
                        lorvizoMode.ImageChanged -= this.OnImageChanged;
                    }
                }
            }

            if (e.AddedItems != null)
            {
                foreach (var addedItem in e.AddedItems)
                {
                    var lorvizoMode = addedItem as LorvizoTissue3DMode;
                    if (lorvizoMode != null)
                    {
                        // Hooking before the immediate call means the viewport is refreshed for
                        // the current image and then again on each later ImageChanged.
                        this.AssociateMode(lorvizoMode);
                        lorvizoMode.ImageChanged += this.OnImageChanged;
                        this.OnImageChanged(lorvizoMode, EventArgs.Empty);
                    }
                }
            }
        }

        private void OnImageChanged(object sender, EventArgs e)
        {
            if (this.LorvizoMode != null && this.LorvizoMode.Image != null)
            {
                this.ViewPort.CheckModify(UpdateIdEnum.FrameEvent);

                this.ViewPort.Download();
            }
        }

        public void Dispose()
        {
            var lorvizoMode = this.Mode as LorvizoMode;
            if (lorvizoMode != null)
                lorvizoMode.ImageChanged -= this.OnImageChanged;
            // OriginalVisual is used here because this area accepts any IVisual, not only a replay
            // visual.
            if (this.OriginalVisual != null)
                this.OriginalVisual.WorkingModesChanged -= this.OnWorkingModesChanged;
        }
    }
}
