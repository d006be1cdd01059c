/*
 * Declares shared enums for image size, layout orientation, viewports, processing order and meta
 * modes, and in a second namespace the mode interfaces for CBI, 3D, 4D, flow and DICOM data.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Alsaren.Models.Base
{
    public enum ImageSizeLevelEnum
    {
        Small = 0,
        Middle,
        Large
    }

    /// <summary>
    /// Unknown is zero, so an unset orientation reads as Unknown.
    /// </summary>
    public enum LayoutOrientation
    {
        Unknown = 0,
        Horizontal,
        Vertical
    }

    public enum ViewPortModeEnum
    {
        TissueFlow,
        TissueTimeMotion,
        DopplerTimeMotion
    }
    public enum ProcessMode
    {
        BeforeOther = 0,
        AfterOther,
        AfterParam,
        ResetValues,
        Reread,
        //从Db重新加载时，专门为了Tissue模式下gain值显示问题
        LoadedFromPersist
    }

    /// <summary>
    /// Backed by int with Common at zero, so Tissue through PWV take the values 1 to 5.
    /// </summary>
    public enum MetaModeEnum : int
    {
        Common = 0,
        Tissue,
        Flow,
        Doppler,
        Trace,
        PWV,
    }
}

namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// CBI state with start and acquisition times, an auto save switch with its interval and step,
    /// and ResetCBI taking a new start time.
    /// </summary>
    public interface ICBI
    {
        IMode PreviousTissue { get; set; }
        bool IsRunningMvi { get; }
        bool AutoSave { get; set; }
        int AutoSaveInterval { get; }
        int AutoSaveStep { get; }
        double CBIStartAcqTime { get; }
        double CBIStartTime { get; }
        double CBITime { get; }
        bool CBIStarted { get; set; }
        void ResetCBI(double cbiStartTime);
    }
    public interface I3D : IThreeD, IThreeDBase
    {
        bool Auto3DCine { get;  }
        void Start3DBuildRequest();
        /// <summary>
        /// Creates a cine visitor that is handed the render dispatcher wait object.
        /// </summary>
        Visuals.ICineVisitor CreateCineVisitor(Visuals.IRenderDispatcherWait dispatcherWait);
    }

    public interface I4D : IThreeD, IThreeDBase
    {
        bool Auto4DVolume { get; }
        bool Start4D { get; set; }

    }

    public interface IFlow
    {
        [Obsolete]
        bool SynchroWithCF { get;}
    }
    
    public interface IDicomModeBase
    {
        int RecordDataVersion { get; }
        string SoftwareVersion { get; }
        /// <summary>
        /// Generic lookup that takes a default value of the same type alongside the parameter name.
        /// </summary>
        T GetParameterValue<T>(string paramName, T defaultValue);
    }
}
