/*
 * Time-motion area that follows the visual's working modes and drives its own viewport. An added
 * Doppler or tissue time-motion mode becomes the area's mode and has its ImageChanged hooked;
 * removing one clears the mode and unhooks it. Each image change, while the current mode has an
 * image, marks the viewport for a frame update and then downloads. Dispose undoes both
 * subscriptions.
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
    public class LorvizoTimeMotionArea : VisualArea<LorvizoTimeMotionViewPort>, IDisposable
    {
        public ILorvizoMode LorvizoMode { get { return this.Mode as ILorvizoMode; } }
        public ILorvizoReplayVisual LorvizoVisual { get { return (ILorvizoReplayVisual)this.OriginalVisual; } }
        public override bool IsVisible { get { return this.LorvizoMode != null; } }

        public LorvizoTimeMotionArea(ILorvizoReplayVisual visual, Unit xUnit, Unit yUnit)
            : base(visual)
        {
            this.VisualAreaType = VisualAreaTypeEnum.TimeMotion;
            this.ViewPort = new LorvizoTimeMotionViewPort(this, xUnit, yUnit);
            visual.WorkingModesChanged += this.OnWorkingModesChanged;
        }

        private void OnWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            if (e.RemovedItems != null)
            {
                foreach (var removedItem in e.RemovedItems)
                {
                    // The as operator binds tighter than ??, so this reads (item as
                    // LorvizoDopplerMode) ?? ((item as LorvizoTissueTimeMotionMode) as
                    // LorvizoMode). Any other mode type yields null and is skipped.
                    var lorvizoMode = removedItem as LorvizoDopplerMode ?? removedItem as LorvizoTissueTimeMotionMode as LorvizoMode;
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
                    var lorvizoMode = addedItem as LorvizoDopplerMode ?? addedItem as LorvizoTissueTimeMotionMode as LorvizoMode;
                    if (lorvizoMode != null)
                    {
                        this.AssociateMode(lorvizoMode);
                        lorvizoMode.ImageChanged += this.OnImageChanged;
                        // Calling the handler once, right after hooking it, refreshes the viewport
                        // for an image the mode already holds instead of waiting for the next
                        // change.
                        this.OnImageChanged(lorvizoMode, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// The sender is not used: the handler reads the area's current mode and does nothing when
        /// there is no mode or no image yet.
        /// </summary>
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
