/*
 * Binds an M-mode sample-line selector on the touch panel to the active sample line of the current
 * MAM mode. The sample-line choice list decides how many lines exist and whether the control
 * shows, and the mode view model supplies the mode. The Mode property keeps one subscription to
 * that mode's index change, so the target view model tracks it.
 */
using System;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.MAM;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    class ActiveSampleLineIndexAdapter : FloatParameterAdapter
    {
        /// <summary>
        /// Both sources are required. The same handler serves the choice list's selection and
        /// property-change events, so any change refreshes visibility, the value list and the
        /// current value.
        /// </summary>
        public ActiveSampleLineIndexAdapter(ChoicesViewModel sampleLines, MModeViewModel modeViewModel)
            : base(RecordParams.MamSampleLineSelection)
        {
            if (sampleLines == null) throw new ArgumentNullException("sampleLines");
            if(modeViewModel == null)  throw new ArgumentNullException("modeViewModel");

            _sampleLines = sampleLines;
            _modeViewModel = modeViewModel;

            _sampleLines.SelectItemChanged += OnSampleLinesSelectItemChanged;
            _sampleLines.PropertyChanged += OnSampleLinesSelectItemChanged;

            _modeViewModel.ModeChanged += OnModeChanged;
        }

        private void OnSampleLinesSelectItemChanged(object sender, EventArgs e)
        {
            if (TargetViewModel != null)
            {
                // Visible only when more than one line is chosen and the list is shown. For
                // example, SelectedIndex 2 offers A, B and C through Take(3), while index 0 leaves
                // only A and hides the control.
                TargetViewModel.IsVisible = _sampleLines.SelectedIndex > 0 && _sampleLines.IsVisible;
                TargetViewModel.UpdateValues(DisplayValues.Take(_sampleLines.SelectedIndex + 1).ToArray());
                if (Mode != null)
                {
                    // A negative active index shows no value; otherwise the index picks its letter
                    // from DisplayValues.
                    TargetViewModel.UpdateValue(Mode.ActiveSampleLineIndex >= 0 ? DisplayValues[Mode.ActiveSampleLineIndex] : null, Mode.ActiveSampleLineIndex);
                }
            }
        }


        private MAMMode Mode
        {
            get { return _mode; }
            // Moves the index-change subscription from the old mode to the new one and pushes the
            // current value at once, so the view matches right after a mode switch.
            set
            {
                if (!ReferenceEquals(_mode, value))
                {
                    if (_mode != null)
                    {
                        _mode.ActiveSampleLineIndexChanged -= OnModeActiveSampleLineIndexChanged;
                    }
                    _mode = value;
                    if (_mode != null)
                    {
                        _mode.ActiveSampleLineIndexChanged += OnModeActiveSampleLineIndexChanged;
                    }
                    OnModeActiveSampleLineIndexChanged(null, null);
                }
            }
        }

        void OnModeActiveSampleLineIndexChanged(object sender, EventArgs e)
        {
            if (Mode != null && TargetViewModel != null)
            {
                TargetViewModel.UpdateValue(Mode.ActiveSampleLineIndex >= 0 ? DisplayValues[Mode.ActiveSampleLineIndex] : null,
                    Mode.ActiveSampleLineIndex);
            }
        }


        private void OnModeChanged(object sender, EventArgs e)
        {
            // A mode that is not a MAMMode gives null, which detaches the adapter until a MAM mode
            // returns.
            Mode = _modeViewModel.Mode as MAMMode;
        }
        /// <summary>
        /// Reads 0 and ignores writes while no MAM mode is set.
        /// </summary>
        public override int Index
        {
            get
            {
                int index = 0;
                if (Mode != null)
                {
                    index = Mode.ActiveSampleLineIndex;
                }
                return index;
            }
            set
            {
                if (Mode != null)
                {
                    Mode.ActiveSampleLineIndex = value;
                }
            }
        }

        /// <summary>
        /// Letters shown for sample lines, by index 0 to 3.
        /// </summary>
        private static readonly string[] DisplayValues = new[]{"A", "B", "C", "D"};

        private readonly ChoicesViewModel _sampleLines;
        private readonly MModeViewModel _modeViewModel;
        private MAMMode _mode;
    }
}
