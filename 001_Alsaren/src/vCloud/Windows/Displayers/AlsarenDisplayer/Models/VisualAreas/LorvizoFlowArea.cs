/*
 * Flow overlay area that shares the tissue area's visual and viewport instead of building its own,
 * so flow and tissue use the same coordinates. It follows the visual's working-mode collection. An
 * added LorvizoFlowMode is associated, and removing one clears the association; other mode types
 * are ignored. Dispose detaches the handler.
 */
using System;
using Alsaren.Infrastructure;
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
    public class LorvizoFlowArea : VisualArea<LorvizoTissueViewPort>, IDisposable
    {
        /// <summary>
        /// The cast targets the LorvizoMode class, so IsVisible is true only while the associated
        /// mode is that class or derives from it.
        /// </summary>
        public ILorvizoMode LorvizoMode { get { return this.Mode as LorvizoMode; } }
        public ILorvizoReplayVisual LorvizoVisual { get { return (ILorvizoReplayVisual)this.OriginalVisual; } }
        public override bool IsVisible { get { return this.LorvizoMode != null; } }

        public LorvizoFlowArea(LorvizoTissueArea tissueArea)
            : base(tissueArea.LorvizoVisual)
        {
            this.VisualAreaType = VisualAreaTypeEnum.Flow;
            this.ViewPort = tissueArea.ViewPort;
            tissueArea.LorvizoVisual.WorkingModesChanged += this.OnWorkingModesChanged;
        }

        /// <summary>
        /// Removals run before additions, so a single change that swaps one flow mode for another
        /// ends with the new one associated.
        /// </summary>
        private void OnWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            if (e.RemovedItems != null)
            {
                foreach (var removedItem in e.RemovedItems)
                {
                    if (removedItem is LorvizoFlowMode)
                        this.AssociateMode(null);
                }
            }

            if (e.AddedItems != null)
            {
                foreach (var addedItem in e.AddedItems)
                {
                    var flowMode = addedItem as LorvizoFlowMode;
                    if (flowMode != null)
                        this.AssociateMode(flowMode);
                }
            }
        }

        public void Dispose()
        {
            if (this.LorvizoVisual != null)
                this.LorvizoVisual.WorkingModesChanged -= this.OnWorkingModesChanged;
        }
    }
}
