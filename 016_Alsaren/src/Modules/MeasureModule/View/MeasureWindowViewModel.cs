/*
 * Runs the measurement window: it offers commands for comments, body pattern, the OB graph, the
 * worksheet and configuration, and keeps the fetus picker and OB graph button in step with the
 * measure service. Event handlers are attached in OnActive and detached in OnDeActive. While
 * active, each working-application change from the service is wrapped in a new MeasureAppViewModel
 * marked active, and the wrapped model's mode changes drive the OB graph button's visibility.
 * Collapsing the window pauses measuring and reshowing it resumes measuring.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.View.Menus;

namespace Alsaren.Modules.MeasureModule.View
{
    public class MeasureWindowViewModel : ModalUiViewModel
    {
        public ButtonCommand EnterComment { get; private set; }

        public ButtonCommand EnterBodyPattern { get; private set; }

        public ButtonCommand EnterOBGraph { get; private set; }
        
        public ButtonCommand EnterWorkSheet { get; private set; }

        public ButtonCommand EnterConfiguration { get; private set; }

       
        /// <summary>
        /// Starts checked. Its handler flips the service's IsMeasureResultVisible and copies the
        /// new value into IsChecked.
        /// </summary>
        public ToggleCommand MeasureVisible { get; private set; }

        /// <summary>
        /// Starts with no items and selected index -1. It is filled only by
        /// ObstetricDataProviderOnTotalFetusesChanged.
        /// </summary>
        public ChoicesViewModel<SelectionItem> FetusSelection { get; private set; }

        /// <summary>
        /// Null while the window is inactive or the service has no application. Changes are
        /// announced by OnWorkingAppplicationChanged and OnDeActive.
        /// </summary>
        public MeasureAppViewModel WorkingApplication
        {
            get { return _workingApplication; }
        }


        /// <summary>
        /// Only resolves services and builds commands. No service events are hooked here, so
        /// nothing reacts to the service until OnActive runs.
        /// </summary>
        public MeasureWindowViewModel()
        {
            _measureService = ServiceManager.Instance.GetService<IMeasureService>();
            _commentManager = ServiceManager.Instance.GetService<CommentModule.ICommentManager>();
            _bodyPatternService = ServiceManager.Instance.GetService<BodyPatternModule.IBodyPatternService>();
            Cancel.Description = "Exit";
            EnterComment = new ButtonCommand("Comments", OnCommentsExecuted)
                {
                    Icon = IconEnum.Icon_Comment
                };

            EnterBodyPattern = new ButtonCommand("BodyPattern", OnEnterBodyPattern)
            {
               Icon = IconEnum.Icon_BodyMark
            };

            EnterOBGraph = new ButtonCommand("OBGraph", OnEnterOBGraph)
                {
                    Icon = IconEnum.Icon_OBGraph
                };

            EnterWorkSheet = new ButtonCommand("WorkSheet", OnEnterWorkSheetExecuted)
                {
                   Description = "WorkSheet",
                   Icon = IconEnum.Icon_DataViewer
                };

            EnterConfiguration = new ButtonCommand("Configuration", OnEnterConfiguration)
                {
                    Description = "Measure.Config",
                    Icon = IconEnum.Icon_Setting
                };

            FetusSelection = new ChoicesViewModel<SelectionItem>("FetusSelection", -1, Enumerable.Empty<SelectionItem>())
                {
                    Description = "Fetus"
                };
            

            MeasureVisible = new ToggleCommand("Show", OnMeasureVisibleExecuted)
                {
                    Icon = IconEnum.Icon_FetalMeasurement,
                    IsChecked = true
                };
        }

  

        /// <summary>
        /// Pushes the user's choice to the provider, then asks the service to reselect its current
        /// item. int.Parse throws a FormatException if the selected value is not integer text.
        /// </summary>
        private void FetusSelectionOnSelectItemChanged(object sender, EventArgs e)
        {
            int index = int.Parse(FetusSelection.SelectedValue.Value);
            _measureService.ObstetricDataProvider.SelectedFetusIndex = index;
            _measureService.ReselectCurrentItem();
        }

        /// <summary>
        /// Carries the provider's index into the picker, the reverse of
        /// FetusSelectionOnSelectItemChanged.
        /// </summary>
        private void ObstetricDataProviderOnSelectedFetusIndexChanged(object sender, EventArgs e)
        {
            FetusSelection.SelectedIndex = _measureService.ObstetricDataProvider.SelectedFetusIndex;
        }

        /// <summary>
        /// Rebuilds the options only when there is more than one fetus. With 0 or 1 fetus the
        /// picker is just hidden and its old items stay.
        /// </summary>
        private void ObstetricDataProviderOnTotalFetusesChanged(object sender, EventArgs e)
        {
            int totalFetuses = _measureService.ObstetricDataProvider.TotalFetuses;
            if (totalFetuses > 1)
            {
                // Each option pairs a letter counted from char 65 ('A') with its zero-based index.
                // For example, a total of 3 gives A/0, B/1 and C/2.
                List<SelectionItem> lstFetusOptions = Enumerable.Select(Enumerable.Range(0, totalFetuses), 
                    x => new SelectionItem(((char)(x + 65)).ToString(CultureInfo.InvariantCulture), x)).ToList();

                FetusSelection.UpdateItems(lstFetusOptions);
                FetusSelection.SelectedIndex = _measureService.ObstetricDataProvider.SelectedFetusIndex;
                // Even with several fetuses, the picker shows only for an OB application.
                bool visible = MeasureApplication.IsOBApplication(_measureService.WorkingApplication);
                FetusSelection.IsVisible = visible;
            }
            else
            {
                FetusSelection.IsVisible = false;
            }
        }

        private readonly IMeasureService _measureService;
        private readonly CommentModule.ICommentManager _commentManager;
        private readonly BodyPatternModule.IBodyPatternService _bodyPatternService;

        /// <summary>
        /// _workingApplication is the wrapper exposed to the view. _application is the raw model
        /// whose CurrentModeChanged event is subscribed.
        /// </summary>
        private MeasureAppViewModel _workingApplication;
        private MeasureApplication _application;

        /// <summary>
        /// The setter moves the CurrentModeChanged subscription from the old model to the new one,
        /// so only the current model's mode changes reach the handler. Assigning null, as
        /// OnDeActive does, just detaches it.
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

        /// <summary>
        /// Shows the OB graph button only for category "OB" outside mode type "Tissue3D". For
        /// example, an OB application in Tissue3D hides it, and so does a missing application or
        /// mode.
        /// </summary>
        private void UpdateObGraphCommandVisiblity()
        {
            if(Application!=null && Application.CurrentMode!=null)
            {
                var isOb = Application.Category=="OB";
                var is3D = Application.CurrentMode.ModeType=="Tissue3D";
                EnterOBGraph.IsVisible = isOb && !is3D;
            }
            else
            {
                EnterOBGraph.IsVisible = false;
            }
        }

        /// <summary>
        /// Deactivates the previous wrapper before replacing it. A fresh wrapper is created for
        /// each non-null application.
        /// </summary>
        private void OnWorkingAppplicationChanged(object sender, EventArgs e)
        {
            if (_workingApplication != null)
            {
                _workingApplication.IsActive = false;
            }
            Application = _measureService.WorkingApplication;
            var isOb = false;
            if (Application != null)
            {
                _workingApplication = new MeasureAppViewModel(Application) {IsActive = true};
                isOb = MeasureApplication.IsOBApplication(Application);
            }
            // Recomputes picker visibility, since an application change can switch between OB and
            // non-OB even when the fetus count is unchanged.
            FetusSelection.IsVisible = isOb && (_measureService.ObstetricDataProvider.TotalFetuses > 1);
            UpdateObGraphCommandVisiblity();
            RaisePropertyChanged(() => WorkingApplication);
        }

        /// <summary>
        /// Throws ArgumentNullException for null args. Closes all UI windows only when the event
        /// reports Running while the service's own State is Retain, Idle or ViewResult.
        /// </summary>
        private void OnMeasureStateChanged(object sender, NotifyEventArgs<BaseState> e)
        {
            if (e == null)
            {
                throw new ArgumentNullException();
            }
            if (e.Instance == MeasurementStatus.Running)
            {
                if (_measureService.State == MeasurementStatus.Retain || _measureService.State == MeasurementStatus.Idle
                    || _measureService.State == MeasurementStatus.ViewResult)
                {
                    var uiService = ServiceManager.Instance.GetService<IUiService>();
                    uiService.CancelAllWindow();
                }
            }

        }

        /// <summary>
        /// Does nothing unless the application, its current mode and that mode's current folder all
        /// exist. The config window receives the wrapper as its data context.
        /// </summary>
        private void OnEnterConfiguration(object obj)
        {
            if (WorkingApplication != null && WorkingApplication.CurrentMode!=null && WorkingApplication.CurrentMode.CurrentFolder!=null)
            {
                var uiService = ServiceManager.Instance.GetService<IUiService>();
                var win = uiService.CreateWindow("MeasureConfigWindow", WorkingApplication);
                uiService.ShowUi(win);
            }
        }

        private void OnCommentsExecuted(object args)
        {
            _commentManager.DoComment();
        }

        /// <summary>
        /// Branches on the service's value rather than on IsChecked, so the toggle re-syncs with
        /// the service even if the two had diverged.
        /// </summary>
        private void OnMeasureVisibleExecuted(object args)
        {
            if (_measureService.IsMeasureResultVisible)
            {
                _measureService.IsMeasureResultVisible = false;
                MeasureVisible.IsChecked = false;
            }
            else
            {
                _measureService.IsMeasureResultVisible = true;
                MeasureVisible.IsChecked = true;
            }
        }

        /// <summary>
        /// Only sets IsRunning, and the body pattern service acts on that flag itself.
        /// </summary>
        private void OnEnterBodyPattern(object args)
        {
            _bodyPatternService.IsRunning = true;
        }

        /// <summary>
        /// The OB graph window is created without a data context.
        /// </summary>
        private void OnEnterOBGraph(object args)
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            var win = uiService.CreateWindow("OBGraph", null);
            uiService.ShowUi(win);
        }

        private void OnEnterWorkSheetExecuted(object obj)
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            var win = uiService.CreateWindow("WorkSheetWindow", null);
            uiService.ShowUi(win);
        }

        public override void OnReShow()
        {
            base.OnReShow();
            _measureService.ResumeMeasuring();
        }

        public override void OnCollapsed()
        {
            base.OnCollapsed();
            _measureService.PauseMeasuring();
        }

        /// <summary>
        /// The provider events are hooked before the initial fetus refresh, so the picker matches
        /// current data. SelectItemChanged is hooked after that refresh, so setting SelectedIndex
        /// during it does not push the index back to the service. The final direct call loads
        /// whatever application the service already holds.
        /// </summary>
        public override void OnActive()
        {
            base.OnActive();
            _measureService.ObstetricDataProvider.TotalFetusesChanged += ObstetricDataProviderOnTotalFetusesChanged;
            _measureService.ObstetricDataProvider.SelectedFetusIndexChanged += ObstetricDataProviderOnSelectedFetusIndexChanged;
            ObstetricDataProviderOnTotalFetusesChanged(null, null);
            FetusSelection.SelectItemChanged += FetusSelectionOnSelectItemChanged;
            _measureService.StateChanged += OnMeasureStateChanged;
            _measureService.WorkingAppplicationChanged += OnWorkingAppplicationChanged;
            OnWorkingAppplicationChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reverses OnActive. Clearing Application detaches the mode handler, and the wrapper is
        /// deactivated and dropped, with the view told that WorkingApplication changed.
        /// </summary>
        public override void OnDeActive()
        {
            base.OnDeActive();
            Application = null;
            if (WorkingApplication != null)
            {
                _workingApplication.IsActive = false;
                _workingApplication = null;
                RaisePropertyChanged(() => WorkingApplication);
            }
            _measureService.ObstetricDataProvider.TotalFetusesChanged -= ObstetricDataProviderOnTotalFetusesChanged;
            _measureService.ObstetricDataProvider.SelectedFetusIndexChanged -= ObstetricDataProviderOnSelectedFetusIndexChanged;
            FetusSelection.SelectItemChanged -= FetusSelectionOnSelectItemChanged;
            _measureService.StateChanged -= OnMeasureStateChanged;
            _measureService.WorkingAppplicationChanged -= OnWorkingAppplicationChanged;
        }
    }
}
