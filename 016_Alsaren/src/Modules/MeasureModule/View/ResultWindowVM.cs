/*
 * Drives the floating measurement result window: it decides whether the window is shown, which
 * screen corner it sits in, and how large it may grow. Measurement-state, auto-measure and
 * visibility events from the measure service, plus the Location and ShowResultWindow system
 * settings, feed OnMeasureStateChanged, OnSystemSettingAlignmentChanged and
 * UpdateResultWindowVisibility, which recompute the bound properties. MaxWidth and MaxHeight move
 * between the 500 by 480 defaults and a layout-derived height as the user hovers, starts editing
 * or confirms. The commands must exist before Initialize runs, because the initial state refresh
 * there writes to EditCommand. The result content itself comes from a ResultsControlVM built on
 * the same service.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.View.Results;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.MeasureModule.View
{
    public class ResultWindowVM : ViewModel
    {
        private IMeasureService _measureService;
        private IAutoMeasureProvider _autoMeasureProvider;
        private ISystemSettingManager _systemSettingManager;
        /// <summary>
        /// Size limits for the collapsed window; the constructor, state changes, confirm and mouse
        /// leave all restore them.
        /// </summary>
        private double _defaultMaxWidth = 500;
        private double _defaultMaxHeight = 480;

        #region View Properties

        private double _maxWidth;
        private double _maxHeight;

        private VerticalAlignment _verticalAlignment;
        public VerticalAlignment VerticalAlignment
        {
            get { return _verticalAlignment; }
            private set
            {
                if (_verticalAlignment == value) return;
                _verticalAlignment = value;
                RaisePropertyChanged(() => VerticalAlignment);
            }
        }

        private HorizontalAlignment _horizontalAlignment;
        public HorizontalAlignment HorizontalAlignment
        {
            get { return _horizontalAlignment; }
            private set
            {
                if (_horizontalAlignment == value) return;
                _horizontalAlignment = value;
                RaisePropertyChanged(() => HorizontalAlignment);
            }
        }

        private ResultsControlVM _results;
        public ResultsControlVM Results
        {
            get { return _results; }
            private set
            {
                if (_results == value) return;
                _results = value;
                RaisePropertyChanged(() => Results);
            }
        }

        public double MaxWidth
        {
            get { return _maxWidth; }
            private set
            {
                if (_maxWidth == value) return;
                _maxWidth = value;
                RaisePropertyChanged(() => MaxWidth);
            }
        }

        public double MaxHeight
        {
            get { return _maxHeight; }
            private set
            {
                if (_maxHeight == value) return;
                _maxHeight = value;
                RaisePropertyChanged(() => MaxHeight);
            }
        }

        #endregion

        /// <summary>
        /// A toggle whose IsChecked marks the expanded or editing mode; OnStartEdit flips it
        /// itself, and state changes and confirm force it back to false.
        /// </summary>
        public ToggleCommand EditCommand { get; private set; }
        public ButtonCommand AlignmentCommand { get; private set; }
        public ButtonCommand ConfirmEditCommand { get; private set; }

        /// <summary>
        /// Filled once in Initialize with one wrapper per provider item; it stays empty when the
        /// service has no auto-measure provider.
        /// </summary>
        public ObservableCollection<AutoMeasureItemVM> AutoMeasureItems { get; private set; }

        public Command MouseEnterCommand { get; private set; }

        public Command MouseLeaveCommand { get; private set; }

        /// <summary>
        /// Looked up by name in Initialize; each stays null when the setting manager or the named
        /// parameter is missing, and the handlers check for that.
        /// </summary>
        private StringParameter _alignmentParameter;
        private BoolParameter _showResultWindowParam;

        private bool _isShowMeasureResult;
        private bool _isAutoMeasureEnabled = false;
        private bool _isEditingAutoItems;

        public bool IsShowMeasureResult
        {
            get { return _isShowMeasureResult; }
            private set
            {
                if (_isShowMeasureResult == value) return;
                _isShowMeasureResult = value;
                RaisePropertyChanged(() => IsShowMeasureResult);
            }
        }

        public bool IsAutoMeasureEnabled
        {
            get { return _isAutoMeasureEnabled; }
            private set
            {
                if (_isAutoMeasureEnabled == value) return;
                _isAutoMeasureEnabled = value;
                RaisePropertyChanged(() => IsAutoMeasureEnabled);
            }
        }

        public bool IsEditingAutoItems
        {
            get { return _isEditingAutoItems; }
            private set
            {
                if (_isEditingAutoItems == value) return;
                _isEditingAutoItems = value;
                RaisePropertyChanged(() => IsEditingAutoItems);
            }
        }

        public ResultWindowVM(IMeasureService measureService)
        {
            // Starts hidden; Initialize recomputes the real visibility once the settings have been
            // read.
            IsVisible = false;

            AutoMeasureItems = new ObservableCollection<AutoMeasureItemVM>();

            // The commands are created before Initialize because OnMeasureStateChanged, called
            // from there, sets EditCommand.IsChecked and Description and would fail on a null
            // command.
            EditCommand = new ToggleCommand("StartEdit", OnStartEdit)
            {
                Description = "Expander"
            };

            AlignmentCommand = new ButtonCommand("Alignment", OnExecuteAlignmentCommand)
            {
                IsEnabled = true,
                Description = "Alignment"
            };

            ConfirmEditCommand = new ButtonCommand("Confirm", OnConfirmEditCommandExecuted)
            {
                Description = "Confirm"
            };

            MouseEnterCommand = new Command("MouseEnter", OnMouseEnterCommandExecute)
            {
                Description = "MouseEnter"
            };
            MouseLeaveCommand = new Command("MouseLeave", OnMouseLeaveCommandExecute)
            {
                Description = "MouseLeave"
            };

            _measureService = measureService;
            Initialize();

            // Runs after Initialize, so the sizes assigned during the initial state refresh use
            // the field's initial 480; the two assignments below then apply whatever this method
            // settled on.
            CalculateDefaultMaxHeight();

            MaxHeight = _defaultMaxHeight;
            MaxWidth = _defaultMaxWidth;
        }

        /// <summary>
        /// Reads the Layout entry of Layouts_Themes, defaulting to LayoutA; only for LayoutB is the
        /// default height assigned here, to 480, otherwise the field keeps its initial value.
        /// </summary>
        private void CalculateDefaultMaxHeight()
        {
            var layout = ResourceManager.AppSettings("Layouts_Themes", "Layout", "LayoutA");
            if (string.Equals(layout, "LayoutB"))
            {
                _defaultMaxHeight = 480;
            }
        }

        /// <summary>
        /// On start edit to allow extension
        /// </summary>
        /// <param name="obj"></param>
        void OnStartEdit(object obj)
        {
            // The handler flips IsChecked itself, so successive executions alternate between
            // expanding (checked) and collapsing (unchecked).
            EditCommand.IsChecked = !EditCommand.IsChecked;

            if (EditCommand.IsChecked)
            {
                // Both limits are first set to NaN; because NaN never compares equal, the setters'
                // equality check cannot suppress these assignments. MaxWidth stays NaN while
                // expanded, and MaxHeight is replaced by the layout-derived height below.
                MaxWidth = double.NaN;
                MaxHeight = double.NaN;
                // Edit mode for the auto-measure item list is entered only when auto-measure is
                // active; with regular results the toggle just enlarges the window.
                if (IsAutoMeasureEnabled)
                {
                    IsEditingAutoItems = true;
                }
                MaxHeight = GetMaxAvailableResultHeight();
            }
            else
            {
                // Collapsing goes through the confirm path, which restores both defaults, leaves
                // edit mode and unchecks the command.
                OnConfirmEditCommandExecuted(obj);
                MaxHeight = _defaultMaxHeight;
            }

        }

        /// <summary>
        /// On confirm edit
        /// </summary>
        /// <param name="obj"></param>
        void OnConfirmEditCommandExecuted(object obj)
        {
            // Returns the window to its collapsed state; reached directly from ConfirmEditCommand
            // and also when the edit toggle is unchecked.
            MaxHeight = _defaultMaxHeight;
            MaxWidth = _defaultMaxWidth;
            IsEditingAutoItems = false;
            EditCommand.IsChecked = false;
        }

        /// <summary>
        /// Moves the window one corner per execution: top-left to bottom-left to bottom-right to
        /// top-right and back to top-left. Other alignment combinations, such as Center or Stretch,
        /// are left unchanged. Only the local properties change; the Location setting is not
        /// written.
        /// </summary>
        private void OnExecuteAlignmentCommand(object arg2)
        {
            switch (HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    switch (VerticalAlignment)
                    {
                        case VerticalAlignment.Bottom:
                            HorizontalAlignment = HorizontalAlignment.Right;
                            break;
                        case VerticalAlignment.Top:
                            VerticalAlignment = VerticalAlignment.Bottom;
                            break;
                    }
                    break;
                case HorizontalAlignment.Right:
                    switch (VerticalAlignment)
                    {
                        case VerticalAlignment.Bottom:
                            VerticalAlignment = VerticalAlignment.Top;
                            break;
                        case VerticalAlignment.Top:
                            HorizontalAlignment = HorizontalAlignment.Left;
                            break;
                    }
                    break;
            }
        }

        private void Initialize()
        {
            // The provider may be null; every later use of it is guarded, and auto-measure then
            // counts as disabled.
            _autoMeasureProvider = _measureService.AutoMeasureProvider;

            // Provider enable or disable changes go to the same handler as measure state changes,
            // because both feed IsAutoMeasureEnabled.
            _measureService.StateChanged += OnMeasureStateChanged;

            if (_autoMeasureProvider != null)
            {
                _autoMeasureProvider.IsEnabledChanged += OnMeasureStateChanged;
            }

            // Initialize Source
            OnMeasureStateChanged(_measureService, EventArgs.Empty);

            if (_autoMeasureProvider != null)
            {
                // Items are wrapped once here; each wrapper keeps its own subscription to its
                // item's IsEnabledChanged.
                foreach (var item in _autoMeasureProvider.Items)
                {
                    AutoMeasureItems.Add(new AutoMeasureItemVM(item));
                }
            }

            _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (_systemSettingManager != null)
            {
                _alignmentParameter = _systemSettingManager.Parameters.TryGetItem("Location") as StringParameter;
                if (_alignmentParameter != null)
                {
                    _alignmentParameter.ValueChanged += OnSystemSettingAlignmentChanged;
                }

                _showResultWindowParam = _systemSettingManager.Parameters.TryGetItem("ShowResultWindow") as BoolParameter;
                if (_showResultWindowParam != null)
                {
                    _showResultWindowParam.ValueChanged += OnShowResultWindowChanged;
                }
            }
            // Called unconditionally so an alignment is set even without the Location parameter,
            // in which case the handler falls back to top-left.
            OnSystemSettingAlignmentChanged(_alignmentParameter, EventArgs.Empty);
            // Computes visibility again now that _showResultWindowParam has been looked up; the
            // handler ignores its arguments, so passing null is harmless.
            OnShowResultWindowChanged(null, null);

            // The content view model subscribes to the same service separately and applies the
            // same visibility rule on its own.
            Results = new ResultsControlVM(_measureService);
            _measureService.VisibilityChanged += MeasureServiceOnVisibilityChanged;
        }

        void MeasureServiceOnVisibilityChanged(object sender, EventArgs eventArgs)
        {
            UpdateResultWindowVisibility();
        }

        /// <summary>
        /// Maps the two-letter Location codes, horizontal letter first, to the alignments; for
        /// example RB gives Right and Bottom. An unrecognized code leaves the current alignment as
        /// it is.
        /// </summary>
        void OnSystemSettingAlignmentChanged(object sender, EventArgs eventArgs)
        {
            if (_alignmentParameter != null)
            {
                switch (_alignmentParameter.Value)
                {
                    case "LT":
                        HorizontalAlignment = HorizontalAlignment.Left;
                        VerticalAlignment = VerticalAlignment.Top;
                        break;
                    case "LB":
                        HorizontalAlignment = HorizontalAlignment.Left;
                        VerticalAlignment = VerticalAlignment.Bottom;
                        break;
                    case "RT":
                        HorizontalAlignment = HorizontalAlignment.Right;
                        VerticalAlignment = VerticalAlignment.Top;
                        break;
                    case "RB":
                        HorizontalAlignment = HorizontalAlignment.Right;
                        VerticalAlignment = VerticalAlignment.Bottom;
                        break;
                }
            }
            else
            {
                HorizontalAlignment = HorizontalAlignment.Left;
                VerticalAlignment = VerticalAlignment.Top;
            }
        }

        private void OnShowResultWindowChanged(object sender, EventArgs e)
        {
            UpdateResultWindowVisibility();
        }

        private void OnMeasureStateChanged(object sender, EventArgs e)
        {
            // Auto-measure counts as enabled only while regular results are not shown; if
            // IsShowResults is true, IsAutoMeasureEnabled is false even when the provider is
            // enabled.
            IsShowMeasureResult = _measureService.IsShowResults;
            IsAutoMeasureEnabled = !IsShowMeasureResult && (_autoMeasureProvider != null && _autoMeasureProvider.IsEnabled);

            // Any state change cancels an expanded or editing window: the toggle is unchecked and
            // both size limits return to their defaults before visibility is recomputed.
            EditCommand.IsChecked = false;
            MaxHeight = _defaultMaxHeight;
            MaxWidth = _defaultMaxWidth;
            UpdateResultWindowVisibility();

            IsEditingAutoItems = false;
        }

        private void UpdateResultWindowVisibility()
        {
            // && binds tighter than ||, so this reads (service visible and ShowResultWindow
            // present and true and results shown) or auto-measure enabled. With auto-measure on,
            // the window shows even when ShowResultWindow is false or missing.
            IsVisible = _measureService.IsMeasureResultVisible && _showResultWindowParam != null && _showResultWindowParam.Value && IsShowMeasureResult || IsAutoMeasureEnabled;
            // The toggle is labelled Edit only when it can edit auto-measure items; otherwise it
            // acts as an expander.
            EditCommand.Description = IsVisible && IsAutoMeasureEnabled ? "Edit" : "Expander";
        }

        void OnMouseEnterCommandExecute(object e)
        {
            // Hovering enlarges the window to the layout's available height, but not while the
            // toggle is checked, so an expanded or editing window keeps its size.
            if (!EditCommand.IsChecked)
            {
                MaxHeight = GetMaxAvailableResultHeight();
            }
        }

        void OnMouseLeaveCommandExecute(object e)
        {
            if (!EditCommand.IsChecked)
            {
                // Leaving restores the default height unless the window was expanded with the
                // toggle.
                MaxHeight = _defaultMaxHeight;
            }

        }

        /// <summary>
        /// Asks the layout schema of the probe manager's current scan image for the available
        /// height, and falls back to the default height when that scan image has no layout schema.
        /// </summary>
        private double GetMaxAvailableResultHeight()
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var scanImage = probeManager.ScanImage;
            var layoutSchema = scanImage.LayoutSchema;

            if (layoutSchema != null)
            {
                return layoutSchema.GetMaxAvailableResultHeight();
            }

            return _defaultMaxHeight;
        }
    }
}
