using System;
using System.Collections.ObjectModel;
using Alsaren.Infrastructure.Media;
using Alsaren.Models.Base;

namespace Alsaren.Mode.Interfaces.Tutorials
{
    public enum TutorialsMode
    {
        Started,
        Advanced
    }

    /// <summary>
    /// Flag values are powers of two, so a material can combine several kinds, e.g. StandardImage |
    /// ScanMotionVoice = 0x05.
    /// </summary>
    [Flags]
    public enum TutorialMeterialTypeEnum
    {
        StandardImage = 0x01,

        ScanMethod = 0x02,

        ScanMotionVoice = 0x04,

        Tanslated = 0x08,

        // The names the touch panel's tutorial pages give the kinds: the scan method's video, the scan motion's voice.
        Video = ScanMethod,

        Voice = ScanMotionVoice
    }

    /// <summary>
    /// The kind of file a material is, by its extension.
    /// </summary>
    public enum TutorialMeterialMediaEnum
    {
        Image,

        Video,

        Audio,

        Picture = Image
    }

    public interface ITutorialMaterialInfo
    {
        TutorialMeterialTypeEnum MeterialType { get; }

        /// <summary>
        /// 　教程素材名称
        /// </summary>
        string SourceFile { get; }
    }

    /// <summary>
    /// Tutorial state, media control and zoom state; each change has its own event.
    /// </summary>
    public interface ITutorialsService
    {
        TutorialsMode Mode { get; }

        /// <summary>
        /// Changes here are reported through ServiceIsEnableChanged.
        /// </summary>
        bool IsEnable { get; set; }

        bool IsTutorialing { get; set; }

        TutorialMeterialTypeEnum TutorialMeterialType { get; set; }

        IAlsarenMediaElement CurrentMediaControl { get; set; }

        ApplicationTutorialMaterial ApplicationTutorialMaterial { get; set; }

        TutorialOrganInfo SelectedOrgan { get; }

        ReadOnlyCollection<TutorialCategoryInfo> Categories { get; } // 类别

        bool CanZoomIn { get; }

        bool CanZoomOut { get; }

        bool CanRestore { get; }

        int ZoomingWidth { get; }

        int ZoomHeight { get; }

        event EventHandler ServiceIsEnableChanged;

        event EventHandler<ZoomChangedEventArgs> ZoomChanged;

        event EventHandler ServiceStatusChanged;

        event EventHandler CurrentMediaControlChanged;

        event EventHandler TutorialMaterialChanged;

        event EventHandler TutorialMeterialTypeChanged;

        /// <summary>
        /// The sub-items of an organ: each subfolder of mediaDirectory\category\organ by its name and full path.
        /// </summary>
        System.Collections.Generic.IDictionary<string, string> GetOrganSubItemsInfo(string mediaDirectory, string category, string organ);

        void ZoomIn();

        void ZoomOut();

        void ResetImageSize();

        /// <summary>
        /// Builds a replay image for a single material kind.
        /// </summary>
        Models.Base.IReplayImage CreateReplayImage(TutorialMeterialTypeEnum meterialType);
    }
}
