/*
 * Drives the tutorials mode panel. On construction it builds one category view model per
 * subdirectory of the media directory and wires show, zoom-in, zoom-out and restore-size commands
 * to the tutorials service. It also subscribes to the ShowTutorialControlPanel setting and to the
 * probe's live-visual activity, which OnUpdateState combines into the panel's visibility and the
 * service's IsEnable flag. While the mode is active, service status changes re-query the size
 * commands and the first category is selected; on deactivation the selected organ's player is
 * stopped and that subscription is removed. A provider creates one instance lazily and matches
 * every mode.
 */
namespace Alsaren.Modules.TouchPanelModule.Tutorials
{
    using System;
    using Alsaren.Modules.TouchPanelModule.ModeViewModels;
    using System.IO;
    using System.Linq;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Utilities;

    using Alsaren.Presentation.ViewModels.TouchPanel.Tutorials;
    using System.Collections.ObjectModel;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Mode.Interfaces.Tutorials;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.Parameters;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Services.SystemServices;
    using System.Collections.Generic;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Commands;

    public class TutorialsViewModel : ModeViewModelBase
    {
        public const string Title = "Tutorials";
        private readonly ITutorialsService _tutorialsService;
        private readonly IProbeManager _probeManager;
        private readonly ISystemSettingManager _systemSettingManager;

        private readonly ObservableCollection<TutorialCategoryViewModel> _categories;
        private TutorialCategoryViewModel _selectedCategory;
        /// <summary>
        /// Static cache of the tutorials root, shared by all instances. It is resolved on the first
        /// read of MediaDirectory and reused after that.
        /// </summary>
        private static string _rootPath;

        #region [Bindings]

        public ReadOnlyObservableCollection<TutorialCategoryViewModel> TutorialCategories { get; private set; }

        public ToggleCommand ShowCommand { get; private set; }
        public ButtonCommand ZoominCommand { get; private set; }

        public ButtonCommand ZoomOutCommand { get; private set; }

        public ButtonCommand RestoreSizeCommand { get; private set; }

        /// <summary>
        /// The root is looked up only while the cache is empty, using the PathManager resource and
        /// the same fallback when the resource yields null or empty. Path.Combine still runs on
        /// each read, so a root of "Tut" gives "Tut\Media" every time.
        /// </summary>
        public static string MediaDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(_rootPath))
                {
                    _rootPath = ResourceManager.GetValue<string>("PathManager", Title, @"c:\AlsarenApp\etc\Tutorials");
                    if (string.IsNullOrEmpty(_rootPath))
                    {
                        _rootPath = @"c:\AlsarenApp\etc\Tutorials";
                    }
                } 
                return Path.Combine(_rootPath,"Media");
            }
        }

        /// <summary>
        /// Only the previous category's IsSelected is cleared here; the new one is not marked
        /// selected, so SetActiveCategory sets that separately. The reference check ends the round
        /// trip when a category's own selection event assigns the same category again.
        /// SetDefaultOrgan runs on each change to a non-null category.
        /// </summary>
        public TutorialCategoryViewModel SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                if (!ReferenceEquals(_selectedCategory, value))
                {
                    if (_selectedCategory != null)
                    {
                        _selectedCategory.IsSelected = false;
                    }
                    _selectedCategory = value;
                    if (_selectedCategory != null)
                    {
                        _selectedCategory.SetDefaultOrgan();
                    }
                    this.RaisePropertyChanged(() => SelectedCategory);
                }
            }
        }
        #endregion
        /// <summary>
        /// Without a tutorials service it returns early, leaving the categories, commands and
        /// subscriptions unset. InitializeOrgansByCategory must run after _categories is created,
        /// since it adds to that collection.
        /// </summary>
        public TutorialsViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, Title)
        {
            Description = Title;
            _tutorialsService = ServiceManager.Instance.GetService<ITutorialsService>();
            if (_tutorialsService == null)
                return;

            _tutorialsService.ServiceIsEnableChanged += OnServiceIsEnableChanged;
            _probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            _categories = new ObservableCollection<TutorialCategoryViewModel>();
            TutorialCategories = _categories.AsReadOnly();
            InitializeOrgansByCategory();

            ShowCommand = new ToggleCommand("ShowCommand", OnExcuteShow, null, "Show")
            {
                Icon = IconEnum.Settings,
            };
            ShowCommand.IsCheckedChanged += ShowCommandOnIsCheckedChanged;

            // All three size commands share OnCanExecuteZoomin, so they can run only while a
            // tutorial is active. OnServiceStatusChanged re-queries them.
            ZoominCommand = new ButtonCommand("ZoomIn", OnExcuteZoomin, OnCanExecuteZoomin);
            ZoomOutCommand = new ButtonCommand("ZoomOut", OnExcuteZoomOut, OnCanExecuteZoomin);
            RestoreSizeCommand = new ButtonCommand("Restore", OnExecuteRestoreSize, OnCanExecuteZoomin);

            var parameter = _systemSettingManager.Parameters.TryGetItem("ShowTutorialControlPanel") as BoolParameter;
            if (parameter != null)
            {
                parameter.ValueChanged += OnUpdateState;
            }

            // The live visual is observed only if it exists at construction time; one that appears
            // later is not subscribed.
            if (_probeManager != null &&
                _probeManager.ScanImage != null &&
                _probeManager.ScanImage.LiveVisual != null)
            {
                _probeManager.ScanImage.LiveVisual.ActiveChanged += OnUpdateState;
            }

            OnUpdateState(null, EventArgs.Empty);
        }

        /// <summary>
        /// When the service's enabled state changes, fresh scan-method and standard-image replay
        /// images from the service replace those of the selected organ.
        /// </summary>
        private void OnServiceIsEnableChanged(object sender, EventArgs e)
        {
            if (SelectedCategory != null && SelectedCategory.SelectedOrgan != null)
            {
                SelectedCategory.SelectedOrgan.ScanMethod.ReplayImage =
                   _tutorialsService.CreateReplayImage(TutorialMeterialTypeEnum.ScanMethod);
                SelectedCategory.SelectedOrgan.StandardImage.ReplayImage =
                   _tutorialsService.CreateReplayImage(TutorialMeterialTypeEnum.StandardImage);
            }
        }

        private void ShowCommandOnIsCheckedChanged(object sender, EventArgs eventArgs)
        {
            ShowCommand.Description = ShowCommand.IsChecked ? "Hide" : "Show";
        }

        private void OnServiceStatusChanged(object sender, EventArgs e)
        {
            ZoominCommand.RaiseCanExecuteChanged();
            ZoomOutCommand.RaiseCanExecuteChanged();
            RestoreSizeCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The panel shows only when the setting is true and the live visual is active; with no
        /// probe or live visual it counts as active. ShowCommand is synced only while the panel is
        /// enabled. The service's IsEnable follows the setting alone, so setting true with live
        /// inactive hides the panel but leaves IsEnable true.
        /// </summary>
        private void OnUpdateState(object sender, EventArgs e)
        {
            if (_tutorialsService != null)
            {
                var isActive = true;
                if (_probeManager != null &&
                    _probeManager.ScanImage != null &&
                    _probeManager.ScanImage.LiveVisual != null)
                {
                    isActive = _probeManager.ScanImage.LiveVisual.Active;
                }

                var value = _systemSettingManager.Parameters["ShowTutorialControlPanel"] as BoolParameter;
                IsEnabled = IsVisible = value != null && value.Value && isActive;
                if (IsEnabled)
                {
                    ShowCommand.IsChecked = _tutorialsService.IsTutorialing;
                }
                _tutorialsService.IsEnable = value != null && value.Value;
            }
            else
            {
                IsEnabled = IsVisible = false;
            }
        }

        private bool OnCanExecuteZoomin(object obj)
        {
            return _tutorialsService != null ? _tutorialsService.IsTutorialing : false;
        }

        private void OnExcuteZoomin(object obj)
        {
            if (_tutorialsService != null)
            {
                _tutorialsService.ZoomIn();
            }
        }

        private void OnExcuteZoomOut(object obj)
        {
            if (_tutorialsService != null)
            {
                _tutorialsService.ZoomOut();
            }
        }

        private void OnExecuteRestoreSize(object obj)
        {
            if (_tutorialsService != null)
            {
                _tutorialsService.ResetImageSize();
            }
        }

        /// <summary>
        /// The base call runs first. ServiceStatusChanged is subscribed on activation and removed
        /// on deactivation, so the size commands are refreshed only while this mode is active.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (_tutorialsService == null)
            {
                return;
            }
            if (base.IsActive)
            {
                _tutorialsService.ServiceStatusChanged += OnServiceStatusChanged;
                this.SetActiveCategory();
            }
            else
            {
                if (SelectedCategory != null && SelectedCategory.SelectedOrgan != null)
                {
                    SelectedCategory.SelectedOrgan.StopPlayer();
                }
                _tutorialsService.ServiceStatusChanged -= OnServiceStatusChanged;
            }
        }

        /// <summary>
        /// Each activation resets the selection to the first category and discards any earlier
        /// choice; with no categories the selection stays null.
        /// </summary>
        private void SetActiveCategory()
        {
            SelectedCategory = _categories.FirstOrDefault();
            if (SelectedCategory != null)
            {
                SelectedCategory.IsSelected = true;
            }
        }

        /// <summary>
        /// Toggles the session and copies the new state into the toggle. The selected organ's
        /// player is stopped in both directions.
        /// </summary>
        private void OnExcuteShow(object obj)
        {
            _tutorialsService.IsTutorialing = !_tutorialsService.IsTutorialing;

            ShowCommand.IsChecked =_tutorialsService.IsTutorialing;
            if (SelectedCategory != null && SelectedCategory.SelectedOrgan != null)
            {
                SelectedCategory.SelectedOrgan.StopPlayer();
            }
        }

        /// <summary>
        /// This mode preloads no parameters.
        /// </summary>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            var parameters = new List<NamedViewModelBase>();
            return parameters;
        }

        #region private methods

        /// <summary>
        /// Each subdirectory name becomes a category, in the order GetDirectories returns them. A
        /// missing media directory leaves the list empty.
        /// </summary>
        private void InitializeOrgansByCategory()
        {
            if (Directory.Exists(MediaDirectory))
            {
                var directoryInfo = new DirectoryInfo(MediaDirectory);
                var directories = directoryInfo.GetDirectories();
                foreach (var info in directories)
                {
                    var viewmodel = new TutorialCategoryViewModel(info.Name);
                    viewmodel.SelectedChanged += OnCategoryIsSelectedChanged;
                    _categories.Add(viewmodel);
                }
            }
        }

        /// <summary>
        /// Deselection events are ignored; the SelectedCategory setter already clears the previous
        /// category.
        /// </summary>
        private void OnCategoryIsSelectedChanged(object sender, CategorySelectedChangedEventArgs e)
        {
            var viewModel = (TutorialCategoryViewModel)sender;
            var isSelected = e.IsSelected;

            if (isSelected)
            {
                SelectedCategory = viewModel;
            }
        }

        #endregion
    }

    public class TutorialsViewModelProvider : IModeViewModelProvider, IAdditionalPanel
    {
        #region IModeViewModelProvider Members

        private TutorialsViewModel _viewModel;

        /// <summary>
        /// The first call creates and initializes the view model; later calls return the cached one
        /// and ignore their parent argument.
        /// </summary>
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            if (_viewModel == null)
            {
                _viewModel = new TutorialsViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }

        /// <summary>
        /// Returns true for any mode, so this panel is offered in all of them.
        /// </summary>
        public bool Match(Alsaren.Models.Base.Modes.IMode mode)
        {
            return true;
        }
        #endregion
    }
}
