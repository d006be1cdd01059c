/*
 * Drives the Measure tab: it follows the measure service's working application, wraps it in an
 * active MeasureAppViewModel and decides whether the fetus picker and the OB graph command are
 * shown. The constructor subscribes to the service and its obstetric data provider, then calls the
 * handlers itself so the starting state matches the service. Fetus selection flows both ways
 * between the picker and the provider. Setting IsActive runs activation, which ends any open
 * comment and starts measuring; deactivation shows ClickToStart again and pauses measuring if it
 * runs.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.SpecificImpl.Functions;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.View.Menus;
using Alsaren.Modules.RenderModule;
using vCloud.Windows.Displayers.AlsarenDisplayer.Services;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure
{
    public class MeasureViewModel : MenuItemViewModel
    {

        /// <summary>
        /// Fetched once from ServiceManager; every handler below reads and drives measuring through
        /// it.
        /// </summary>
        private readonly IMeasureService _measureService;
        /// <summary>
        /// Wrapper for the current working application; the previous wrapper is marked inactive
        /// before a new one replaces it.
        /// </summary>
        private MeasureAppViewModel _workingApplication;
        private MeasureApplication _application;
        private bool _showObGraph;

        public ChoicesViewModel<SelectionItem> FetusSelection { get; private set; }

        public MeasureAppViewModel WorkingApplication => _workingApplication;

        public bool ShowObGraph
        {
            get => _showObGraph;
            private set
            {
                if (_showObGraph != value)
                {
                    _showObGraph = value;
                    RaisePropertyChanged(() => ShowObGraph);
                }
            }
        }

        public MeasureViewModel(ViewModel ancestorViewModel)
        {
            Description = "Measure";
            _measureService = ServiceManager.Instance.GetService<IMeasureService>();
            // Created with no items; the TotalFetusesChanged handler call below fills it.
            FetusSelection = new ChoicesViewModel<SelectionItem>("FetusSelection", -1, Enumerable.Empty<SelectionItem>())
            {
                Description = "Fetus"
            };

            _measureService.ObstetricDataProvider.TotalFetusesChanged += ObstetricDataProviderOnTotalFetusesChanged;
            _measureService.ObstetricDataProvider.SelectedFetusIndexChanged += ObstetricDataProviderOnSelectedFetusIndexChanged;
            // Called directly with null arguments to fill the picker for the fetus count already
            // known; the handler reads only the service, not its arguments.
            ObstetricDataProviderOnTotalFetusesChanged(null, null);
            // Subscribed only after the initial fill, so filling and selecting above does not
            // reach FetusSelectionOnSelectItemChanged and write back to the service.
            FetusSelection.SelectItemChanged += FetusSelectionOnSelectItemChanged;

            _measureService.StateChanged += OnMeasureStateChanged;
            _measureService.WorkingAppplicationChanged += OnWorkingAppplicationChanged;
            AncestorViewModel = ancestorViewModel;
            // Runs the handler once so an application that is already working gets wrapped and the
            // visibility flags are set from the start.
            OnWorkingAppplicationChanged(this, EventArgs.Empty);
        }

        public ViewModel AncestorViewModel { get; }

        private void FetusSelectionOnSelectItemChanged(object sender, EventArgs e)
        {
            // The selected item's value is parsed as the fetus index; a value that is not an
            // integer makes int.Parse throw.
            var selectedFetusIndex = int.Parse(FetusSelection.SelectedValue.Value);
            _measureService.ObstetricDataProvider.SelectedFetusIndex = selectedFetusIndex;
            // After the index changes, the current measure item is selected again so it applies to
            // the newly chosen fetus.
            _measureService.ReselectCurrentItem();

        }

        private void ObstetricDataProviderOnSelectedFetusIndexChanged(object sender, EventArgs e)
        {
            // Keeps the picker in step when the provider's index is changed elsewhere.
            FetusSelection.SelectedIndex = _measureService.ObstetricDataProvider.SelectedFetusIndex;
        }

        private void ObstetricDataProviderOnTotalFetusesChanged(object sender, EventArgs e)
        {
            var totalFetuses = _measureService.ObstetricDataProvider.TotalFetuses;
            // With one fetus or none the picker is hidden and its old items are left in place.
            if (totalFetuses > 1)
            {
                // Fetuses are named by letter from character code 65 upward: with three fetuses
                // the items are A for 0, B for 1 and C for 2.
                var obFetuses = Enumerable.Range(0, totalFetuses).Select(x => new SelectionItem(((char)(65 + x)).ToString(System.Globalization.CultureInfo.InvariantCulture), x)).ToList();
                FetusSelection.UpdateItems(obFetuses);
                FetusSelection.SelectedIndex = _measureService.ObstetricDataProvider.SelectedFetusIndex;
                // Even with several fetuses the picker shows only while the working application's
                // category is OB.
                var isOb = _measureService.WorkingApplication != null && _measureService.WorkingApplication.Category == "OB";
                FetusSelection.IsVisible = isOb;
            }
            else
            {
                FetusSelection.IsVisible = false;
            }
        }

        /// <summary>
        /// The setter moves the CurrentModeChanged subscription from the old application to the new
        /// one, so only the current application's mode changes update ShowObGraph.
        /// </summary>
        private MeasureApplication Application
        {
            get { return _application; }
            set
            {
                if (_application != value)
                {
                    if (_application != null)
                    {
                        _application.CurrentModeChanged -= ApplicationOnCurrentModeChanged;
                    }

                    _application = value;

                    if (_application != null)
                    {
                        _application.CurrentModeChanged += ApplicationOnCurrentModeChanged;
                    }
                }
            }
        }

        private void ApplicationOnCurrentModeChanged(object sender, EventArgs e)
        {
            UpdateObGraphCommandVisiblity();
        }

        private void UpdateObGraphCommandVisiblity()
        {
            // Without an application or a current mode there is no graph to show.
            if (Application != null && Application.CurrentMode != null)
            {
                var isOb = Application.Category == "OB";
                var isTissue3D = Application.CurrentMode.ModeType == "Tissue3D";
                // Example: an OB application in Tissue3D mode gives false, OB in any other mode
                // gives true, and any non-OB category gives false.
                ShowObGraph = isOb && !isTissue3D;
            }
            else
            {
                ShowObGraph = false;
            }
        }

        private void OnWorkingAppplicationChanged(object sender, EventArgs e)
        {
            if (_workingApplication != null)
            {
                _workingApplication.IsActive = false;
            }

            // Assigning through the property rewires the CurrentModeChanged subscription.
            Application = _measureService.WorkingApplication;
            var isOb = false;
            if (Application != null)
            {
                _workingApplication = new MeasureAppViewModel(Application) { IsActive = true };
                isOb = Application.Category == "OB";
            }

            // Same rule as the fetus count handler: visible only for OB with more than one fetus.
            FetusSelection.IsVisible = isOb && _measureService.ObstetricDataProvider.TotalFetuses > 1;
            UpdateObGraphCommandVisiblity();
            // WorkingApplication has no setter, so its change is announced here.
            RaisePropertyChanged(() => WorkingApplication);
        }


        private void OnMeasureStateChanged(object sender, NotifyEventArgs<BaseState> e)
        {
            // be a good citizen and don't pass in nothing!
            if (e == null)
            {
                // A null event argument is rejected; any non-null state change is otherwise
                // ignored here.
                throw new ArgumentNullException();
            }
        }

        public void OnReShow()
        {
            _measureService.ResumeMeasuring();
        }

        public void OnCollapsed()
        {
            _measureService.PauseMeasuring();
        }

        /// <summary>
        /// 当Tab切换到Measure时，会导致该方法被调用
        /// 此时需要自动Resume Measure
        /// </summary>
        protected override void OnExecuteClickToStart(object o)
        {
            // Setting IsActive runs OnActive through OnIsActiveChanged; this replaces the base
            // behavior, and OnActive hides ClickToStart itself.
            IsActive = true;
        }

        /// <summary>
        /// 默认的IsActiveChanged如果只是设值，会当做
        /// Activate， 因此，需要统管一下
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            // Activation or deactivation runs before the base handler.
            if (IsActive)
            {
                OnActive();
            }
            else
            {
                OnDeActive();
            }
            base.OnIsActiveChanged();
        }

        /// <summary>
        /// Measure Options在纳入全局的Tab管理后，
        /// 也应该如其它Options类似的管理起来。
        /// </summary>
        private void OnActive()
        {
            var commentManager = ServiceManager.Instance.GetService<ICommentManager>();
            // An open comment is finished and ended before measuring takes over.
            if (commentManager.IsCommentWindowOpened)
            {
                commentManager.FinishCurrentComment();
                ((LorvizoCommentManager)commentManager).EndComment();
            }
            var renderService = ServiceManager.Instance.GetService<IRenderService>();
            ((CursorLayer)renderService.AuxiliaryLineLayer).Enabled = true;
            // Marks measuring as running; OnDeActive checks this flag before pausing.
            _measureService.IsMeasureRunning = true;
            IsVisible = true;
            ClickToStart.IsVisible = false;
        }

        private void OnDeActive()
        {
            ClickToStart.IsVisible = true;
            // Pauses only when measuring is running, so a repeated deactivation does not pause
            // twice.
            if (_measureService.IsMeasureRunning)
            {
                _measureService.PauseMeasuring();
            }
        }

    }
}
