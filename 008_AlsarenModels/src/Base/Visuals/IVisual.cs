/*
 * Declares the contract for one visual. It ties together an exam, a probe and its manager, the
 * available, working and active imaging modes, parameters, adorners, regions and rendering. It
 * raises an event for each of these kinds of change so that observers can follow them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Render;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.Visuals
{
    public interface IVisual
    {
        IExamInfo ExamInfo { get; }
        bool Active { get; set; }
        NotificationList<IAdorner> Adorners { get; }
        LayoutSections LayoutSection { get; }
        Int32Rect Region { get; set; }
        Int32Rect RenderRegion { get; set; }
        TissueArea PrimaryTissueArea { get; }
        ICinePlayer CinePlayer { get; }
        ReferenceAreaEnum AreaIndicator { get; set; }
        DisplayModeEnum DisplayMode { get; set; }
        /// <summary>
        /// ActiveMode is read-only here, while AvailableModes and WorkingModes are separate
        /// collections, each with its own changed event.
        /// </summary>
        IMode ActiveMode { get; }

        IReadableList<IMode> AvailableModes { get; }
        BodyPattern BodyPattern { get; set; }
        IList Comments { get; }
        IMode Doppler { get; }
        IMode Flow { get; }
        IMode TissueTimeMotion { get; }
        IMode TimeMotion { get; }
        IMode Tissue { get; }
        IProbeManager Manager { get; }
        INamedList<RecordParams, ParameterBase> Params { get; }
        IProbe Probe { get; }
        IRenderManager RenderManager { get; }
        BaseState State { get; }

        bool IsFreezed { get; }
        IList<IVisualArea> VisualAreas { get; }
        IList<IMode> WorkingModes { get; }
        INamedList<IFunction> SupportedFunctions { get; }
        string Platform { get; }

        event EventHandler ExamInfoChanged;
        event EventHandler ActiveChanged;
        event EventHandler<CollectionChangedArgs<IAdorner>> AdornersChanged;
        event EventHandler PreRegionChanged;
        event EventHandler RegionChanged;
        event EventHandler PreRelease;
        event EventHandler ActiveModeChanged;
        event EventHandler DisplayModeChanged;
        event EventHandler ProbeChanged;
        event EventHandler ProbeChanging;
        event EventHandler StateChanged;
        event EventHandler<CollectionChangedArgs<IMode>> PreWorkingModesChanged;
        event EventHandler<CollectionChangedArgs<IMode>> WorkingModesChanged;
        event EventHandler<CollectionChangedArgs<IVisualArea>> VisualAreasChanged;
        event EventHandler<CollectionChangedArgs<IMode>> AvailableModesChanged;

        /// <summary>
        /// Each of these three methods returns an IDisposable, so the caller closes the scope it
        /// opens by disposing the handle, usually with a using block.
        /// </summary>
        IDisposable CreateProcessManagerTransaction();

        /// <summary>
        /// withAcq is true when the caller omits it.
        /// </summary>
        IDisposable CreateTransaction(bool withAcq = true);

        IDisposable LockOnWorkingModesChanged();

        /// <summary>
        /// Parameters are looked up by a mode together with a RecordParams name; the SetParameter
        /// overload without a mode leaves the choice of mode to the implementation.
        /// </summary>
        object GetParameter(IMode mode, RecordParams name);
        void SetParameter(IMode mode, RecordParams name, object value);
        void SetParameter(RecordParams name, object value);
        /// <summary>
        /// coerciveStoreType is optional and null when omitted.
        /// </summary>
        void StoreImage(string targetFilePath, BaseState state, IExtraCommand extraCommand, string coerciveStoreType = null);

        void UnloadAllModes();
        void UploadState();
        bool SwitchCineloop(bool start);

        /// <summary>
        /// forceReset is true when the caller omits it.
        /// </summary>
        void SetProbe(IProbe probe, bool forceReset = true);

        /// <summary>
        /// clearClipImageId is true when the caller omits it.
        /// </summary>
        void ClearReplayedAdorners(bool clearClipImageId = true);
    }

}
