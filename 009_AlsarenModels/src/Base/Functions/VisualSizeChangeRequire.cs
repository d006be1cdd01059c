using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// This class is used to check that whether the image_view(which is located at left of screen) should resize according to frame geometry change;
    /// because when TDI_2D_Duplex and some flow mode co_exist(such as M, mM, MTDI, CW), the frame geometry will change to right_half left_width^=256.
    /// Therefore, this class is needed.
    /// </summary>
    public class VisualSizeChangeRequire : IVisualSizeChangeRequire
    {
        /// <summary>
        /// Returns false when a mode change should leave the view size alone; any case not matched
        /// below, or a null e, returns true.
        /// </summary>
        public bool CheckNeedUpdateSize(IVisual visual, CollectionChangedArgs<IMode> e)
        {
            // Only while zoom is running do trace or flow mode changes skip the resize.
            if (visual.SupportedFunctions?.TryGetItem("ZoomFunction") is IZoomFunction {Running: true} &&
                e != null)
            {
                // A single trace added or removed on its own does not resize the view.
                var condition1 = e.AddedItems.Count == 1 && e.RemovedItems.Count == 0 &&
                                 e.AddedItems[0] is ITrace;
                var condition2 = e.AddedItems.Count == 0 && e.RemovedItems.Count == 1 &&
                                 e.RemovedItems[0] is ITrace;

                if (condition1 | condition2)
                {
                    return false;
                }

                // A single flow mode added or removed on its own, as filtered below, does not
                // resize the view.
                var condition3 = e.AddedItems.Count == 1 && e.RemovedItems.Count == 0 &&
                                 FilterFlowMode(e.AddedItems[0]);
                var condition4 = e.AddedItems.Count == 0 && e.RemovedItems.Count == 1 &&
                                 FilterFlowMode(e.RemovedItems[0]);

                if (condition3 | condition4)
                {
                    return false;
                }

                // Swapping one filtered flow mode for another in the same change keeps the size as
                // well.
                var condition5 = e.AddedItems.Count == 1 && e.RemovedItems.Count == 1 &&
                                 FilterFlowMode(e.AddedItems[0]) &&
                                 FilterFlowMode(e.RemovedItems[0]);

                if (condition5)
                {
                    return false;
                }
            }

            // While URM is capturing data, adding a single URM mode keeps the current size.
            if (visual.SupportedFunctions?.TryGetItem("URMFunction") is IURMFunction {UrmStatus: UrmStatus.CaptureData} &&
                e != null)
            {
                var condition1 = e.AddedItems.Count == 1 && e.RemovedItems.Count == 0 &&
                                 e.AddedItems[0] is IURM;

                if (condition1)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Counts as flow only if it is IFlow but neither IFlowM nor IDicomModeBase.
        /// </summary>
        private bool FilterFlowMode(IMode mode)
        {
            return mode is IFlow &&
                   !(mode is IFlowM) &&
                   !(mode is IDicomModeBase);

        }
    }
}
