/*
 * Builds the video output settings group: a resolution choice, an adapter choice, sliders for
 * scale and X/Y translation, and a reset button. Each slider callback copies the slider's value
 * into the matching FloatParameter in SystemSettingManager, but only when it differs beyond a
 * small tolerance, and then raises a dirty flag. CheckValueIfChanged reads that flag and clears
 * it. While the group is active, a one-second timer polls the screen count and shows the adapter
 * choice only when more than three screens exist. Both choices force a settings save whenever
 * their index changes.
 */
using System;

using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using Alsaren.Services.SystemServices;
using System.Windows.Forms;


namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class SVideoOutputGroupViewModel : GroupViewModel
    {
        /// <summary>
        /// ApplicationIdle priority means ticks are handled only when the dispatcher has nothing
        /// more urgent. The timer runs only between activation and deactivation in
        /// OnIsActiveChanged.
        /// </summary>
        readonly DispatcherTimer _checkTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        readonly SVideoChoiceVM _videoAdapterChoiceVm;
        readonly RangeViewModel _sVideoScaleViewModel;
        readonly RangeViewModel _sVideoXtranslateViewModel;
        readonly RangeViewModel _sSvideoYtranslateViewModel;
        readonly SingleButtonViewModel _resetButton;
        public SVideoOutputGroupViewModel()
            : base(ServiceSettingsViewModel.GroupKeyVideoOutput)
        {
            // The resolution choice is only added to Parameters. Unlike the adapter choice, no
            // field keeps it, because nothing here changes it later.
            Parameters.Add(new SVideoChoiceVM(ServiceSettingsViewModel.ParameterKeySVideoResolution));

            _videoAdapterChoiceVm = new SVideoChoiceVM("VideoOutputAdapter");
            Parameters.Add(_videoAdapterChoiceVm);

            _sVideoScaleViewModel = new RangeViewModel(ServiceSettingsViewModel.ParameterKeySVideoScale, OnSVideoScaleChanged, 1);
            Parameters.Add(_sVideoScaleViewModel);
            _sVideoXtranslateViewModel = new RangeViewModel(ServiceSettingsViewModel.ParameterKeySVideoXTranslate, OnSVideoXTranslateChanged, 1);
            Parameters.Add(_sVideoXtranslateViewModel);
            _sSvideoYtranslateViewModel = new RangeViewModel(ServiceSettingsViewModel.ParameterKeySVideoYTranslate, OnSVideoYTranslateChanged, 1);
            Parameters.Add(_sSvideoYtranslateViewModel);

            _resetButton = new SingleButtonViewModel("VideoOutputReset", "Reset", OnExcuteReset, false);
            Parameters.Add(_resetButton);

            _checkTimer.Interval = TimeSpan.FromSeconds(1);
            _checkTimer.Tick += OnTimerTick;
        }
        void OnSVideoScaleChanged()
        {

            // TryGetItem plus the as-cast means a missing or non-float parameter is skipped
            // silently, with no write and no dirty flag.
            var parameter = SystemSettingManager.Parameters.TryGetItem(ServiceSettingsViewModel.ParameterKeySVideoScale) as FloatParameter;
            if (parameter != null)
                if (!NumericTools.AlmostEquals(parameter.Value, (float)_sVideoScaleViewModel.CurrentValue, 0.000001F))
                {
                    parameter.Value = (float)_sVideoScaleViewModel.CurrentValue;
                    _valueChanged = true;
                }
        }
        void OnSVideoXTranslateChanged()
        {

            var parameter = SystemSettingManager.Parameters.TryGetItem(ServiceSettingsViewModel.ParameterKeySVideoXTranslate) as FloatParameter;
            if (parameter != null)
                if (!NumericTools.AlmostEquals(parameter.Value, (float)_sVideoXtranslateViewModel.CurrentValue, 0.000001F))
                {
                    parameter.Value = (float)_sVideoXtranslateViewModel.CurrentValue;
                    _valueChanged = true;
                }
        }
        void OnSVideoYTranslateChanged()
        {

            var parameter = SystemSettingManager.Parameters.TryGetItem(ServiceSettingsViewModel.ParameterKeySVideoYTranslate) as FloatParameter;
            if (parameter != null)
                if (!NumericTools.AlmostEquals(parameter.Value, (float)_sSvideoYtranslateViewModel.CurrentValue, 0.000001F))
                {
                    parameter.Value = (float)_sSvideoYtranslateViewModel.CurrentValue;
                    _valueChanged = true;
                }
        }

        void OnExcuteReset(object obj)
        {
            // Reset writes defaults into the slider view models only: scale 100 and both offsets
            // 0. It does not touch the SystemSettingManager parameters directly.
            _sVideoScaleViewModel.CurrentValue = 100;
            _sVideoXtranslateViewModel.CurrentValue = 0;
            _sSvideoYtranslateViewModel.CurrentValue = 0;
        }
        /// <summary>
        /// Set by the three slider callbacks and consumed by CheckValueIfChanged.
        /// </summary>
        bool _valueChanged = false;
        /// <summary>
        /// Read-and-clear: the first call after any number of changes returns true, and every later
        /// call returns false until a callback sets the flag again.
        /// </summary>
        public bool CheckValueIfChanged()
        {
            if (_valueChanged)
            {
                _valueChanged = false;
                return true;
            }
            else
                return false;
        }

        void OnTimerTick(object sender, EventArgs e)
        {
            OnScreenCountChanged();
        }

        private void OnScreenCountChanged()
        {
            Screen[] screens = Screen.AllScreens;
            // With four or more screens the adapter choice is visible; with one to three it is
            // hidden.
            _videoAdapterChoiceVm.IsVisible = screens.Length > 3;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                // The visibility is refreshed immediately on activation, so it is correct before
                // the first tick one second later.
                OnScreenCountChanged();
                _checkTimer.Start();
            }
            else
            {
                _checkTimer.Stop();
            }
        }
        /// <summary>
        /// A choice view model that asks the system setting manager to force-save right after each
        /// index change, once the base class has handled it.
        /// </summary>
        class SVideoChoiceVM : ChoicesViewModel
        {
            public SVideoChoiceVM(string name)
                : base(name, false)
            {
            }
            protected override void OnIndexChanging(int index)
            {
                base.OnIndexChanging(index);
                ISystemSettingManager sysSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
                sysSetting.RaiseForceSaveModified();
            }
        }
    }
}
