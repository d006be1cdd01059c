// Written for the build: declared nowhere in the sources; only the members its callers use (here, in
// the views and view models), as MeasureServiceImpl implements them.
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule
{
    /// <summary>
    /// StateChanged carries a BaseState, the same type State returns. ResultsChanged carries
    /// collection changes of FetusNode, the element type of Results.
    /// </summary>
    public interface IMeasureService
    {
        event EventHandler<NotifyEventArgs<BaseState>> StateChanged;

        event EventHandler<CollectionChangedArgs<FetusNode>> ResultsChanged;

        event EventHandler CurrentItemChanged;

        event EventHandler DepthChanged;

        event EventHandler WorkingAppplicationChanged;

        event EventHandler VisibilityChanged;

        IMeasurementSettings Settings { get; }

        IObstetricDataProvider ObstetricDataProvider { get; }

        MeasureApplication WorkingApplication { get; }

        BaseState State { get; }

        INamedList<FetusNode> Results { get; }

        /// <summary>
        /// IsMeasureRunning and IsMeasureResultVisible can be set by callers, while IsShowResults
        /// and IsShowMeasureUI are read-only.
        /// </summary>
        bool IsMeasureRunning { get; set; }

        bool IsMeasureResultVisible { get; set; }

        bool IsShowResults { get; }

        bool IsShowMeasureUI { get; }

        FloatValue Depth { get; }

        FlowVelocityProfile FlowVelocityProfile { get; }

        IAutoMeasureProvider AutoMeasureProvider { get; }

        void DeleteTopFeature(IMeasuredFeature feature);

        ScanNode GetScanNode();

        string GetPath(bool isPreset);

        /// <summary>
        /// cancelled defaults to false, so a call that passes only the application saves with
        /// cancelled set to false.
        /// </summary>
        void SaveMeasureApplication(MeasureApplication measureApplication, bool cancelled = false);

        void ReselectCurrentItem();

        /// <summary>
        /// PauseMeasuring and ResumeMeasuring take no arguments and return nothing, so any state
        /// between the two calls is held by the implementation.
        /// </summary>
        void PauseMeasuring();

        void ResumeMeasuring();
    }
}
