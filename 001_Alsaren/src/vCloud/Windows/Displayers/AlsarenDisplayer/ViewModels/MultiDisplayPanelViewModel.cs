using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels;
using Command = Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.ButtonCommand;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Storage;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Common.Vid2.Visuals;
using Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis;
using RtpAIRectType = Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.AILabelEnum;
using MessageBoxButtonEnum = Alsaren.vCloud.Common.Client.Shared.Common.Enums.MessageBoxButtonEnum;
using Alsaren.vCloud.Push.Configuration;
using Alsaren.vCloud.Upgrade;
using Alsaren.vCloud.RTC;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Probes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals;
using vCloud.Windows.Displayers.AlsarenDisplayer.Services;
using vCloud.Windows.Displayers.AlsarenDisplayer.Services.ImageProcessors;
using vCloud.Windows.Displayers.AlsarenDisplayer.Utilities;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Replay;
using Alsaren.Modules.ClipboardModule.View.CineReplay;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
// using Alsaren.Core; // no version holds this namespace

// using Alsaren.Utilities.Collection; // no version holds this namespace
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
// using Alsaren.IUS.Common.Client.ViewModels.Shared; // no version holds this namespace
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
// using Alsaren.Models.Base.Probes; // no version holds this namespace
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.SequenceModule;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels
{
    /// <summary>
    /// Owns a fixed list of displayer tiles built once in the constructor; paging never creates
    /// tiles, it only reassigns frame ranges to them, closes them or hides them.
    /// </summary>
    public class MultiDisplayPanelViewModel : ActivableViewModel
    {
        /// <summary>
        /// Number of tiles shown per page: MaxPageSize in the grid and 1 in full screen, switched
        /// by OnIsFullScreenChanged. It is also the divisor in PageCount.
        /// </summary>
        private int _pageSize = MaxPageSize;

        /// <summary>
        /// Number of tiles built by the constructor and the modulus used to map a full-screen page
        /// onto a tile index, so it must never exceed Displayers.Count.
        /// </summary>
        internal static int MaxPageSize = 6;

        private readonly IMeasureService _measureService;
        private readonly IProbeManager _probeManager;
        private readonly IDisplayChannelManager _displayChannelManager;
        private readonly IAccountManager _accountManager;
        private readonly IvCloudClientManager _vCloudClientManager;
        private readonly IExamRecordManager _examRecordManager;
        private readonly ILorvizo _lorvizo;
        private ImageDisplayerViewModel _activeDisplayer;
        private readonly ISystemManager _systemManager;
        private readonly IExamDataManager _examDataManager;

        protected IUIManager UiManager { get; }
        public IList<ImageDisplayerViewModel> Displayers { get; private set; }

        /// <summary>
        /// The tile currently driving playback, menus and AI drawing. Changes run
        /// OnActiveDiasplayerChanging on the old tile before the field is replaced and
        /// OnActiveDiasplayerChanged on the new one afterwards; assigning the same tile does
        /// nothing.
        /// </summary>
        public ImageDisplayerViewModel ActiveDisplayer
        {
            get => _activeDisplayer;
            private set
            {
                if (_activeDisplayer != value)
                {
                    OnActiveDiasplayerChanging();
                    _activeDisplayer = value;
                    OnActiveDiasplayerChanged();
                    RaisePropertyChanged(() => ActiveDisplayer);
                }
            }
        }

        public Command SelectChangeCommand { get; private set; }
        public MenusViewModel Menus { get; private set; }
        public ButtonCommand ClearAllCommand { get; private set; }
        public ButtonCommand SaveCommand { get; private set; }
        public Command MouseWheelCommand { get; private set; }

        public ButtonCommand NextPageCommand { get; private set; }

        public ButtonCommand PreviousPageCommand { get; private set; }

        public ButtonCommand ShareCommand { get; private set; }

        public ButtonCommand OutLineCommand { get; private set; }

        public ButtonCommand HideAIMarkersCommand { get; private set; }

        public ButtonCommand QCScoreCommand { get; set; }

        public CinePlayerViewModel CinePlayer { get; private set; }
        public CineProgressbarViewModel CineProgressbar { get; private set; }

        private Thread _downloadThread;
        private readonly ManualResetEvent _downloadStopEvent;
        /// <summary>
        /// Compared with the cine player's current frame in OnCurrentFrameChanged to decide whether
        /// to pause and show the buffer panel; DetachUI resets it to 0, which switches that check
        /// off.
        /// </summary>
        private int _currentImageIndex;
        /// <summary>
        /// Length per pixel of the current exam, taken from frame 0 by GetCurrentImagePixelLength
        /// and passed to AI rectangle drawing; the fallback is 0.1.
        /// </summary>
        private double _currentImagePixelLength;
        /// <summary>
        /// Frames per second used for paging and buffering; OnDisplayChannelChanged takes it from
        /// the channel's probe and falls back to 10 when there is no probe or its rate truncates to
        /// 0.
        /// </summary>
        private int _frameRate;
        private string _debugBlockSize;

        #region Paging support

        /// <summary>
        /// Pages needed for CineCount items at _pageSize per page, rounded up: 7 items at 6 per
        /// page give 6 remainder 1, so 1 + 1 = 2 pages; 6 items give exactly 1; 0 items give 0.
        /// </summary>
        public int PageCount
        {
            get
            {
                if (CineCount % _pageSize != 0)
                {
                    return (CineCount / _pageSize) + 1;
                }
                return CineCount / _pageSize;
            }
        }

        /// <summary>
        /// Zero-based page shown to the user. In full screen it counts single tiles across the
        /// whole exam, in the grid it counts groups of _pageSize tiles, and OnIsFullScreenChanged
        /// converts between the two.
        /// </summary>
        private int _pageIndex;

        /// <summary>
        /// Changing the count also announces PageCount, because PageCount is computed from it. The
        /// value is set to at least 1 when a channel with images arrives and back to 0 by DetachUI.
        /// </summary>
        public int CineCount
        {
            get => _cineCount;
            private set
            {
                if (_cineCount != value)
                {
                    _cineCount = value;
                    RaisePropertyChanged(() => CineCount);
                    RaisePropertyChanged(() => PageCount);
                }
            }
        }

        /// <summary>
        /// One-based page number for display, derived from _pageIndex.
        /// </summary>
        public int CurrentPage => _pageIndex + 1;

        /// <summary>
        /// Setter raises only CurrentPage; callers that also change page geometry, such as
        /// OnIsFullScreenChanged, raise PageCount themselves.
        /// </summary>
        private int PageIndex
        {
            get => _pageIndex;
            set
            {
                if (_pageIndex != value)
                {
                    _pageIndex = value;
                    RaisePropertyChanged(() => CurrentPage);
                }
            }
        }

        private int _cineCount;
        /// <summary>
        /// Visual of the active tile whose cine player drives OnCurrentFrameChanged; set through
        /// ActiveVisual so the frame subscription follows it.
        /// </summary>
        private IVisual _activeVisual;
        private bool _isFullScreen;
        /// <summary>
        /// Frames assigned to one tile, set to three times _frameRate: at the fallback rate of 10 a
        /// tile covers 30 frames, so frames 0..29 go to tile 0 and frames 30..59 to tile 1.
        /// </summary>
        private int _pageFrameSize;
        /// <summary>
        /// Image count of the current channel captured when it is attached; paging, playback
        /// visibility and AI jumps do nothing while it is 0.
        /// </summary>
        private int _imageCount;
        /// <summary>
        /// Last frame index seen or assumed as a starting point, used by OnCurrentFrameChanged to
        /// tell forward movement from backward movement and wrap-around; several tile switches
        /// reset it to the new tile's StartFrameIndex.
        /// </summary>
        private int _previousFrameIndex;
        /// <summary>
        /// Added to indexes in the paging bound checks in OnPageIndexChanged;
        /// OnDisplayChannelChanged sets it to 0 for each new channel.
        /// </summary>
        private int _deltaFrames;
        /// <summary>
        /// Id of the last exam data loaded; a different id, compared case-insensitively, makes
        /// OnDisplayChannelChanged reset paging and full-screen state. DetachUI empties it so the
        /// next channel always counts as new.
        /// </summary>
        private string _previousTerminaDataId;
        private bool? _previousAutoDivide;


        public string DebugBlockSize
        {
            get => _debugBlockSize;
            set
            {
                if (_debugBlockSize != value)
                {
                    _debugBlockSize = value;
                    RaisePropertyChanged(() => DebugBlockSize);
                }
            }
        }

        /// <summary>
        /// Moves the CurrentFrameChanged subscription from the old visual's cine player to the new
        /// one, so only the active visual drives frame handling and no stale player keeps calling
        /// in.
        /// </summary>
        private IVisual ActiveVisual
        {
            get => _activeVisual;
            set
            {
                // Unsubscribing first keeps the old player from firing OnCurrentFrameChanged after
                // it stopped being active; a null old visual or player is skipped.
                if (_activeVisual != null)
                {
                    var cinePlayer = _activeVisual.CinePlayer;
                    if (cinePlayer != null)
                    {
                        cinePlayer.CurrentFrameChanged -= OnCurrentFrameChanged;
                    }
                }

                _activeVisual = value;
                if (_activeVisual != null)
                {
                    // Comments belong to the visual, so the comment menu reloads whenever a
                    // non-null visual becomes active; this needs Menus to exist already.
                    Menus.CommentMenu.ReloadComments();

                    var cinePlayer = _activeVisual.CinePlayer;
                    if (cinePlayer != null)
                    {
                        cinePlayer.CurrentFrameChanged += OnCurrentFrameChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Parameters read once in the constructor from the system manager: auto-play on tile
        /// change, the play mode string parsed on every frame, and the AI diagnosis switch.
        /// </summary>
        private readonly Alsaren.IUS.Common.ConfigModel.Parameters.BoolParameter _autoPlayCine;
        private readonly EnumStringParameter _cinePlayMode;
        private readonly BoolParameter _aiDiagnosis;

        #endregion

        private IDisplayChannel _displayChannel;

        private bool _isShareCommandVisible;

        private bool _hasAI;

        private bool HasAIFeature;

        /// <summary>
        /// Shown only when the client configuration reported a cloud version at construction and
        /// the panel itself is visible.
        /// </summary>
        public bool IsShareCommandVisible => _isShareCommandVisible && IsVisible;

        /// <summary>
        /// Whether the current AI result holds a reportable lesion according to
        /// ContainsValidLesion; pause and non-manual playback copy it into HideAIMarkersCommand
        /// visibility.
        /// </summary>
        private bool _isShowOutLineCommandVisible;

        /// <summary>
        /// Setting a new value runs OnIsFullScreenChanged, which switches _pageSize between 1 and
        /// MaxPageSize and converts PageIndex between tile pages and grid pages.
        /// </summary>
        public bool IsFullScreen
        {
            get => _isFullScreen;
            set
            {
                if (_isFullScreen != value)
                {
                    _isFullScreen = value;
                    RaisePropertyChanged(() => IsFullScreen);
                    OnIsFullScreenChanged();
                }
            }
        }

        /// <summary>
        /// Frame index of a pending AI jump, or -1 when none is pending. UpdateAIIndexes stores it
        /// and SkipToAI consumes it once a matching channel has loaded.
        /// </summary>
        private int _aiIndex = -1;

        private ISequenceManager _sequenceManager;
        private QCScrorePageViewModel _qCScrorePageViewModel;

        /// <summary>
        /// Collects managers and parameters, builds commands and the fixed tile list, then
        /// subscribes to cine player, sequence and exam record events. Tiles and the first visual
        /// must exist before Menus and the cine view models, and channel events are hooked only
        /// later, in OnIsActiveChanged.
        /// </summary>
        public MultiDisplayPanelViewModel()
        {
            // The QC score page starts hidden; it becomes visible only through OnClickQCScore.
            ScrorePageViewModel = new QCScrorePageViewModel();
            ScrorePageViewModel.IsVisible = false;
            UiManager = AppManager.Instance.GetManager<IUIManager>();
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
            _displayChannelManager = AppManager.Instance.GetManager<IDisplayChannelManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            _vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();
            _examDataManager = AppManager.Instance.GetManager<IExamDataManager>();
            _autoPlayCine = _systemManager.GetParameter<BoolParameter>("AutoPlayCine");
            _cinePlayMode = _systemManager.GetParameter<EnumStringParameter>("CinePlayMode");
            _aiDiagnosis = _systemManager.GetParameter<BoolParameter>("AIDiagnosis");
            // AI is available only when the parameter exists, the account has AI diagnosis and the
            // parameter is on.
            if (_aiDiagnosis != null)
            {
                _hasAI = _accountManager.HasAIDiagnosis && _aiDiagnosis.Value;
            }
            MouseDoubleClick = new ButtonCommand(ExecuteMouseDoubleClick, nameof(MouseDoubleClick));
            _probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            _measureService = ServiceManager.Instance.GetService<IMeasureService>();
            _downloadStopEvent = new ManualResetEvent(false);
            Alsaren.Modules.MeasureModule.View.MeasureSettingVM.Instance.Initialize();

            // Clear-all starts hidden and becomes visible through OnEntriesCollectionChanged once
            // the sequence manager holds entries.
            ClearAllCommand = new ButtonCommand(ExecuteClearAllCommand, "UndoAll")
            {
                IsVisible = false
            };
            SaveCommand = new ButtonCommand(ExecuteSaveCommand, "Save");
            MouseWheelCommand = new ButtonCommand(OnMouseWheelCommandExecute, "MouseWheel");
            SelectChangeCommand = new ButtonCommand(OnSelectChangeCommandExecuted, "SelectItem");
            NextPageCommand = new ButtonCommand(OnNextPageCommand, "NextPage");
            PreviousPageCommand = new ButtonCommand(OnPreviousPageCommand, "PreviousPage");
            ShareCommand = new ButtonCommand(OnShareCommand, "Share");
            OutLineCommand = new ButtonCommand(OnOutLine, "OutLine") { IsVisible = false };
            HideAIMarkersCommand = new ButtonCommand(OnHideAIMarkers, "HideAIMarkers") { IsVisible = false };
            // Accounts with a QualityControl feature get a visible button labelled QCScore; other
            // accounts get the same handler under the QualityControlleInfo label, and the exam
            // record manager events can later relabel or hide it.
            if (_accountManager.Features.FirstOrDefault(x => x.Name == "QualityControl") != null)
            {
                QCScoreCommand = new ButtonCommand(OnClickQCScore, "QCScore") { IsVisible = true };
            }
            else
            {
                QCScoreCommand = new ButtonCommand(OnClickQCScore, "QualityControlleInfo");
            }
            _isShareCommandVisible = AppManager.Instance.GetManager<IClientConfigurationManager>().IsCloudVersion;
            // The probe manager must be a LorvizoProbeManager, since the tiles and the initial
            // visual need it; any other type makes this cast throw InvalidCastException.
            var lorvizoProbeManager = (LorvizoProbeManager)_probeManager;

            var displayerList = new List<ImageDisplayerViewModel>();
            // Builds one tile per grid slot, with the slot number as its index; _pageSize equals
            // MaxPageSize at this point, so six tiles exist.
            for (var i = 0; i < _pageSize; ++i)
            {
                displayerList.Add(new ImageDisplayerViewModel(i, lorvizoProbeManager));
            }

            // Assigned to the field, not the property, because the setter calls Menus.CommentMenu
            // and Menus is only created below; this also means the first visual is not yet
            // subscribed to frame changes.
            _activeVisual = lorvizoProbeManager.ScanImage.CurrentVisuals[ReferenceAreaEnum.A];

            // Exposed read-only so that tile positions stay fixed; several handlers turn a tile's
            // list position into frame ranges.
            Displayers = displayerList.AsReadOnly();
            Menus = new MenusViewModel(this);
            CinePlayer = new CinePlayerViewModel();
            CinePlayer.PlayCommandExecuting += OnPlayCommandExecuting;
            CinePlayer.PauseCommandExecuting += OnPauseCommandExecuting;
            CinePlayer.PlayCompletedExecuting += OnPlayCompletedExecuting;
            CineProgressbar = new CineProgressbarViewModel();
            _sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
            // These subscriptions live as long as the panel, unlike the channel manager events,
            // which OnIsActiveChanged attaches and detaches.
            _sequenceManager.EntriesCollectinChanged += OnEntriesCollectionChanged;
            _examRecordManager.OnChangeQCScoreCommandDiscriptionHandler += _examRecordManager_OnChangeQCScoreCommandDiscriptionHandler;
            _examRecordManager.OnIfShowQCScoreCommandChangedHandler += _examRecordManager_OnIfShowQCScoreCommandChangedHandler;
        }

        
        /// <summary>
        /// The exam record manager passes the new visibility as a boxed bool in sender; any other
        /// sender makes the cast throw.
        /// </summary>
        private void _examRecordManager_OnIfShowQCScoreCommandChangedHandler(object sender, EventArgs e)
        {
            QCScoreCommand.IsVisible = (bool)sender;
        }

        /// <summary>
        /// Sender carries a boxed bool choosing the label: true gives QCScore, false gives
        /// QualityControlleInfo. The change is announced through this class's own PropertyChanged
        /// event.
        /// </summary>
        private void _examRecordManager_OnChangeQCScoreCommandDiscriptionHandler(object sender, EventArgs e)
        {
            if ((bool)sender) {
                QCScoreCommand.Description = "QCScore";
                OnPropertyChanged(() => QCScoreCommand);
            }
            else
            {
                QCScoreCommand.Description = "QualityControlleInfo";
                OnPropertyChanged(() => QCScoreCommand);
            }
            
        }

        /// <summary>
        /// Loads QC records for the current channel and chooses between a read-only view and an
        /// editable one. Users without the feature or permission see the page only when records
        /// exist, with the text box collapsed. Other users always see the page, with the text box
        /// shown only while no record exists.
        /// </summary>
        private async void OnClickQCScore(object obj)
        {
            // Stops the opinion text from being loaded into the text box while the QC page is
            // open.
            AppManager.Instance.GetManager<IvCloudClientManager>().Lorvizo.LoadOpinionIntoTextbox = false;
            // Nothing happens without a channel, since the QC page is initialised from it.
            if (DisplayChannel != null)
            {
                var currentAccountDetail = _accountManager.CurrentAccountDetail;
                ScrorePageViewModel.Initialize(DisplayChannel);
                ScrorePageViewModel.refreshQCList();
                // 用户不具有QualityControl功能，显示查看QC权限可以显示质控详情
                if (currentAccountDetail.Features.FirstOrDefault(x => x.Name == "QualityControl") == null || _accountManager.ifHasQCPermission == false)
                {
                    ScrorePageViewModel.IfShowTextBox = "Collapsed";
                    if (ScrorePageViewModel.QCRecords.Count > 0)
                    {
                        ScrorePageViewModel.IsVisible = true;
                    }
                    else
                    {
                        ScrorePageViewModel.IsVisible = false;
                    }
                }
                else
                {
                    ScrorePageViewModel.IsVisible = true;
                    if (ScrorePageViewModel.QCRecords.Count > 0)
                    {
                        ScrorePageViewModel.IfShowTextBox = "Collapsed";
                    }
                    else
                    {
                        ScrorePageViewModel.IfShowTextBox = "Visible";
                    }
                }
            }
        }

        /// <summary>
        /// Flips the button label between HideAIMarkers and ShowAIMarkers and sets the tile's
        /// IsHideAI to the opposite of the label's value before the flip, then redraws the outline
        /// on the UI thread.
        /// </summary>
        private void OnHideAIMarkers(object obj)
        {
            try
            {
                var isHide = HideAIMarkersCommand.Description.Equals("HideAIMarkers");
                HideAIMarkersCommand.Description = isHide ? "ShowAIMarkers" : "HideAIMarkers";
                try
                {
                    if (ActiveDisplayer != null)
                    {
                        MainDispatcherInvoke(() =>
                        {
                            ActiveDisplayer.IsHideAI = !isHide;
                            ActiveDisplayer.ChangeOutLine();
                        });
                    }
                }
                catch (Exception ex)
                {
                    Alsaren.IUS.Common.Log.Logger.WriteLineError($"OutLine error:{ex}");
                }
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"HideAIMarkers error:{ex}");
            }
        }

        /// <summary>
        /// The sequence manager may raise this from another thread, so the visibility change is
        /// marshalled to the main dispatcher; clear-all shows only while entries exist.
        /// </summary>
        private void OnEntriesCollectionChanged(object sender, Alsaren.Infrastructure.Collections.CollectionChangedArgs<Alsaren.Models.Base.Visuals.IAdornerEntry> e)
        {
            AppManager.Instance.GetManager<Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.IPlatformManager>().MainDispatcher.Invoke(() =>
            {
                ClearAllCommand.IsVisible = _sequenceManager.Entries.Count > 0;
            });
        }

        /// <summary>
        /// When playback finishes and the measure menu is active, measurement is switched back on,
        /// matching what pausing does.
        /// </summary>
        private void OnPlayCompletedExecuting(object sender, EventArgs e)
        {
            if (!_measureService.IsMeasureRunning && Menus.MeasureMenu.IsActive)
            {
                _measureService.IsMeasureRunning = true;
            }
        }

        private void ExecuteMouseDoubleClick(object o)
        {
        }

        /// <summary>
        /// Jumps playback to an AI frame for a given exam. The index is stored first, so if the
        /// exam is not showing yet or playback is not ready, it stays pending and
        /// OnDisplayChannelChanged applies it through SkipToAI. On an immediate jump the pending
        /// index is cleared to -1.
        /// </summary>
        public void UpdateAIIndexes(int aiIndex, string examDataId)
        {
            try
            {
                // An empty exam id ends the call before anything is stored; a negative index is
                // ignored as well.
                if (string.IsNullOrEmpty(examDataId))
                {
                    return;
                }
                if (CinePlayer != null && aiIndex >= 0)
                {
                    _aiIndex = aiIndex;
                    var displayChannel = _displayChannelManager.CurrentDisplayChannel;
                    if (displayChannel?.ExamData == null)
                    {
                        return;
                    }
                    if (displayChannel.ExamData.Id == examDataId)
                    {
                        // Jumping needs loaded images, a visible player with an active visual, and
                        // AI enabled for both the account and the parameter.
                        if (_imageCount > 0 && CinePlayer.IsVisible && CinePlayer.ActiveVisual != null && _accountManager.HasAIDiagnosis && _aiDiagnosis.Value)
                        {
                            CheckOutLineButton(aiIndex);
                            MainDispatcherInvoke(() => CinePlayer.SkipToImage(aiIndex));
                            _aiIndex = -1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError("Update AI Index Fail," + ex);
            }
        }

        /// <summary>
        /// Updates _isShowOutLineCommandVisible from the AI result recorded for the given frame;
        /// when no result exists for that frame, the previous value is kept.
        /// </summary>
        private void CheckOutLineButton(int aiIndex)
        {
            var displayChannel = _displayChannelManager.CurrentDisplayChannel;
            if (displayChannel?.ExamData != null && displayChannel.ExamData.AIDiagResults != null)
            {
                var aiResut = displayChannel.ExamData.AIDiagResults.FirstOrDefault(a => a.Index == aiIndex);
                if (aiResut != null)
                {
                    _isShowOutLineCommandVisible = ContainsValidLesion(aiResut);
                }
            }
            return;
        }

        /// <summary>
        /// Channel and download events are handled only while the panel is active, so an inactive
        /// panel neither loads channels nor reports progress.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            if (IsActive)
            {
                _displayChannelManager.CurrentDisplayChannelChanged += OnCurrentDisplayChannelChanged;
                _displayChannelManager.DownloadProgressChanged += OnCurrentDownloadProgressChanged;
            }
            else
            {
                _displayChannelManager.CurrentDisplayChannelChanged -= OnCurrentDisplayChannelChanged;
                _displayChannelManager.DownloadProgressChanged -= OnCurrentDownloadProgressChanged;
            }
        }

        /// <summary>
        /// Applies the pending AI jump after a channel has loaded and then clears it. It runs only
        /// when images exist, the player is visible and AI is enabled; otherwise _aiIndex stays
        /// pending.
        /// </summary>
        private void SkipToAI()
        {
            try
            {
                if (_imageCount > 0 && CinePlayer != null && CinePlayer.IsVisible && _accountManager.HasAIDiagnosis && _aiDiagnosis.Value)
                {
                    MainDispatcherInvoke(() =>
                    {
                        CheckOutLineButton(_aiIndex);
                        CinePlayer.SkipToImage(_aiIndex);
                        _aiIndex = -1;
                    });
                }
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError("Skip to AI Fail," + ex);
            }
        }

        /// <summary>
        /// Reassigns frame ranges to tiles for the current page and asks the channel to download
        /// the boundary frames. In full screen one tile, chosen by PageIndex modulo MaxPageSize,
        /// loads its range directly and becomes active. In the grid each tile waits for its start
        /// frame, and OnImageAchieved loads it later.
        /// </summary>
        private void OnPageIndexChanged(bool clearActiveDisplayerState = true)
        {
            try
            {
                if (_imageCount > 0)
                {
                    MainDispatcherInvoke(UpdatePageCommandButtonVisibility);
                    if (IsFullScreen)
                    {
                        var displayChannel = _displayChannelManager.CurrentDisplayChannel;
                        // Example at 20 fps (60 frames per tile) with 500 images: page 7 covers
                        // 420..479 on Displayers[1]; page 8 starts at 480 and ends at 539, and
                        // since 539 >= 499 the end is clamped to 499.
                        var startIndex = PageIndex * _pageFrameSize;
                        var endIndex = startIndex + _pageFrameSize - 1;
                        if (endIndex + _deltaFrames >= _imageCount - 1)
                        {
                            endIndex = _imageCount - 1;
                        }
                        if (displayChannel != null)
                        {
                            // Pages rotate through the tiles, so page 6 reuses tile 0; full screen
                            // shows only the active tile, so reusing one tile is enough.
                            var displayer = Displayers[PageIndex % MaxPageSize];
                            displayer.LoadDataByChannel(displayChannel, startIndex, endIndex, true);
                            MainDispatcherInvoke(() => ActiveDisplayer = displayer);
                        }
                    }
                    else
                    {
                        // Clearing the active tile here lets the caller pick a new one.
                        // LoadDataByChannel passes false to keep the tile OnDisplayChannelChanged
                        // is about to set.
                        if (clearActiveDisplayerState)
                        {
                            MainDispatcherInvoke(() => ActiveDisplayer = null);
                        }
                        var displayChannel = _displayChannelManager.CurrentDisplayChannel;
                        if (displayChannel != null)
                        {
                            List<int> images = new List<int>();
                            for (var i = 0; i < _pageSize; ++i)
                            {
                                // Grid start frame is tile offset plus page offset: at 60 frames
                                // per tile and 6 tiles, page 1 tile 2 starts at 2*60 + 1*60*6 =
                                // 480 and ends at 539.
                                var startIndex = i * _pageFrameSize + _pageIndex * _pageFrameSize * _pageSize;
                                if (startIndex + _deltaFrames >= _imageCount)
                                {
                                    // Tiles whose range starts past the last image are closed.
                                    // Invoke is synchronous, so the closure reads i before the
                                    // loop advances.
                                    MainDispatcherInvoke(() => Displayers[i].Close());
                                }
                                else
                                {
                                    var endIndex = startIndex + _pageFrameSize - 1;
                                    if (endIndex + _deltaFrames >= _imageCount - 1)
                                    {
                                        endIndex = _imageCount - 1;
                                    }
                                    // The tile only records its range here; its content is loaded
                                    // when ImageAchieved reports this start frame.
                                    Displayers[i].WaitingForImageAchieved(startIndex, endIndex);
                                    images.Add(startIndex);
                                    images.Add(endIndex);
                                }
                            }
                            // The channel's last image is always added to the request, so the end
                            // of the exam is downloaded even when no tile on this page reaches it.
                            int lastImageIndex = displayChannel.ImageCount - 1;
                            if (!images.Contains(lastImageIndex))
                            {
                                images.Add(lastImageIndex);
                            }
                            if (images.Count > 0)
                            {
                                displayChannel.DownloadImageDatas(images);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError($" Download images error{ex}");
            }
        }

        /// <summary>
        /// Forwards channel download progress to the cine player's progress display.
        /// </summary>
        private void OnCurrentDownloadProgressChanged(object sender, double e)
        {
            SetProgress(e);
        }

        /// <summary>
        /// Entry point for a new current channel: hides the QC page, shows menus and save only when
        /// the exam data is flagged as own-format image, then assigns DisplayChannel. Menu
        /// visibility is left unchanged when the channel is null.
        /// </summary>
        private void OnCurrentDisplayChannelChanged(object sender, EventArgs eventArgs)
        {
            ScrorePageViewModel.IsVisible = false;
            var displayChannel = _displayChannelManager.CurrentDisplayChannel;
            if (displayChannel != null)
            {
                var isAlsarenImage = displayChannel.ExamData?.IsAlsarenImage == true;
                ServiceManager.MainDispatcher.Invoke(() =>
                {
                    Menus.IsVisible = isAlsarenImage;
                    SaveCommand.IsVisible = (isAlsarenImage);
                });
            }
            DisplayChannel = displayChannel;
        }

        /// <summary>
        /// Detaches the old channel's ImageAchieved handler and finishes closing it on a background
        /// task. The channel is captured before the field changes, so the task works on the old
        /// channel.
        /// </summary>
        private void OnDisplayChannelChanging()
        {
            if (_displayChannel != null)
            {
                _displayChannel.ImageAchieved -= OnImageAchieved;
                var displayChannel = DisplayChannel;
                Task.Factory.StartNew(() => CloseDisplayChannel(displayChannel));

            }
        }

        /// <summary>
        /// Sets up a newly assigned channel that has images. It derives frame rate and frames per
        /// tile and resets paging when the exam differs. It then loads tile ranges, measures pixel
        /// length, resets image processors, activates the first tile, starts playback if enabled
        /// and applies a pending AI jump. A null or empty channel detaches the UI instead. QC state
        /// is refreshed in both cases.
        /// </summary>
        private void OnDisplayChannelChanged()
        {
            if (_displayChannel != null && _displayChannel.ImageCount > 0)
            {
                HideAIMarkersCommand.IsVisible = false;
                // Subscribed before tiles start waiting for images, so no ImageAchieved for this
                // channel is missed.
                _displayChannel.ImageAchieved += OnImageAchieved;
                _deltaFrames = 0;
                AlsarenProbe alsarenProbe = _displayChannel.AlsarenProbe;
                _frameRate = alsarenProbe == null ? 10 : (int)alsarenProbe.FrameRate;
                if (_frameRate == 0)
                    _frameRate = 10;
                _imageCount = _displayChannel.ImageCount;
                _pageFrameSize = 3 * _frameRate;
                Menus.ClickRightImageToPlayShow = false;
                // A channel with images always counts as at least one cine, which keeps PageCount
                // at 1 or more.
                if (CineCount <= 0)
                {
                    CineCount = 1;
                }
                var newTerminalData = false;

                IImageProcessorManager imageProcessorManager;
                if ((_displayChannel != null) && (_displayChannel.ExamData != null))
                {
                    var terminalData = DisplayChannel.ExamData;
                    if (string.Compare(_previousTerminaDataId, terminalData.Id, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        newTerminalData = true;
                        _previousTerminaDataId = terminalData.Id;
                    }
                }
                var newAutoDivideMode = false;

                // A single cine (CineCount <= 1) opens in full screen, otherwise in the grid. When
                // the mode does not change, OnIsFullScreenChanged is still called directly,
                // because the setter would skip it and _pageSize and tile visibility must be
                // recomputed for the new exam.
                ServiceManager.MainDispatcher.Invoke(() =>
                {
                    if (newTerminalData | newAutoDivideMode)
                    {
                        ActiveDisplayer = null;
                        PageIndex = 0;
                        var isFullScreen = CineCount <= 1;
                        if (isFullScreen != IsFullScreen)
                        {
                            IsFullScreen = isFullScreen;
                        }
                        else
                        {
                            OnIsFullScreenChanged();
                        }
                    }
                });
                // Loading runs after the paging reset so ranges are computed for page 0 under the
                // chosen mode.
                LoadDataByChannel();
                GetCurrentImagePixelLength();
                imageProcessorManager = ServiceManager.Instance.GetService<IImageProcessorManager>();
                if (imageProcessorManager != null)
                {
                    imageProcessorManager.Reset();
                    imageProcessorManager.NotifyChanged();
                }

                // Tile 0 becomes active and its frame becomes the starting point for direction
                // checks; the cine controls show only for more than one image with an active tile.
                ServiceManager.MainDispatcher.Invoke(() =>
                {
                    ActiveDisplayer = Displayers[0];
                    if (ActiveDisplayer != null)
                    {
                        _previousFrameIndex = ActiveDisplayer.StartFrameIndex;
                        ActiveDisplayer.ResetCurrentFrame(DisplayChannel);
                    }

                    PlayIfAutoPalayCineEnabled();
                    CinePlayer.IsVisible = (_imageCount > 1) && (_activeDisplayer != null);
                    CineProgressbar.IsVisible = (_imageCount > 1) && (_activeDisplayer != null);
                });
                // A pending jump from UpdateAIIndexes is applied once the new channel's tiles are
                // ready.
                if (_aiIndex >= 0)
                {
                    SkipToAI();
                }
            }
            else
            {
                ServiceManager.MainDispatcher.Invoke(DetachUI);
            }

            //重置QC界面
            if (_displayChannel != null)
            {
                // The QC page is reloaded for each attached channel but kept hidden until the user
                // opens it.
                ScrorePageViewModel.Initialize(_displayChannel);
                ScrorePageViewModel.refreshQCList();
                ScrorePageViewModel.IsVisible = false;
            }

            //跳转到AI界面的时候不显示QC界面
            if (_examRecordManager.SelectedExamRecord == null && _examRecordManager.ExamRecordIdOfChat != null)
            {
                _examRecordManager.SelectedExamRecord = _examRecordManager.examRecordOfChat;
            }
            // Exam records with AI diagnosis records hide the QC button and skip the permission
            // check below.
            if (_examRecordManager.SelectedExamRecord?.AIDiagnosisRecordInfos?.ToList().Count > 0)
            {
                QCScoreCommand.IsVisible = false;
                return;
            }
            // Without QC jurisdiction and permission the button appears only when QC records
            // exist; with both it always appears.
            if (!(_vCloudClientManager.Lorvizo.IfCurrenntAccountHasQualityControlJurisdiction() && _accountManager.ifHasQCPermission))
            {
                if (ScrorePageViewModel.QCRecords.Count > 0)
                {
                    QCScoreCommand.IsVisible = true;
                }
                else
                {
                    QCScoreCommand.IsVisible = false;
                }
            }
            else
            {
                QCScoreCommand.IsVisible = true;
            }
        }

        /// <summary>
        /// Changes are announced through this class's own PropertyChanged event rather than
        /// RaisePropertyChanged.
        /// </summary>
        public QCScrorePageViewModel ScrorePageViewModel 
        {
            get => _qCScrorePageViewModel;
            set {
                _qCScrorePageViewModel = value;
                OnPropertyChanged(() => ScrorePageViewModel);
            }
        }

        /// <summary>
        /// Decodes frame 0 of the current channel and stores its length per pixel. A missing
        /// channel, empty data or failed decode leaves the previous value unchanged, and a
        /// non-positive result falls back to 0.1.
        /// </summary>
        private void GetCurrentImagePixelLength()
        {
            try
            {
                var channel = _displayChannelManager.CurrentDisplayChannel;
                if (channel == null)
                {
                    return;
                }
                byte[] data = channel.GetImageData(0);
                if (data == null || data.Length == 0)
                {
                    return;
                }
                AlsarenImage image = AlsarenImage.FromBytes(data);
                if (image == null)
                {
                    return;
                }
                double pixelLength = GetLengthPerPxiel(image);
                _currentImagePixelLength = pixelLength > 0 ? pixelLength : 0.1;
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError("Get Current ImagePixelLength Fail," + ex);
            }
        }

        /// <summary>
        /// Loads the tile whose range starts at the downloaded frame. EndFrameIndex &gt; 0 leaves
        /// out closed tiles, which may share StartFrameIndex 0; frames that start no range are
        /// ignored.
        /// </summary>
        private void OnImageAchieved(object sender, Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.DownloadImageIndexArgs e)
        {
            var displayer = Displayers.FirstOrDefault(x => x.StartFrameIndex == e.Index && x.EndFrameIndex > 0);
            if (displayer != null)
            {
                displayer.LoadDataByChannel(_displayChannel);
            }
        }

        /// <summary>
        /// Returns the panel to its empty state when there is no usable channel. It clears the exam
        /// id so the next channel counts as new, closes every tile and resets the cine player to
        /// the live scan image.
        /// </summary>
        private void DetachUI()
        {
            _previousTerminaDataId = string.Empty;
            PageIndex = 0;
            _previousFrameIndex = 0;
            CinePlayer.ShowBufferPanel = false;
            // While isDetachUI is true, OnPauseCommandExecuting leaves measurement alone, so the
            // pause below does not switch measuring back on.
            CinePlayer.isDetachUI = true;

            // AI rectangles are cleared before ActiveDisplayer becomes null, because clearing
            // draws on the active tile.
            ClearAIRectInfo();
            ActiveVisual = null;
            ActiveDisplayer = null;
            foreach (var displayer in Displayers)
            {
                displayer.Close();
            }
            Menus.CommentMenu.ClearCommentItems();
            if (Menus.MeasureMenu.IsVisible)
            {
                Menus.MeasureMenu.IsActive = false;
            }

            // The cine player and progress bar fall back to the scan image's active visual, so
            // they still point at a valid player after the tiles close.
            var activeVisual = _probeManager.ScanImage.ActiveVisual;
            CinePlayer.ActiveVisual = activeVisual;
            CinePlayer.PauseCommand.Execute(null);
            CinePlayer.Start = 0;
            CinePlayer.End = 0;
            CinePlayer.Progress = 0;
            CineProgressbar.CinePlayer = activeVisual?.CinePlayer;
            _currentImageIndex = 0;
            // Setting CineCount to 0 also announces a PageCount of 0.
            CineCount = 0;
            CinePlayer.isDetachUI = false;
        }

        /// <summary>
        /// Paging buttons are hidden for a single cine. Otherwise Previous shows after the first
        /// page and Next before the last: page 0 of 2 shows Next only.
        /// </summary>
        private void UpdatePageCommandButtonVisibility()
        {
            if (CineCount <= 1)
            {
                PreviousPageCommand.IsVisible = false;
                NextPageCommand.IsVisible = false;
            }
            else
            {
                PreviousPageCommand.IsVisible = _pageIndex > 0;
                NextPageCommand.IsVisible = _pageIndex < PageCount - 1;
            }
        }

        /// <summary>
        /// Pausing before the page change keeps the old tile's player from advancing while ranges
        /// are reassigned.
        /// </summary>
        private void OnPreviousPageCommand(object obj)
        {
            var index = _pageIndex;
            if (index > 0)
            {
                CinePlayer.PauseCommand.Execute(null);
                PageIndex = index - 1;
                OnPageIndexChanged();
            }
        }

        /// <summary>
        /// Moves one page forward unless already on the last page; OnCurrentFrameChanged also
        /// executes this command to continue sequential play.
        /// </summary>
        private void OnNextPageCommand(object obj)
        {
            var index = _pageIndex;
            if (index < PageCount - 1)
            {
                CinePlayer.PauseCommand.Execute(null);
                PageIndex = index + 1;
                OnPageIndexChanged();
            }
        }

        /// <summary>
        /// Shares the exam's high-quality file, URL-encoded, as a movie when the data type is one
        /// of the two movie types and as an image otherwise. Failures, such as a missing channel,
        /// are logged.
        /// </summary>
        private void OnShareCommand(object obj)
        {
            try
            {
                var fileInfo = _displayChannel.ExamData.Files.FirstOrDefault(f => f.ImageQuality == ImageQuality.High);
                ShareImage(System.Web.HttpUtility.UrlEncode(fileInfo?.FileTokenString), _displayChannel.ExamData.DataType == VidType.AlsarenVidMovie || _displayChannel.ExamData.DataType == VidType.ThirdVidMovie);
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"share error:{ex}");
            }
        }

        /// <summary>
        /// Switches the label between OutLine and Rectangle and makes the active tile redraw its AI
        /// outline; nothing happens without an active tile.
        /// </summary>
        private void OnOutLine(object obj)
        {
            try
            {
                if (ActiveDisplayer != null)
                {
                    OutLineCommand.Description = OutLineCommand.Description.Equals("OutLine") ? "Rectangle" : "OutLine";
                    MainDispatcherInvoke(() => ActiveDisplayer.ChangeOutLine());
                }
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"OutLine error:{ex}");
            }
        }
        /// <summary>
        /// Opens the share popup for the given file token; callers do not wait for it to close.
        /// </summary>
        public static async void ShareImage(string fileId, bool isMovie)
        {
            var shareViewModel = new ShareLorvizoPageViewModel(isMovie ? ShareType.Movie : ShareType.Image, fileId);
            await shareViewModel.ShowSharePopupAsync();
        }

        #region Methods

        /// <summary>
        /// Runs on a background task started by OnDisplayChannelChanging; it hides the QC page and
        /// removes the ImageAchieved handler again, which does nothing if it was already removed.
        /// </summary>
        private void CloseDisplayChannel(IDisplayChannel displayChannel)
        {
            ScrorePageViewModel.IsVisible = false;
            if (displayChannel != null)
            {
                displayChannel.ImageAchieved -= OnImageAchieved;
            }
        }

        /// <summary>
        /// Starts the active visual's player when auto-play is on or the caller forces it. Returns
        /// true whenever an active tile with a playable visual exists, even if nothing started, and
        /// false while the progress bar is being dragged.
        /// </summary>
        private bool PlayIfAutoPalayCineEnabled(bool forcePlay = false)
        {
            if (CinePlayer.IsDraggingProgressBar)
            {
                return false;
            }
            if (_activeDisplayer != null && ActiveVisual != null && ActiveVisual.CinePlayer != null)
            {
                var activeVisualCinePlayer = (LorvizoCinePlayer)ActiveVisual.CinePlayer;
                if (_autoPlayCine.Value || forcePlay)
                {
                    activeVisualCinePlayer.AutoPlay();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Per-frame hub for the active player. It pauses for buffering, wraps to the first or last
        /// page on jumps, and at tile boundaries pauses or moves to the next or previous tile or
        /// page according to the play mode. Finally it draws AI results. An unknown play mode
        /// string makes Enum.Parse throw before any check.
        /// </summary>
        private void OnCurrentFrameChanged(object sender, EventArgs eventArgs)
        {
            var playMode = (CinePlayMode)Enum.Parse(typeof(CinePlayMode), _cinePlayMode.Value);
            var channel = _displayChannelManager.CurrentDisplayChannel;
            if (channel == null || _activeDisplayer == null)
            {
                return;
            }
            var rdCinePlayer = (LorvizoCinePlayer)sender;
            var currentFrameIndex = rdCinePlayer.CurrentFrame.Index;
            // Buffering: when the known image count is non-zero, short of the total, and less than
            // one second of frames ahead of playback, play stops and a 2-second timer polls until
            // more than two seconds of frames past the stop point, or the whole exam, are
            // available.
            if (_currentImageIndex != 0 && _currentImageIndex != channel.ImageCount && _currentImageIndex - currentFrameIndex < _frameRate)
            {
                rdCinePlayer.AutoPause();
                CinePlayer.ShowBufferPanel = true;
                int stoppedIndex = currentFrameIndex;
                var timer = new System.Windows.Threading.DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(2 * 1000)
                };
                timer.Tick += (o, args) =>
                {
                    if (_currentImageIndex - stoppedIndex > _frameRate * 2 || _currentImageIndex >= channel.ImageCount)
                    {
                        timer.Stop();
                        CinePlayer.ShowBufferPanel = false;
                        rdCinePlayer.AutoPlay();
                    }
                };
                timer.Start();
            }
            // A drop to frame 0 from beyond frame 1 means the player wrapped or jumped to the
            // start, so the first page and tile take over.
            if (currentFrameIndex == 0 && _previousFrameIndex > 1)
            {
                ForceToFirstScanImage();
            }
            else if (currentFrameIndex == channel.ImageCount - 1 && _previousFrameIndex < channel.ImageCount - 2)
            {
                ForceToLastScanImage();
            }
            else if (_previousFrameIndex < currentFrameIndex || ((_previousFrameIndex == currentFrameIndex) && rdCinePlayer.State == LorvizoCinePlayerState.ManualPlay || _autoPlayCine.Value))
            {
                // Reaching the active tile's last frame ends that tile: NoCycle pauses,
                // SequentialCycle pauses and hands over to the next tile, except on the exam's
                // last frame.
                if (currentFrameIndex >= _activeDisplayer.EndFrameIndex)
                {
                    if (playMode == CinePlayMode.NoCycle)
                    { //单次播放模式
                        rdCinePlayer.AutoPause();
                    }
                    else if (playMode == CinePlayMode.SequentialCycle && ActiveVisual != null)
                    {
                        rdCinePlayer.AutoPause();

                        if (ActiveDisplayer != null && currentFrameIndex != channel.ImageCount - 1)
                        {
                            // The next tile is the list position plus one; in full screen,
                            // position 5 gives 6, which wraps to 0 after NextPageCommand has
                            // loaded page 6 onto tile 0.
                            var index = Displayers.ToList().IndexOf(ActiveDisplayer) + 1;
                            if (IsFullScreen)
                            {
                                NextPageCommand.Execute(null);
                                if (index == MaxPageSize)
                                {
                                    index = index % MaxPageSize;
                                }
                                if (index >= 0 && index < MaxPageSize)
                                {
                                    ActiveDisplayer = Displayers[index];
                                    ActiveDisplayer.ResetCurrentFrame(DisplayChannel);
                                    // Play is forced because the user did not ask for it;
                                    // sequential mode continues across tiles whatever the
                                    // auto-play setting is.
                                    PlayIfAutoPalayCineEnabled(true);
                                }
                            }
                            else
                            {
                                // In the grid, stepping past the last tile moves to the next page
                                // and starts again at tile 0.
                                if (index == _pageSize)
                                {
                                    NextPageCommand.Execute(null);
                                    index = index % _pageSize;
                                }
                                if (index >= 0 && index < _pageSize)
                                {
                                    ActiveDisplayer = Displayers[index];
                                    ActiveDisplayer.ResetCurrentFrame(DisplayChannel);
                                    PlayIfAutoPalayCineEnabled(true);
                                }
                            }
                        }
                    }
                }
                else if (_autoPlayCine.Value && currentFrameIndex < _activeDisplayer.StartFrameIndex - 1 && playMode == CinePlayMode.NoCycle)
                {
                }
                else
                {
                    // Under auto-play with SequentialCycle, moving before the tile's start steps
                    // back one tile; in the grid, stepping back from tile 0 goes to the previous
                    // page's last tile.
                    if (_autoPlayCine.Value && currentFrameIndex < _activeDisplayer.StartFrameIndex - 1 && playMode == CinePlayMode.SequentialCycle)
                    {
                        if (ActiveDisplayer != null && currentFrameIndex != 0)
                        {
                            rdCinePlayer.AutoPause();
                            var index = Displayers.ToList().IndexOf(ActiveDisplayer) - 1;
                            if (IsFullScreen)
                            {
                                PreviousPageCommand.Execute(null);
                                if (index >= 0 && index < MaxPageSize)
                                {
                                    ActiveDisplayer = Displayers[index];
                                }
                            }
                            else
                            {
                                if (PageIndex > 0 && index == -1)
                                {
                                    PreviousPageCommand.Execute(null);
                                    index = _pageSize - 1;
                                }
                                if (index >= 0 && index < _pageSize)
                                {
                                    ActiveDisplayer = Displayers[index];
                                }
                            }
                        }
                    }
                }
            }
            else if ((currentFrameIndex < _activeDisplayer.StartFrameIndex) ||
                     ((currentFrameIndex == _activeDisplayer.StartFrameIndex) &&
                     (rdCinePlayer.State == LorvizoCinePlayerState.ManualPlay)))
            {
                if (playMode == CinePlayMode.SequentialCycle && ActiveVisual != null)
                {
                    rdCinePlayer.AutoPause();
                    if (ActiveDisplayer != null && currentFrameIndex != 0)
                    {
                        var index = Displayers.ToList().IndexOf(ActiveDisplayer) - 1;
                        if (IsFullScreen)
                        {
                            PreviousPageCommand.Execute(null);
                            if (index >= 0 && index < MaxPageSize)
                            {
                                ActiveDisplayer = Displayers[index];
                            }
                        }
                        else
                        {
                            if (PageIndex > 0 && index == -1)
                            {
                                PreviousPageCommand.Execute(null);
                                index = _pageSize - 1;
                            }
                            if (index >= 0 && index < _pageSize)
                            {
                                ActiveDisplayer = Displayers[index];
                            }
                        }
                    }
                }
            }
            // AI overlays are drawn only outside the all-in-one version and when the account and
            // parameter both enable AI; the storager index is set first so a save uses the frame
            // on screen.
            if (!AppManager.Instance.GetManager<IClientConfigurationManager>().IsAllInOneVersion)
            {
                if (_accountManager.HasAIDiagnosis && _aiDiagnosis.Value && ActiveDisplayer != null)
                {
                    ImageStorager.Instance.SetIndex(currentFrameIndex);
                    ShowAIInfo(channel, currentFrameIndex, rdCinePlayer);
                }
            }
        }

        /// <summary>
        /// Draws the AI result recorded for the current frame. At frame 0 it resets the
        /// hide-markers state and the AI side panel, at the last frame it shows the hide-markers
        /// button, and frames without a result clear the rectangles. _previousFrameIndex is
        /// advanced even when drawing fails.
        /// </summary>
        private void ShowAIInfo(IDisplayChannel currentDisplayChannel, int currentFrameIndex, LorvizoCinePlayer rdCinePlayer)
        {
            try
            {
                var examData = currentDisplayChannel.ExamData;
                if (examData != null && examData.AIDiagnosisStatus > 0 && examData.AIDiagResults != null)
                {
                    var aiResut = examData.AIDiagResults.FirstOrDefault(a => a.Index == currentFrameIndex);
                    if (aiResut != null)
                    {
                        _isShowOutLineCommandVisible = ContainsValidLesion(aiResut);
                        // At frame 0 markers start shown again: the button is hidden and
                        // relabelled, and the tile's IsHideAI is set to true.
                        if (currentFrameIndex == 0)
                        {
                            HideAIMarkersCommand.IsVisible = false;
                            HideAIMarkersCommand.Description = "HideAIMarkers";
                            if (ActiveDisplayer != null)
                            {
                                MainDispatcherInvoke(() =>
                                {
                                    ActiveDisplayer.IsHideAI = true;
                                });
                            }

                            var aidviewModel = VAidDiagnosisViewModel.GetInstance();
                            aidviewModel.VAidDiagWidth = "220";
                            aidviewModel.VAidDiagHeight = "Auto";
                            aidviewModel.PutAwayCommand.Description = "<<";
                        }
                        if (currentFrameIndex == currentDisplayChannel.ImageCount - 1 && _accountManager.HasAIDiagnosis && _aiDiagnosis.Value)
                        {
                            HideAIMarkersCommand.IsVisible = true;
                        }
                        if (ActiveDisplayer.HasVisual)
                        {
                            byte[] data = currentDisplayChannel.GetImageData(currentFrameIndex);
                            if (data != null && data.Length != 0)
                            {
                                AlsarenImage image = AlsarenImage.FromBytes(data);
                                if (image != null && image.ImageData != null && image.ImageData.Length != 0)
                                {
                                    // The result is stamped with the channel's total frame count
                                    // before the tile draws it.
                                    aiResut.FrameCount = currentDisplayChannel.ImageCount;
                                    DrawAIRectangle(aiResut, image, _currentImagePixelLength);
                                    // During manual stepping the outline and hide-button are left
                                    // as they are; automatic play refreshes them every frame.
                                    if (rdCinePlayer.State != LorvizoCinePlayerState.ManualPlay)
                                    {
                                        if (ActiveDisplayer != null)
                                        {
                                            MainDispatcherInvoke(() => ActiveDisplayer.ChangeOutLine());
                                        }

                                        if (_accountManager.HasAIDiagnosis && _aiDiagnosis.Value)
                                        {
                                            HideAIMarkersCommand.IsVisible = _isShowOutLineCommandVisible;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        _isShowOutLineCommandVisible = false;
                        DrawAIRectangle(null, null, 0.1);
                    }
                }
                else
                {
                    _isShowOutLineCommandVisible = false;
                    DrawAIRectangle(null, null, 0.1);
                }
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError("Show AI Info Fail," + ex);
            }

            // Recorded outside the try so the next frame's direction check works even after a
            // drawing error.
            _previousFrameIndex = currentFrameIndex;
        }

        /// <summary>
        /// True when any organ result has a detected object that is either above Invalid with at
        /// least one description, or at or above Circle; &amp;&amp; binds tighter than ||, so
        /// Circle-or-higher labels count without descriptions. Null or empty results give false.
        /// </summary>
        private bool ContainsValidLesion(AIDiagResultInfo aiResut)
        {
            if (aiResut.AIDiagResult == null || aiResut.AIDiagResult.OrganDiagResults == null)
            {
                return false;
            }
            foreach (var result in aiResut.AIDiagResult.OrganDiagResults)
            {
                if (result == null || result.DetectedObjects == null || result.DetectedObjects.Count() == 0)
                {
                    continue;
                }
                if (result.DetectedObjects.Any(a => a.Label > RtpAIRectType.Invalid && a.Descriptions != null && a.Descriptions.Count() > 0 || a.Label >= RtpAIRectType.Circle))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Length per pixel is the tissue region's height divided by the image's pixel height: a
        /// region 4.0 high on a 400-pixel image gives 0.01. Without a 2D visual, a tissue area or a
        /// positive height, or when an error is caught, it returns 0.1.
        /// </summary>
        private double GetLengthPerPxiel(AlsarenImage image)
        {
            double pixelLength = 0.1;
            try
            {
                if (image == null || image.Visuals == null)
                {
                    return pixelLength;
                }
                var visual2d = image.Visuals.FirstOrDefault(x => x is Alsaren2DVisual) as Alsaren2DVisual;
                if (visual2d != null)
                {
                    var logicalCoordinates = visual2d.LogicalCoordinates;
                    if (logicalCoordinates.Count > 0 && logicalCoordinates.ContainsKey(AlsarenVisualAreaType.Tissue))
                    {
                        AlsarenLogicalCoordinate coordinate = logicalCoordinates[AlsarenVisualAreaType.Tissue];
                        AlsarenRect region = coordinate.Region;
                        AlsarenUnit unit = coordinate.XUnit;
                        double regionHeight = region.Height;
                        int imageHeight = image.Height;
                        if (imageHeight > 0)
                        {
                            pixelLength = regionHeight / imageHeight;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError("Get Length Per Pxiel Fail," + ex);
            }
            return pixelLength;
        }

        /// <summary>
        /// Passes the AI result to the active tile on the UI thread; null arguments clear its
        /// rectangles. Nothing is drawn when no tile is active.
        /// </summary>
        private void DrawAIRectangle(AIDiagResultInfo aiResut, AlsarenImage image, double lengthPerPixel = 0.1)
        {
            try
            {
                MainDispatcherInvoke(() =>
                {
                    if (ActiveDisplayer != null)
                    {
                        ActiveDisplayer.DrawAIRectangle(aiResut, image, lengthPerPixel);
                    }
                });

            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError("Draw AI Info Fail," + ex);
            }
        }

        /// <summary>
        /// Moves to the last page if not there and activates the tile holding the exam's end. In
        /// the grid the tile is CineCount minus the tiles of earlier pages minus one: CineCount 1
        /// on page 0 gives tile 0.
        /// </summary>
        private void ForceToLastScanImage()
        {
            if (_pageIndex < PageCount - 1)
            {
                CinePlayer.PauseCommand.Execute(null);
                PageIndex = PageCount - 1;
                OnPageIndexChanged();
            }
            int index;
            if (IsFullScreen)
            {
                // In full screen the displayer follows the page-to-displayer rotation. The
                // (PageCount - 1) % 6 branch applies only when there are more than six pages.
                index = PageCount <= MaxPageSize ? PageIndex % MaxPageSize : (PageCount - 1) % MaxPageSize;
                ActiveDisplayer = Displayers[index];
            }
            else
            {
                index = CineCount - MaxPageSize * PageIndex - 1;
                if (index >= 0 && index < MaxPageSize)
                {
                    ActiveDisplayer = Displayers[index];
                }
            }
        }

        /// <summary>
        /// Returns to page 0 if needed and activates tile 0, whose range starts at frame 0.
        /// </summary>
        private void ForceToFirstScanImage()
        {
            if (_pageIndex > 0)
            {
                CinePlayer.PauseCommand.Execute(null);
                PageIndex = 0;
                OnPageIndexChanged();
            }
            ActiveDisplayer = Displayers[0];
        }

        private void SetProgress(double progress)
        {
            CinePlayer.DownloadProgress = progress;
        }

        private void DownloadProc(object o)
        {
            var channel = _displayChannelManager.CurrentDisplayChannel;
            if (channel == null)
            {
                return;
            }
            try
            {
                SetProgress(0);
                channel.DownloadImageDatas();
                SetProgress(100);
                PlayIfAutoPalayCineEnabled();
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"Download images error:{ex}");
            }
        }

        /// <summary>
        /// Removes every sequence entry; OnEntriesCollectionChanged then hides this command.
        /// </summary>
        private void ExecuteClearAllCommand(object o)
        {
            ServiceManager.Instance.GetService<ISequenceManager>().Clear();
        }

        /// <summary>
        /// Saves the active frame as a scan image. It flags saving on the channel manager and drops
        /// a trailing depth or velocity sequence entry. It stops with a hint when no tile is
        /// active. Otherwise it warns about disk space on all-in-one builds and pauses playback.
        /// When an exam is running it stores after a one-second delay on a background task. The
        /// saving flag is cleared only after that store returns.
        /// </summary>
        private async void ExecuteSaveCommand(object o)
        {
            var sqnceManager = ServiceManager.Instance.GetService<ISequenceManager>();
            var displayManager = AppManager.Instance.GetManager<IDisplayChannelManager>();
            displayManager.SaveLocalImageStatusUpdate(true);

            if (sqnceManager.Entries.Count > 0)
            {
                Thread.Sleep(300);
                var entry = sqnceManager.Entries.Last();
                // The entry's Name is read by reflection, so entries without a Name property give
                // null and are kept.
                string name = entry?.GetType()?.GetProperty("Name")?.GetValue(entry)?.ToString()?.ToLower();
                if (!string.IsNullOrEmpty(name))
                {
                    switch (name)
                    {
                        case "depth":
                        case "velocity":
                            {
                                Alsaren.IUS.Common.Log.Logger.WriteLineInfo("Trace log-:" + name + " is deleting the last Entry");
                                sqnceManager.DelelteLastEntry();
                                break;
                            }
                    }
                }
            }
            // With no active displayer, the save stops with a hint and the save status is
            // cleared.
            if (ActiveDisplayer == null)
            {
                AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("SelectOneImage");
                displayManager.SaveLocalImageStatusUpdate(false);
                return;
            }

            if (AppManager.Instance.GetManager<IClientConfigurationManager>().IsAllInOneVersion)
            {
                CheckHardDiskLeftSpace();
            }

            if (CinePlayer.IsPlaying)
            {
                CinePlayer.PauseCommand.Execute(null);
            }

            if (ServiceManager.Instance.GetService<IRunningExam>().CurrentExam != null)
            {
                // The carotid type is read before the background task, from the channel current at
                // the time of clicking.
                var carotidType = GetCarotidType();
                await Task.Run(() =>
                {
                    Thread.Sleep(1000);

                    // Storing runs on the UI thread through the dispatcher, even though the wait
                    // happens on a pool thread.
                    MainDispatcherInvoke(() => ImageStorager.Instance.Store(ImageCategories.ScanImage, string.Empty, carotidType));
                });
            }

            displayManager.SaveLocalImageStatusUpdate(false);
        }

        /// <summary>
        /// Returns the carotid scan type of the current exam data, or an empty string when none is
        /// recorded.
        /// </summary>
        private static string GetCarotidType()
        {
            var examDataChannel = AppManager.Instance.GetManager<IDisplayChannelManager>().CurrentDisplayChannel;
            var doc = examDataChannel.ExamData;
            var carotidInfo = doc.CarotidInfo;
            if (carotidInfo != null)
            {
                return carotidInfo.CarotidScanType.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Only warns; the save continues whatever the free space is. A missing C drive reports 0
        /// MB and triggers the warning too.
        /// </summary>
        private void CheckHardDiskLeftSpace()
        {
            //smallest left space is 1GB
            if (GetHardDiskFreeSpace("c") <= 1024)
            {
                AppManager.Instance.GetManager<IUIManager>().ShowMessageBoxAsync("HardDiskNotEnough", "HardDiskForSaveIsNotEnough", MessageBoxButtonEnum.Ok);
            }
        }

        /// <summary>
        /// Returns free megabytes on the named drive, matched case-insensitively against names like
        /// "C:\", using TotalFreeSpace divided by 1024*1024; 0 when no drive matches.
        /// </summary>
        private long GetHardDiskFreeSpace(string str_HardDiskName)
        {
            long FreeSpace = 0;
            str_HardDiskName = str_HardDiskName + ":\\";
            System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
            foreach (System.IO.DriveInfo drive in drives)
            {
                if (drive.Name.ToUpper() == str_HardDiskName.ToUpper())
                {
                    FreeSpace = drive.TotalFreeSpace / (1024 * 1024);
                }
            }
            return FreeSpace;
        }

        /// <summary>
        /// Steps the active player one frame per wheel notch after pausing it: a negative delta
        /// (wheel toward the user) steps forward, a positive one steps back. FrameInterval is then
        /// restored to 1 so normal play is not reversed.
        /// </summary>
        private void OnMouseWheelCommandExecute(object obj)
        {
            var currentDisplayChannel = AppManager.Instance.GetManager<IDisplayChannelManager>().CurrentDisplayChannel;
            if (currentDisplayChannel != null && currentDisplayChannel.ImageCount > 1 && ActiveVisual != null && ActiveVisual.CinePlayer != null)
            {
                var args = (MouseWheelEventArgs)obj;
                if (args.Delta != 0)
                {
                    ActiveVisual.CinePlayer.Pause();
                }
                if (args.Delta < 0)
                {
                    ActiveVisual.CinePlayer.FrameInterval = 1;
                    ActiveVisual.CinePlayer.Jump();
                }
                else if (args.Delta > 0)
                {
                    ActiveVisual.CinePlayer.FrameInterval = -1;
                    ActiveVisual.CinePlayer.Jump();
                }
                ActiveVisual.CinePlayer.FrameInterval = 1;
                // After a backward step that lands before the last frame seen, the progress bar is
                // set to that earlier frame index.
                if (args.Delta > 0 && _previousFrameIndex > ActiveVisual.CinePlayer.CurrentFrame.Index)
                {
                    CinePlayer.Progress = _previousFrameIndex;
                }
            }
        }

        /// <summary>
        /// Activates a tile picked in the list only when exactly one item was added, it has a
        /// visual and it is not already active. Its start frame then becomes the direction
        /// reference and playback may auto-start.
        /// </summary>
        private void OnSelectChangeCommandExecuted(object param)
        {
            var args = param as SelectionChangedEventArgs;
            if (args != null && args.AddedItems != null && args.AddedItems.Count == 1)
            {
                var displayer = args.AddedItems[0] as ImageDisplayerViewModel;
                if (displayer != null && displayer.HasVisual && displayer != ActiveDisplayer)
                {
                    ActiveDisplayer = displayer;
                    if (ActiveDisplayer != null)
                    {
                        _previousFrameIndex = ActiveDisplayer.StartFrameIndex;
                        ActiveDisplayer.ResetCurrentFrame(DisplayChannel);
                    }
                    ServiceManager.MainDispatcher.Invoke(() =>
                    {
                        CinePlayer.IsVisible = (_imageCount > 1) && (_activeDisplayer != null);
                        CineProgressbar.IsVisible = (_imageCount > 1) && (_activeDisplayer != null);
                    });
                    PlayIfAutoPalayCineEnabled();
                }
            }
        }

        /// <summary>
        /// Applies a new active tile. On the UI thread it makes the tile's visual active, enables
        /// measurement or comments depending on AllowMeasure, and points the cine controls at the
        /// visual. It then sets the running exam and the storager's exam id from the current
        /// channel. A null tile hides both menus; Menus.IsEnabled always follows whether a tile is
        /// active.
        /// </summary>
        private void OnActiveDiasplayerChanged()
        {
            if (_activeDisplayer != null)
            {
                _activeDisplayer.IsActive = true;
                _activeDisplayer.IsVisible = true;
                ServiceManager.MainDispatcher.Invoke(() =>
                {
                    ActiveVisual = _activeDisplayer.ActiveVisual;
                    if (ActiveVisual != null)
                    {
                        // The active visual must be a LorvizoReplayVisual; any other type makes
                        // this cast throw.
                        var allowMeasure = ((LorvizoReplayVisual)_activeVisual).AllowMeasure;
                        if (allowMeasure)
                        {
                            ((IPostInitialize)_measureService).PostInitialize();
                        }
                        _measureService.IsMeasureResultVisible = allowMeasure;
                        _measureService.IsMeasureRunning = false;
                        CinePlayer.ActiveVisual = _activeVisual;
                        CineProgressbar.CinePlayer = _activeVisual?.CinePlayer;

                        Menus.MeasureMenu.IsHeaderVisible = allowMeasure;
                        Menus.MeasureMenu.IsVisible = allowMeasure;
                        if (!allowMeasure)
                        {
                            Menus.CommentMenu.IsVisible = true;
                            Menus.CommentMenu.IsActive = true;
                        }
                        else
                        {
                            Menus.MeasureMenu.IsActive = true;
                            _measureService.IsMeasureRunning = true;
                            // The folder chosen before activation is put back if activating the
                            // working application leaves the mode without one.
                            MeasureFolder folder = null;
                            if (_measureService.WorkingApplication != null)
                            {
                                MeasureMode mode = _measureService.WorkingApplication.CurrentMode;
                                if (mode != null)
                                {
                                    folder = mode.CurrentFolder;
                                }
                                if (Menus.MeasureMenu.WorkingApplication != null)
                                {
                                    Menus.MeasureMenu.WorkingApplication.IsActive = true;
                                }
                                if (mode != null && mode.CurrentFolder == null)
                                {
                                    mode.CurrentFolder = folder;
                                }
                            }
                        }
                    }
                });

                var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
                var channel = _displayChannelManager.CurrentDisplayChannel;
                var doc = channel?.ExamData;
                runningExam.CurrentExam = ExamInfoFactory.Instance.GetCurrentExamInfo(doc);
                //存储图片时，区分不同的描述图
                if (doc != null)
                {
                    ImageStorager.Instance.SetCurrentExamDataId(doc.Id, doc.ExamRecordId, doc);
                }
            }
            else
            {
                Menus.MeasureMenu.IsVisible = false;
                Menus.CommentMenu.IsVisible = false;
            }

            ServiceManager.MainDispatcher.Invoke(() =>
            {
                Menus.IsEnabled = (_activeDisplayer != null);
            });
        }

        /// <summary>
        /// Runs before the active tile is replaced: it clears sequence entries, deactivates the old
        /// tile and hides its size button. The old tile stays visible only in the grid. The measure
        /// service is disposed while a measure application is working.
        /// </summary>
        private void OnActiveDiasplayerChanging()
        {
            if (_activeDisplayer != null)
            {
                ServiceManager.Instance.GetService<ISequenceManager>().Clear();
                _activeDisplayer.IsActive = false;
                _activeDisplayer.ChangeSizeCommand.IsVisible = false;
                _activeDisplayer.IsVisible = !IsFullScreen;

                if (Menus.MeasureMenu.WorkingApplication != null)
                {
                    ((LorvizoMeasureService)_measureService).Dispose();
                    Menus.MeasureMenu.WorkingApplication.IsActive = false;
                }
            }
        }

        /// <summary>
        /// Converts the page index between modes. Entering full screen, grid page p with active
        /// tile t becomes page p*6 + t (page 1, tile 2 gives 8) and only that tile stays visible.
        /// Leaving it, page p becomes p/6 rounded down (8 gives 1, 5 gives 0) and all tiles show.
        /// </summary>
        private void OnIsFullScreenChanged()
        {
            if (_isFullScreen)
            {
                _pageSize = 1;
                if (ActiveDisplayer != null)
                {
                    PageIndex = (_pageIndex * MaxPageSize) + _activeDisplayer.Index;
                    foreach (var displayer in Displayers)
                    {
                        var isVisible = displayer == ActiveDisplayer;
                        displayer.IsVisible = isVisible;
                    }
                }
                else
                {
                    // With no active tile, full screen shows tile 0, which holds page 0.
                    for (var i = 0; i < Displayers.Count; ++i)
                    {
                        Displayers[i].IsVisible = (i == 0);
                    }
                }
            }
            else
            {
                _pageSize = MaxPageSize;
                PageIndex = ((_pageIndex + 1) % MaxPageSize == 0) ? ((_pageIndex + 1) / MaxPageSize) - 1 : ((_pageIndex + 1) / MaxPageSize);
                foreach (var displayer in Displayers)
                {
                    displayer.IsVisible = true;
                }
            }
            UpdatePageCommandButtonVisibility();
            RaisePropertyChanged(() => PageCount);
        }

        /// <summary>
        /// Assigns ranges for the current mode. A single cine puts every image, 0 to _imageCount-1,
        /// on tile 0 and closes the others. Full screen loads the active tile's page range. The
        /// grid delegates to OnPageIndexChanged without clearing the active tile.
        /// </summary>
        private void LoadDataByChannel()
        {
            if (CineCount <= 1 && _imageCount > 0)
            {
                if (DisplayChannel != null)
                {
                    // The last argument tells the tile whether a tile is already active.
                    Displayers[0].LoadDataByChannel(DisplayChannel, 0, _imageCount - 1, ActiveDisplayer != null);
                }
                for (var i = 1; i < MaxPageSize; ++i)
                {
                    // Invoke is synchronous, so each closure uses the current i before the loop
                    // advances.
                    MainDispatcherInvoke(() => Displayers[i].Close());
                }
            }
            else
            {
                if (IsFullScreen && _imageCount > 0)
                {
                    MainDispatcherInvoke(UpdatePageCommandButtonVisibility);
                    var startIndex = PageIndex * _pageFrameSize;
                    var endIndex = startIndex + _pageFrameSize - 1;
                    if (endIndex >= _imageCount - 1)
                    {
                        endIndex = _imageCount - 1;
                    }

                    if (DisplayChannel != null)
                    {
                        ActiveDisplayer?.LoadDataByChannel(DisplayChannel, startIndex, endIndex, true);
                    }
                }
                else
                {
                    OnPageIndexChanged(false);
                }
            }
        }

        /// <summary>
        /// Runs the action synchronously on the main dispatcher, directly when already on its
        /// thread and through Invoke otherwise; callers may rely on the work being done when it
        /// returns.
        /// </summary>
        private void MainDispatcherInvoke(Action action)
        {
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                ServiceManager.MainDispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Before play starts, measurement stops and the hide-markers button hides. In full screen,
        /// or in the grid when the active tile is the last loaded tile, the direction reference is
        /// reset to the tile's start frame.
        /// </summary>
        private void OnPlayCommandExecuting(object sender, EventArgs eventArgs)
        {
            if (_activeDisplayer != null)
            {
                if (IsFullScreen)
                {
                    _previousFrameIndex = _activeDisplayer.StartFrameIndex;
                }
                else
                {
                    // Counts tiles from the front until the first without a range (EndFrameIndex
                    // <= 0), giving the number of loaded tiles on this page.
                    var index = 0;
                    foreach (var displayer in Displayers)
                    {
                        if (displayer.EndFrameIndex <= 0)
                        {
                            break;
                        }
                        ++index;
                    }
                    if (index > 0 && index <= MaxPageSize && Displayers[index - 1] == _activeDisplayer)
                    {
                        _previousFrameIndex = _activeDisplayer.StartFrameIndex;
                    }
                }
                if (_measureService.IsMeasureRunning)
                {
                    _measureService.IsMeasureRunning = false;
                }
            }
            HideAIMarkersCommand.IsVisible = false;
        }

        /// <summary>
        /// On pause, measuring resumes if the visual allows it and the measure menu is active, and
        /// is switched off otherwise. The outline is redrawn and the hide-markers button follows
        /// the last lesion check. DetachUI sets isDetachUI to skip the measurement part.
        /// </summary>
        private void OnPauseCommandExecuting(object sender, EventArgs eventArgs)
        {
            if (!_measureService.IsMeasureRunning && !CinePlayer.isDetachUI)
            {
                if (_activeVisual != null && ((LorvizoReplayVisual)_activeVisual).AllowMeasure == true && Menus.MeasureMenu.IsActive == true)
                {
                    _measureService.IsMeasureRunning = true; ;
                }
                else
                {
                    _measureService.IsMeasureRunning = false;
                }
            }
            try
            {
                if (ActiveDisplayer != null)
                {
                    MainDispatcherInvoke(() => ActiveDisplayer.ChangeOutLine());
                }
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"OutLine error:{ex}");
            }
            if (_accountManager.HasAIDiagnosis && _aiDiagnosis.Value)
            {
                HideAIMarkersCommand.IsVisible = _isShowOutLineCommandVisible;
            }
        }

        /// <summary>
        /// Passing null clears the active tile's AI rectangles; nothing happens without an active
        /// tile.
        /// </summary>
        private void ClearAIRectInfo()
        {
            if (_activeDisplayer != null)
            {
                _activeDisplayer.DrawAIRectangle(null, null, 1);
            }
        }

        private void ActivateFirstDisplayer()
        {
            ActiveDisplayer = Displayers[0];
            if (ActiveDisplayer != null)
            {
                _previousFrameIndex = ActiveDisplayer.StartFrameIndex;
                ActiveDisplayer.ResetCurrentFrame(DisplayChannel);
            }

            PlayIfAutoPalayCineEnabled();
            CinePlayer.IsVisible = (_imageCount > 1) && (_activeDisplayer != null);
            CineProgressbar.IsVisible = (_imageCount > 1) && (_activeDisplayer != null);
        }

        #endregion

        #region Overrides of ActivableViewModel

        public ICommand MouseDoubleClick { get; private set; }

        /// <summary>
        /// Assigning a different channel runs OnDisplayChannelChanging with the old field still
        /// set, then stores the new one and runs OnDisplayChannelChanged; assigning the same
        /// channel does nothing.
        /// </summary>
        private IDisplayChannel DisplayChannel
        {
            get => _displayChannel;
            set
            {
                if (_displayChannel != value)
                {
                    OnDisplayChannelChanging();
                    _displayChannel = value;
                    OnDisplayChannelChanged();
                }
            }
        }

        #endregion

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Separate from the base class's RaisePropertyChanged path; only the OnPropertyChanged
        /// overloads here raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Turns a property lambda such as () =&gt; QCScoreCommand into its name and raises
        /// PropertyChanged with it.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var propertyName = GetPropertyName(propertyExpression);
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Each expression is forwarded to the generic overload with T as object, one notification
        /// per expression.
        /// </summary>
        protected void OnPropertyChanged(params Expression<Func<object>>[] propertyExpressions)
        {
            foreach (var propertyExpression in propertyExpressions)
            {
                OnPropertyChanged(propertyExpression);
            }
        }

        /// <summary>
        /// Reads the member name from a lambda body. When a value-type property is boxed to object
        /// the body is a Convert UnaryExpression, so its operand is unwrapped. Any other body gives
        /// an empty string, and a null expression throws ArgumentNullException.
        /// </summary>
        private static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null) throw new ArgumentNullException("propertyExpression");
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression != null)
            {
                return memberExpression.Member.Name;
            }
            var operand = propertyExpression.Body as UnaryExpression;
            if (operand != null)
            {
                memberExpression = (MemberExpression)operand.Operand;
                return memberExpression.Member.Name;
            }
            return string.Empty;
        }

        #endregion
    }
}
