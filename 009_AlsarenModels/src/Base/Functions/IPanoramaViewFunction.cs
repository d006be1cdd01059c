using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// The phases run in the order pre-running, acquisition, review and exit.
    /// </summary>
    public enum RunningStatus
    {
        //From Start to Restart, waiting systole or received validation
        PreRunning=0,
        //After restart into waiting systole unit entering prepare,display smooth always
        Acquisition=1,
        //After completion review. except acquisition
        //combine frame num could >max frame num for zoom 
        Review=2,
        //exit run control.
        Exit=3,
        // Written for the build: the render module's (016) name for the frozen review
        Freezing=Review
        // the touch panel's names of these phases
        ,Before = PreRunning, Running = Acquisition, AfterRunning = Review
    }
    /// <summary>
    /// Zoom is one of the review modes, so zoom only applies in the review phase.
    /// </summary>
    public enum ReviewMode
    {
        FullResolutionPanorama=0,
        AutoFitPanorama=1,
        RawFrame=2,
        Zoom=3,
        // Written for the build: the render module's (016) name for the review of the raw frames
        FullFrame=RawFrame
        // the touch panel's names: the panorama, and the original frames under review
        ,PView = AutoFitPanorama, Reviewing = RawFrame
    }
    public interface IPanoramaViewFunction:IFunction, INamedObject<string>
    {
        /// <summary>
        /// 开关整体视野
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// 运行开关
        /// </summary>
        bool Running { get; set; }
        /// <summary>
        /// The tissue area is where the panorama image is shown.
        /// </summary>
        IVisualArea TissueArea { get; }

        /// <summary>
        ///     Retrieve image info from database and the image will not be changed as ultrasound 
        ///     image is updated.
        /// </summary>
        bool IsReplay { get; }

        /// <summary>
        /// Length of the whole panorama built so far.
        /// </summary>
        double TotalLength { get; }
        RunningStatus RunningPhase { get; }
        ReviewMode ReviewMode { get; }

        /// <summary>
        /// Gives the new zoom value after AdjustZoom or another change.
        /// </summary>
        event EventHandler<NotifyEventArgs<int>> ZoomValueChanged;

        /// <summary>
        /// The zoom, rotate and translate calls take relative steps, not absolute values.
        /// </summary>
        void AdjustZoom(int delta);

        void AdjustRotate(int delta);

        void AdjustTranslate(int dx, int dy);
    }
}
