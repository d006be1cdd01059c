/*
 * Main tissue area for the replay visual. It owns the millimetre tissue viewport that
 * LorvizoFlowArea also reuses, and it follows the visual's working modes. An added
 * LorvizoTissueMode becomes the area's mode, its ImageChanged is hooked and the handler runs once
 * at once; removing one clears the mode and unhooks it. Each image change, while the current mode
 * has an image, marks the viewport for a frame event and then downloads.
 */
using System;
using Alsaren.DataManager;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.ViewPorts;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas
{
    public class LorvizoTissueArea : VisualArea<LorvizoTissueViewPort>, IDisposable
    {
        public ILorvizoMode LorvizoMode { get { return this.Mode as ILorvizoMode; } }
        /// <summary>
        /// This is a hard cast. A null OriginalVisual gives null, which Dispose checks for, while a
        /// visual of another type would throw InvalidCastException.
        /// </summary>
        public ILorvizoReplayVisual LorvizoVisual { get { return (ILorvizoReplayVisual)this.OriginalVisual; } }
        public override bool IsVisible { get { return this.LorvizoMode != null; } }

        public LorvizoTissueArea(ILorvizoReplayVisual visual)
            : base(visual)
        {
            this.VisualAreaType = VisualAreaTypeEnum.Tissue;
            // Creating the viewport here subscribes it to this area's ModeChanged event.
            this.ViewPort = new LorvizoTissueViewPort(this, Unit.mm, Unit.mm);
            visual.WorkingModesChanged += this.OnWorkingModesChanged;
        }

        private void OnWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            if (e.RemovedItems != null)
            {
                foreach (var removedItem in e.RemovedItems)
                {
                    // Only LorvizoTissueMode items matter here; flow modes from the same event are
                    // handled by the flow area.
                    var lorvizoMode = removedItem as LorvizoTissueMode;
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
                    var lorvizoMode = addedItem as LorvizoTissueMode;
                    if (lorvizoMode != null)
                    {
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
            if (this.LorvizoVisual != null)
                this.LorvizoVisual.WorkingModesChanged -= this.OnWorkingModesChanged;
        }
    }
}
