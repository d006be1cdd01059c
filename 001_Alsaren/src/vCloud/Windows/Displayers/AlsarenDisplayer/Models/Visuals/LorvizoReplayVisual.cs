/*
 * Shows replay frames from a display channel. SetRecord stores the channel and builds the probe
 * and modes from an AlsarenVisual, then loads the start frame. Each later frame change goes
 * through the CurrentFrameIndex setter. The setter fetches and decodes the frame, downloading it
 * again when it is missing or carries the wrong index. It then runs the decoded bitmap through the
 * image processor service on the main dispatcher and pushes the pixel size and raw image into the
 * layout and working modes. A processor property change reprocesses the last raw bitmap, and
 * Release detaches and disposes the modes before raising Released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.PhysicalCoordinates;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Probes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas;
using vCloud.Windows.Displayers.AlsarenDisplayer.Services.ImageProcessors;
using vCloud.Windows.Helpers;
using Alsaren.Models.Functions;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Common.Vid2.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals
{
    /// <summary>
    /// The model of lorvizo replay visual.
    /// </summary>
    public class LorvizoReplayVisual : VisualBase, ILorvizoReplayVisual, IReplayImageContainer
    {
        #region fields
        /// <summary>
        /// Holds the decoded frame before image processing, so OnProcessorPropertyChanged can
        /// reprocess the raw bitmap instead of applying processors on top of an already processed
        /// one.
        /// </summary>
        private BitmapSource _currentImage;

        public string ClipImageId { get; private set; }

        public IVisual CopiedSource { get; private set; }

        /// <summary>
        /// Every assignment through the setter, including the null assigned in Release, raises
        /// ImageChanged via OnImageChanged, even when the value is unchanged.
        /// </summary>
        public IReplayImage Image
        {
            get
            {
                return _image;
            }
            internal set
            {
                _image = value;
                OnImageChanged();
            }
        }

        public string ImageFilePath { get; private set; }

        public DateTime ImageFirstRunTimestamp { get; private set; }

        public string Name { get; private set; }

        public IReadableList<SpecialParameterGroup> SpecialParameters { get; }

        public bool AllowMeasure{ get; private set; }

        /// <summary>
        /// Returns the customized start index set by SetRecord or SetFrame; neither path clamps it
        /// to the channel's image count.
        /// </summary>
        public int StartFrameIndex
        {
            get
            {
                return _customizedStartFrameIndex;
            }
        }

        public int EndFrameIndex
        {
            get
            {
                return _customizedEndFrameIndex;
            } 
        }


        /// <summary>
        /// Stays null until SetRecord runs; the CurrentFrameIndex setter and GetImage(FrameType)
        /// dereference it, so they need SetRecord to have been called first.
        /// </summary>
        private IDisplayChannel _displayChannel;
        private IReplayImage _image;
        private IReadableList<SpecialParameterGroup> _specialParameters;

        private readonly LorvizoReplayVisualLayoutSchema _layoutSchema;

        private int _currentFrameIndex;
        private int _customizedStartFrameIndex;
        private int _customizedEndFrameIndex;
        /// <summary>
        /// Is true only inside ForceUpdateCurrentFrameIndex, letting the CurrentFrameIndex setter
        /// reload a frame whose index equals the current one.
        /// </summary>
        private bool _forceUpdateCurrentFrameIndex;

        #endregion

        public event EventHandler ImageChanged;

        public event EventHandler Replayed;

        public event EventHandler Released;

        public event EventHandler SpecialParametersChanged;

        #region ctors

        /// <param name="probeManager">The probe manager instance.</param>
        public LorvizoReplayVisual(IProbeManager probeManager) : base(probeManager)
        {
            SpecialParameters = new NotificationList<SpecialParameterGroup>();

            CopiedSource = null;
            CinePlayer = new LorvizoCinePlayer(this);

            // The size trigger is registered with the layout schema and added to
            // SupportedFunctions; the schema's Width and Height are later set from each loaded
            // frame's pixel size.
            var visualSizeTrigger = new VisualSizeTrigger(this);

            _layoutSchema = new LorvizoReplayVisualLayoutSchema(this);
            visualSizeTrigger.Register(_layoutSchema);

            SupportedFunctions.Add(visualSizeTrigger);

            // With the areas cleared, the lookups in GetVisualArea and TryUpdateTViewPhysical find
            // nothing until a LorvizoTissueArea or LorvizoTimeMotionArea is added to VisualAreas.
            VisualAreas.Clear();

            State = VisualStates.FreezedSingle;


            // The subscription is made only when the service is registered at construction time;
            // without it, processor changes do not refresh the shown image.
            var imageProcessorManager = ServiceManager.Instance.GetService<IImageProcessorManager>();
            if (imageProcessorManager != null)
            {
                imageProcessorManager.ProcessorPropertyChanged += OnProcessorPropertyChanged;
            }
        }

        /// <summary>
        /// Casts the sender to IImageProcessorManager and reruns it on the stored raw frame; if no
        /// frame has been loaded yet, nothing happens and Image keeps its value.
        /// </summary>
        private void OnProcessorPropertyChanged(object sender, EventArgs eventArgs)
        {
            if (_currentImage != null)
            {
                var processedImage = ((IImageProcessorManager)sender).Process(_currentImage);

                Image = new StaticReplayImage(processedImage);
            }
        }

        #endregion

        #region Method

        protected virtual void OnSpecialParametersChanged()
        {
            SpecialParametersChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnReleased()
        {
            Released?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnReplayed()
        {
            Replayed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Any exception from reading channel data or decoding it is logged and becomes null, which
        /// lets GetImage treat a failure like a missing frame and retry.
        /// </summary>
        private AlsarenImage GetAlsarenImage(int index)
        {
            AlsarenImage alsarenImage = null;
            try
            {
                alsarenImage = AlsarenImage.FromBytes(_displayChannel.GetImageData(index));
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Get alsarenImage error:{0}", e);
            }
            return alsarenImage;
        }

        /// <summary>
        /// Makes at most two download attempts. For example, if index 5 reads back an image whose
        /// Index is 4, the frame is downloaded again and read once more. The second read is
        /// returned as it is, even if it is still null or mismatched. Returns null without touching
        /// the channel when no channel is set.
        /// </summary>
        private AlsarenImage GetImage(int index)
        {
            if (_displayChannel != null)
            {
                AlsarenImage alsarenImage = GetAlsarenImage(index);

                if (alsarenImage == null)
                {
                    Logger.WriteLineError("Can not get image index:{0}", index);

                    _displayChannel.DownloadImageData(index, true);

                    alsarenImage = GetAlsarenImage(index);
                }

                if (alsarenImage != null && alsarenImage.Index != index)
                {
                    Logger.WriteLineError("Image index error: Index:{0}, Image index:{1}", index, alsarenImage.Index);

                    _displayChannel.DownloadImageData(index, true);

                    alsarenImage = GetAlsarenImage(index);
                }


                // Runs even when the image is null; TryUpdateTViewPhysical then returns without
                // doing anything.
                TryUpdateTViewPhysical(alsarenImage);


                return alsarenImage;
            }
            return null;
        }

        /// <summary>
        /// Takes the first visual only when it is an Alsaren2DVisual. It picks the first linear or
        /// convex TV tissue coordinate and registers a new Lorvizo coordinate of the matching shape
        /// on the tissue area's viewport. A linear source gives a linear coordinate and a convex
        /// one gives a convex coordinate; if no tissue area exists, nothing is registered.
        /// </summary>
        private void TryUpdateTViewPhysical(AlsarenImage alsarenImage)
        {
            var alsarenVisual = alsarenImage?.Visuals.FirstOrDefault() as Alsaren2DVisual;
            if(alsarenVisual != null && alsarenVisual.PhysicalCoordinates != null)
            {
                var alsarenPhysicalCoordinate = alsarenVisual.PhysicalCoordinates.Values.FirstOrDefault(x => (x is AlsarenConvexTVTissuePhysicalCoordinate) || (x is AlsarenLinearTVTissuePhysicalCoordinate));

                if(alsarenPhysicalCoordinate != null)
                {
                    ITissuePhysicalCoordinate lorvizoTissuePhysicalCoordinate;

                    if (alsarenPhysicalCoordinate is AlsarenLinearTVTissuePhysicalCoordinate)
                        lorvizoTissuePhysicalCoordinate = new LorvizoLinearTVTissuePhysicalCoordinate();
                    else
                        lorvizoTissuePhysicalCoordinate = new LorvizoConvexTVTissuePhysicalCoordinate();

                    var tissueArea = VisualAreas.FirstOrDefault(x => x is LorvizoTissueArea) as LorvizoTissueArea;
                    tissueArea?.ViewPort.RegisterPhysicalCoordinate(lorvizoTissuePhysicalCoordinate, true);
                }

            }

        }

        /// <summary>
        /// The frame rate comes from the channel's probe and falls back to 10 when the probe is
        /// null or its rate is zero or negative, for example a rate of 0 becomes 10. EndFrame reads
        /// ImageCount - 1, so an empty channel asks for index -1. Exceptions are logged and give
        /// null, as does any frame type not listed.
        /// </summary>
        public AlsarenImage GetImage(FrameType frameType, out double framerate)
        {
            framerate = (_displayChannel.AlsarenProbe?.FrameRate) ?? 10;

            if (framerate <= 0)
            {
                framerate = 10.0;
            }

            try
            {
                switch (frameType)
                {
                    case FrameType.StartFrame:
                        return GetImage(0);
                    case FrameType.EndFrame:
                        return GetImage(_displayChannel.ImageCount - 1);
                    case FrameType.CurrentFrame:
                        return GetImage(_currentFrameIndex);
                    case FrameType.CustomizedStartFrame:
                        return GetImage(_customizedStartFrameIndex);
                    case FrameType.CustomizedEndFrame:
                        return GetImage(_customizedEndFrameIndex);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("GetImage failed, FrameType:{0}, exception:{1}.", frameType, ex);
            }

            return null;
        }

        /// <summary>
        /// An unchanged index is skipped unless forced. An index outside 0 to ImageCount - 1 is
        /// ignored silently; with 100 images, 100 is dropped. The index is stored before loading,
        /// so a failed load still moves CurrentFrameIndex. UI work runs synchronously on the main
        /// dispatcher through Invoke.
        /// </summary>
        public int CurrentFrameIndex
        {
            get
            {
                return _currentFrameIndex;
            } 
            set
            {
                if (_currentFrameIndex != value || _forceUpdateCurrentFrameIndex)
                {
                    if (value < 0 || value >= _displayChannel.ImageCount)
                        return;

                    _currentFrameIndex = value;

                    try
                    {
                        var alsarenImage = GetImage(_currentFrameIndex);
                        if (alsarenImage != null)
                        {
                            ServiceManager.MainDispatcher.Invoke(() =>
                            {
                                var alsarenVisual = alsarenImage.Visuals.FirstOrDefault();

                                if (alsarenVisual != null)
                                {
                                    // Mirrors each AlsarenDisplayMode onto the matching
                                    // DisplayModeEnum; any value not listed falls back to Normal.
                                    switch (alsarenVisual.DisplayMode)
                                    {
                                        case AlsarenDisplayMode.Normal:
                                            _displayMode = DisplayModeEnum.Normal;
                                            break;
                                        case AlsarenDisplayMode.UpDown13B:
                                            _displayMode = DisplayModeEnum.UpDown13B;
                                            break;
                                        case AlsarenDisplayMode.UpDownHalfHalf:
                                            _displayMode = DisplayModeEnum.UpDownHalfHalf;
                                            break;
                                        case AlsarenDisplayMode.UpDown23B:
                                            _displayMode = DisplayModeEnum.UpDown23B;
                                            break;
                                        case AlsarenDisplayMode.SideBySideHalfHalf:
                                            _displayMode = DisplayModeEnum.SideBySideHalfHalf;
                                            break;
                                        case AlsarenDisplayMode.SideBySide14BOther:
                                            _displayMode = DisplayModeEnum.SideBySide14BOther;
                                            break;
                                        case AlsarenDisplayMode.FullOther:
                                            _displayMode = DisplayModeEnum.FullOther;
                                            break;
                                        case AlsarenDisplayMode.FullTissue:
                                            _displayMode = DisplayModeEnum.FullTissue;
                                            break;
                                        default:
                                            _displayMode = DisplayModeEnum.Normal;
                                            break;
                                    }                                    
                                }

                                // When the bytes don't decode to a bitmap, the layout size,
                                // _currentImage and Image keep their old values, but the modes
                                // below still receive the new AlsarenImage.
                                var imageSource = BitmapSourceHelper.BytesToBitmapSource(alsarenImage.ImageData, "");

                                if (imageSource != null)
                                {
                                    // The schema's size is set before TryUpdateVisualSize, so the
                                    // scan image layout recalculates this visual using the new
                                    // frame's pixel dimensions.
                                    _layoutSchema.Width = imageSource.PixelWidth;
                                    _layoutSchema.Height = imageSource.PixelHeight;

                                    Manager.ScanImage.LayoutSchema.TryUpdateVisualSize(this);

                                    // The raw bitmap is stored before processing so later
                                    // processor changes start from it.
                                    _currentImage = imageSource;

                                    var imageProcessorManager = ServiceManager.Instance.GetService<IImageProcessorManager>();
                                    if (imageProcessorManager != null)
                                    {
                                        imageSource = imageProcessorManager.Process(imageSource);
                                    }

                                    Image = new StaticReplayImage(imageSource);
                                    // Every working mode is cast to LorvizoMode; SetRecord only
                                    // adds modes built by GetMode, which are expected to be
                                    // LorvizoMode subclasses.
                                    foreach (var mode in WorkingModes)
                                    {
                                        ((LorvizoMode)mode).PixelWidth = imageSource.PixelWidth;
                                        ((LorvizoMode)mode).PixelHeight = imageSource.PixelHeight;
                                    }
                                }

                                // Tissue, Flow and TimeMotion each receive the undecoded
                                // AlsarenImage, not the processed bitmap, so they can read its
                                // visuals and data directly.
                                if (Tissue != null)
                                {
                                    ((LorvizoMode)Tissue).Image = alsarenImage;
                                }

                                if (Flow != null)
                                {
                                    ((LorvizoMode)Flow).Image = alsarenImage;
                                }

                                if (TimeMotion != null)
                                {
                                    ((LorvizoMode)TimeMotion).Image = alsarenImage;
                                }
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        // After a load failure the cine player is paused on the main dispatcher so
                        // playback does not keep stepping into failing frames.
                        Logger.WriteLineError("LorvizoReplayVisual.SetImage failed. {0}", e);
                        ServiceManager.MainDispatcher.Invoke(() =>
                        {
                            CinePlayer.Pause();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// CurrentFrame goes through the property setter, with its range check and frame load. The
        /// customized start and end indices are stored without validation or loading. StartFrame
        /// and EndFrame are ignored because GetImage derives them from the channel.
        /// </summary>
        public void SetFrame(FrameType frameType, int frameIndex)
        {
            switch (frameType)
            {
                case FrameType.CurrentFrame:
                    CurrentFrameIndex = frameIndex;
                    break;
                case FrameType.CustomizedStartFrame:
                    _customizedStartFrameIndex = frameIndex;
                    break;
                case FrameType.CustomizedEndFrame:
                    _customizedEndFrameIndex = frameIndex;
                    break;
                case FrameType.StartFrame:
                case FrameType.EndFrame:
                    break;
            }
        }

        /// <summary>
        /// The flushMemory argument has no effect here; the new state is stored and the
        /// state-change notification is raised.
        /// </summary>
        protected override void ForceChangeState(BaseState newState, bool flushMemory = true)
        {
            _state = newState;
            OnStateChanged();
        }

        public void ChangeState(BaseState visualState)
        {
            ForceChangeState(visualState, true);
        }

        public void CopyRecord(IVisual source, bool lastSeconds, bool copyAdorners = false, double srcCineTime = -1)
        {
        }

        public bool SetRecord(string id, string fileName, IExamInfo exam)
        {
            return false;
        }
        /// <summary>
        /// The flag lets the setter reload the same index. The finally block clears it even when
        /// the setter throws, for example on a null channel in the range check, which the catch
        /// logs.
        /// </summary>
        private void ForceUpdateCurrentFrameIndex(int index)
        {
            _forceUpdateCurrentFrameIndex = true;
            try
            {
                CurrentFrameIndex = index;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"LorvizoReplayVisual ForceUpdateCurrentFrameIndex error:{e}");
            }
            finally
            {
                _forceUpdateCurrentFrameIndex = false;
            }
        }

        public bool SetRecord(string id, string fileName)
        {
            throw new InvalidOperationException("Do not call this method");
        }
        /// <summary>
        /// Builds a ProbeTypeInfo whose Id and Application both come from the application id, with
        /// an empty ApplicationInfos map. It then picks the Lorvizo probe class by the probe type:
        /// Convex, Sector or Linear, otherwise the base LorvizoProbe. Any exception, such as a null
        /// Application, is logged and gives null.
        /// </summary>
        public IProbe GetRdProbe(AlsarenProbe probe)
        {
            try
            {
                var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
                ProbeTypeInfo probeTypeInfo =
                    new ProbeTypeInfo(ApplicationInfoProvider.Instance)
                    {
                        Id = probe.Application.ApplicationId,
                        Name = probe.Name,
                        Application = probe.Application.ApplicationId,
                        ApplicationCategoryName= probe.Application.ApplicationCategoryName,
                        ApplicationInfos = new Dictionary<string, ApplicationInfo>()
                    };
                IProbe rdProbe = null;
                if (probe.Type == AlsarenProbeType.Convex)
                {
                    rdProbe = new LorvizoConvexProbe(probeManager, probeTypeInfo);
                }
                else if (probe.Type == AlsarenProbeType.Sector)
                {
                    rdProbe = new LorvizoSectorProbe(probeManager, probeTypeInfo);
                }
                else if (probe.Type == AlsarenProbeType.Linear)
                {
                    rdProbe = new LorvizoLinearProbe(probeManager, probeTypeInfo);
                }
                else
                {
                    rdProbe = new LorvizoProbe(probeManager, probeTypeInfo);
                }
                rdProbe.Application.OriginalId = probe.Application.ApplicationOriginalId;
                return rdProbe;
            }
            catch (Exception)
            {
                Logger.WriteLineError("LorvizoReplayVisual.GetRdProbe(AlsarenProbe probe) error");
                return null;
            }
            

        }

        /// <summary>
        /// Tissue3D and TissueTM both use Tissue meta, with Tissue3D also passing true. FlowM
        /// shares Flow meta with Flow. Any mode type not listed returns null.
        /// </summary>
        public static IMode GetMode(string modeName, string displayName, AlsarenModeType modeType, IVisual visual)
        {
            if (modeType == AlsarenModeType.Tissue3D)
            {
                return new LorvizoTissue3DMode(modeName, visual,
                    new LorvizoModeMeta(modeName, displayName, MetaModeEnum.Tissue, true));
            }
            else if (modeType == AlsarenModeType.Tissue)
            {
                return new LorvizoTissueMode(modeName, visual, new LorvizoModeMeta(modeName, displayName, MetaModeEnum.Tissue));
            }
            else if (modeType == AlsarenModeType.FlowM)
            {
                return new LorvizoFlowMMode(modeName, visual, new LorvizoModeMeta(modeName, displayName, MetaModeEnum.Flow));
            }
            else if (modeType == AlsarenModeType.Flow)
            {
                return new LorvizoFlowMode(modeName, visual, new LorvizoModeMeta(modeName, displayName, MetaModeEnum.Flow));
            }
            else if (modeType == AlsarenModeType.Doppler)
            {
                return new LorvizoDopplerMode(modeName, visual, new LorvizoModeMeta(modeName, displayName, MetaModeEnum.Doppler));
            }
            else if (modeType == AlsarenModeType.TissueTM)
            {
                return new LorvizoTissueTimeMotionMode(modeName, visual, new LorvizoModeMeta(modeName, displayName, MetaModeEnum.Tissue));
            }

            return null;
        }

        /// <summary>
        /// Returns an empty list for a null visual. The list keeps the null entries that GetMode
        /// returns for unsupported types, in the visual's mode order.
        /// </summary>
        private IList<IMode> GetModes(AlsarenVisual alsarenVisual)
        {
            var modes = new List<IMode>();

            if (alsarenVisual != null)
            {
                foreach (AlsarenMode alsarenMode in alsarenVisual.Modes)
                {
                    var mode = GetMode(alsarenMode.Name, alsarenMode.DisplayName, alsarenMode.Type, this);
                    modes.Add(mode);
                }
            }

            return modes;
        }

        /// <summary>
        /// Order matters here. Release clears the previous record's modes first. The channel is
        /// stored before GetRdProbe and PlayFrame use it, and the frame indices are set before the
        /// start frame loads. Any exception is logged and returns false, which can leave the visual
        /// partly set up.
        /// </summary>
        public bool SetRecord(IDisplayChannel displayChannel, int startframeIndex, int endFrameIndex, AlsarenVisual alsarenVisual)
        {
            try
            {
                Release();

                ClipImageId = null;
                ImageFilePath = null;
                ImageFirstRunTimestamp = DateTime.Now;

                _displayChannel = displayChannel;

                var probe = _displayChannel.AlsarenProbe;
                _probe = GetRdProbe(probe);
                OnProbeChanged(true);
                AllowMeasure = true;
                _currentFrameIndex = startframeIndex;
                _customizedStartFrameIndex = startframeIndex;
                _customizedEndFrameIndex = endFrameIndex;

                var modes = GetModes(alsarenVisual);

                using (AvailableModes.LockOnCollectionChanged())
                {
                    foreach (var mode in modes)
                    {
                        if (mode != null)
                        {
                            AvailableModes.Add(mode);
                        }
                    }
                }

                using (WorkingModes.LockOnCollectionChanged())
                {
                    foreach (var mode in modes)
                    {
                        if (mode != null)
                        {
                            WorkingModes.Add(mode);
                        }
                    }

                    // When the current active mode is FlowM, a tissue time-motion mode is
                    // preferred; otherwise the first working mode becomes active, or null if none
                    // were created.
                    if (ActiveMode is IFlowM)
                    {
                        ActiveMode = WorkingModes.FirstOrDefault(x => x is ITissueTimeMotion);
                    }
                    else
                    {
                        ActiveMode = WorkingModes.FirstOrDefault();
                    }

                    if (ActiveMode != null && !ActiveMode.Active)
                    {
                        ActiveMode.Active = true;
                    }
                 }

                ((LorvizoCinePlayer)CinePlayer).FrameRate = probe.FrameRate > 0 ? probe.FrameRate : 10;

                // The start frame is loaded before AllowMeasure is computed, because that check
                // reads the Image that loading assigns to the active LorvizoMode.
                PlayFrame(startframeIndex);

                var lorvizoMode = ActiveMode as LorvizoMode;
                var visual2d = alsarenVisual as Alsaren2DVisual;
                if (visual2d != null)
                {
                    var physicalCoordinates = visual2d.PhysicalCoordinates;
                    // Is true only for exactly three coordinates keyed Tissue, ElectronicLener and
                    // ElasticBox; such a record turns measuring off.
                    var isTViewserLinear = physicalCoordinates.Count == 3
                                           && physicalCoordinates.Any(x => x.Key == AlsarenVisualAreaType.Tissue)
                                           && physicalCoordinates.Any(x => x.Key == AlsarenVisualAreaType.ElectronicLener)
                                           && physicalCoordinates.Any(x => x.Key == AlsarenVisualAreaType.ElasticBox);

                    // Measuring stays allowed only when the active mode has an image with exactly
                    // one visual and the layout is not that three-area case. A visual that is not
                    // 2D keeps the true set earlier.
                    AllowMeasure = lorvizoMode != null
                                   && lorvizoMode.Image != null
                                   && lorvizoMode.Image.Visuals.Count == 1
                                   && isTViewserLinear == false;
                }

                // The cine player is reset after the start frame is shown, and Replayed is raised
                // only on success.
                CinePlayer.Reset();
                OnReplayed();

                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("LorvizoReplayVisual.SetRecord failed. {0}", e);
                return false;
            }
        }

        /// <summary>
        /// Forces a reload of frame 0 only when the channel holds at least one image.
        /// </summary>
        private void PlayFirstFrame()
        {
            if (_displayChannel.ImageCount > 0)
            {
                ForceUpdateCurrentFrameIndex(0);
            }
        }

        /// <summary>
        /// Negative indices pass this check, but the CurrentFrameIndex setter then ignores them.
        /// </summary>
        private void PlayFrame(int frameIndex)
        {
            if (_displayChannel.ImageCount > 0 && frameIndex < _displayChannel.ImageCount)
            {
                ForceUpdateCurrentFrameIndex(frameIndex);
            }
        }

        /// <summary>
        /// Each working mode is emptied, hidden, deactivated and disposed before the lists are
        /// cleared. Setting Image to null raises ImageChanged before Released. The channel and
        /// frame indices are kept until the next SetRecord overwrites them.
        /// </summary>
        public void Release()
        {
            OnPreRelease();
            ((LorvizoCinePlayer)CinePlayer).ResetState();

            ClipImageId = null;
            ImageFilePath = null;

            foreach (var mode in WorkingModes)
            {
                ((LorvizoMode)mode).Image = null;
                mode.Visible = false;
                mode.Active = false;
                ((LorvizoMode)mode).Dispose();
            }

            WorkingModes.Clear();
            AvailableModes.Clear();
            Adorners.Clear();

            Image = null;

            OnReleased();
        }

        /// <summary>
        /// Tissue and Flow requests both get the first LorvizoTissueArea. TimeMotion and Doppler
        /// share the LorvizoTimeMotionArea, and any other area type gives null.
        /// </summary>
        public IVisualArea GetVisualArea(VisualAreaTypeEnum areaType)
        {
            if (areaType == VisualAreaTypeEnum.Tissue)
            {
                return VisualAreas.FirstOrDefault(x => x is LorvizoTissueArea);
            }
            else if (areaType == VisualAreaTypeEnum.Flow)
            {
                return VisualAreas.FirstOrDefault(x => x is LorvizoTissueArea);
            }
            else if (areaType == VisualAreaTypeEnum.TimeMotion || areaType == VisualAreaTypeEnum.Doppler)
            {
                return VisualAreas.FirstOrDefault(x => x is LorvizoTimeMotionArea);
            }

            return null;
        }

        #endregion

        #region event

        protected virtual void OnImageChanged()
        {
            ImageChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only forwards to RaiseActiveChanged.
        /// </summary>
        protected override void OnActiveChanged()
        {
            RaiseActiveChanged();
        }

        #endregion

        /// <summary>
        /// The explicit IReplayVisual implementation forwards to the inherited UpdateAssociateExam.
        /// </summary>
        void IReplayVisual.UpdateAssociateExam(ExamToken exam)
        {
            UpdateAssociateExam(exam);
        }
    }
}
