/*
 * Provides a touch-panel selector that lists translated color map names and holds a button command
 * that opens the color map preset window for the parent mode. The constructor looks up the color
 * map config function on the active visual once. It also subscribes to the live visual's freeze
 * event, to clipboard image replay and to the function's enable event, and all three drive the
 * button's visibility. Names arrive through UpdateValues, which translates them into Values.
 * Selection flows from SelectedIndex into the base Index. The _isUpdatingItems flag silences the
 * index-change overrides while the list is being replaced.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.Commands;
using Alsaren.Models.AdditionalFeatures;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.TouchPanelModule.ColorMapPresetViewModels
{
    public class ColorMapChoicesViewModel : NamedViewModelBase, ISelector, IItemsSource
    {
        #region Variables

        /// <summary>
        /// Resolved once in the constructor from the visual that is active at that moment. Null
        /// means the visual lacks the feature, which disables this choice and keeps the button
        /// hidden.
        /// </summary>
        private ColorMapConfigFunction _ColorMapConfigFunction;
        /// <summary>
        /// Read only by the button handler, which passes Parent.Mode to the preset window.
        /// </summary>
        private ModeViewModelBase _parentModeViewModelBase;

        private int _rows;
        private int _columns;
        private object _selectedItem;
        private int _selectedIndex;

        /// <summary>
        /// True only while UpdateValues raises the Values and ItemSource notifications, so index
        /// callbacks caused by the view rebinding to the new list are ignored.
        /// </summary>
        private bool _isUpdatingItems = false;

        #endregion

        #region Commands

        public ButtonCommand ColorMapConfigCommand { get; private set; }

        #endregion

        #region Properties

        public ModeViewModelBase Parent { get { return _parentModeViewModelBase; } }

        #endregion

        #region Constructors

        /// <summary>
        /// The config function must be resolved before InitializeButtonCommands runs, because the
        /// command's initial visibility reads it.
        /// </summary>
        public ColorMapChoicesViewModel(string name, ModeViewModelBase parent)
            : base(name)
        {
            _parentModeViewModelBase = parent;

            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (probeManager != null)
            {
                var activeVisual = probeManager.ScanImage.ActiveVisual;
                // This subscription is made even when there is no active visual, so the freeze
                // handler can run with a null config function and simply hide the button.
                probeManager.ScanImage.LiveVisual.FreezedChanged += OnLiveVisualFreezedChanged;
                if (activeVisual != null)
                    _ColorMapConfigFunction =
                        activeVisual.SupportedFunctions.TryGetItem("ColorMapConfigFunction") as ColorMapConfigFunction;
                if (_ColorMapConfigFunction != null)
                    _ColorMapConfigFunction.ColorMapConfigEnableChanged += OnColormapConfigEnableChanged;
            }

            // Without a config function the whole choice is disabled, not just the button.
            IsEnabled = _ColorMapConfigFunction != null;

            InitializeButtonCommands();

            var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            if (clipboardService != null)
            {
                clipboardService.ClipImageDisplayed += OnImageReplay;
            }
        }

        /// <summary>
        /// Makes the button's visibility follow the function's enable flag. The command is created
        /// after this handler is subscribed, so the null check covers an event raised in between.
        /// </summary>
        private void OnColormapConfigEnableChanged(object sender, EventArgs e)
        {
            var configFunction = sender as ColorMapConfigFunction;
            if (configFunction != null)
            {
                if (ColorMapConfigCommand != null)
                {
                    ColorMapConfigCommand.IsVisible = configFunction.IsColorMapConfigEnable;
                }
            }
        }

        /// <summary>
        /// Freezing or unfreezing only ever hides the button when the feature is missing or off.
        /// Showing it again is left to the enable-changed handler.
        /// </summary>
        private void OnLiveVisualFreezedChanged(object sender, EventArgs e)
        {
            if (_ColorMapConfigFunction == null || !_ColorMapConfigFunction.IsColorMapConfigEnable)
            {
                this.ColorMapConfigCommand.IsVisible = false;
            }
        }

        /// <summary>
        /// A replayed clipboard image follows the same hide-only rule as a freeze change.
        /// </summary>
        private void OnImageReplay(object sender, ClipImageDisplayedEventArgs e)
        {
            if (_ColorMapConfigFunction == null || !_ColorMapConfigFunction.IsColorMapConfigEnable)
            {
                this.ColorMapConfigCommand.IsVisible = false;
            }
        }

        private void InitializeButtonCommands()
        {
            // Visible only when the function exists and reports config as enabled.
            ColorMapConfigCommand = new ButtonCommand("ColorMapPreset", OnShowColorMapPresetWindowExecuted)
            {
                Description = "……",
                IsVisible = _ColorMapConfigFunction != null && _ColorMapConfigFunction.IsColorMapConfigEnable
            };
            RaisePropertyChanged(() => ColorMapConfigCommand.IsVisible);
        }
        #endregion

        #region Events

        /// <summary>
        /// Looks the function up again on the visual that is active at click time, instead of using
        /// the cached field, so the window opens for the current visual.
        /// </summary>
        private void OnShowColorMapPresetWindowExecuted(object obj)
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (probeManager != null)
            {
                var visual = probeManager.ScanImage.ActiveVisual;
                if (visual != null)
                {
                    var colormapFun = visual.SupportedFunctions.TryGetItem("ColorMapConfigFunction") as ColorMapConfigFunction;

                    if (colormapFun != null)
                        colormapFun.ShowColorMapPresetWindow(Parent.Mode);
                }
            }
        }

        #endregion

        #region Overrides of IValueChoice

        /// <summary>
        /// Null until UpdateValues first runs; ItemSource exposes the same list.
        /// </summary>
        public IReadableList<string> Values { get; private set; }

        public int Rows
        {
            get { return _rows; }
            set
            {
                if (_rows != value)
                {
                    _rows = value;
                    RaisePropertyChanged(() => Rows);
                }
            }
        }

        public int Columns
        {
            get { return _columns; }
            set
            {
                if (_columns != value)
                {
                    _columns = value;
                    RaisePropertyChanged(() => Columns);
                }
            }
        }

        public object ItemSource { get { return Values; } }

        /// <summary>
        /// Only stored here; the SelectedIndex setter raises this notification but never assigns
        /// it.
        /// </summary>
        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Rejects -1 while the list has entries, so a view clearing its selection cannot
                // deselect. -1 is accepted only for an empty list.
                if (value == -1 && Values.Count > 0)
                {
                    return;
                }
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    // Index keeps its previous value when the new index is -1.
                    Index = value != -1 ? value : Index;
                    RaisePropertyChanged(() => SelectedIndex);
                    RaisePropertyChanged(() => SelectedItem);
                }
                else if(_selectedIndex==value)
                {
                    // Re-selecting the same index bounces through -1 so a bound view sees two
                    // changes and re-applies the selection. For example, selecting 2 while already
                    // at 2 notifies with -1, then with 2, and sets Index to 2 again.
                    _selectedIndex = -1;
                    RaisePropertyChanged(() => SelectedIndex);
                    _selectedIndex = value;
                    Index = value;
                    RaisePropertyChanged(() => SelectedIndex);
                }
            }
        }


        /// <summary>
        /// Used by UpdateValue, which routes any value update through the SelectedIndex setter.
        /// </summary>
        private void SetSeletedItem(int newSeleteIndex)
        {
           SelectedIndex = newSeleteIndex;
        }

        /// <summary>
        /// The base receives the raw names first. When translation yields null or an empty list,
        /// Values keeps its previous contents. A null or empty input replaces Values with a list
        /// built from that input.
        /// </summary>
        public override void UpdateValues(params string[] displayValues)
        {
            base.UpdateValues(displayValues);
            if (displayValues != null && displayValues.Length > 0)
            {
                IList<string> translatedValues = ColorMapConfigFunction.TranslateColorMapDescription(displayValues);
                if (translatedValues != null && translatedValues.Count > 0)
                {
                    Values = new NotificationList<string>(translatedValues);
                }
            }
            else
                Values = new NotificationList<string>(displayValues);

            // Raising ItemSource makes the view rebind, and any index callbacks it triggers are
            // dropped by the overrides below while this flag is set.
            _isUpdatingItems = true;
            RaisePropertyChanged(() => Values);
            RaisePropertyChanged(() => ItemSource);
            _isUpdatingItems = false;

        }

        /// <summary>
        /// A negative index is never passed to the base; it only refreshes the selection bindings.
        /// </summary>
        protected override void OnIndexChanging(int index)
        {
            if (_isUpdatingItems)
                return;
            if (index < 0)
            {
                RaisePropertyChanged(() => SelectedIndex);
                RaisePropertyChanged(() => SelectedItem);
            }
            else
            {
                base.OnIndexChanging(index);
                RaisePropertyChanged(() => SelectedIndex);
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        /// <summary>
        /// displayValue is ignored; only the index is applied.
        /// </summary>
        public override void UpdateValue(string displayValue, int index)
        {
            SetSeletedItem(index);
        }

        /// <summary>
        /// Same guard as OnIndexChanging, but for changes headed to the adapter; valid indexes go
        /// straight to the base with no extra notifications.
        /// </summary>
        protected override void OnIndexChangingToAdapter(int index)
        {
            if (_isUpdatingItems)
                return;
            if (index < 0)
            {
                RaisePropertyChanged(() => SelectedIndex);
                RaisePropertyChanged(() => SelectedItem);
            }
            else
                base.OnIndexChangingToAdapter(index);
        }

        /// <summary>
        /// Re-raises both selection properties after the base finishes, so the view reflects the
        /// new Index.
        /// </summary>
        protected override void OnIndexChanged()
        {
            base.OnIndexChanged();
            RaisePropertyChanged(() => SelectedIndex);
            RaisePropertyChanged(() => SelectedItem);
        }

        #endregion
    }
}
