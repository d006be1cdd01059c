/*
 * Runs the touch-panel screen for TherapyI mode. It builds the start/stop, quit and save commands,
 * adds interval and duration parameters, and relabels two inherited parameters. It also copies the
 * mode's therapy circle progress into bindable properties. On initialization it subscribes to the
 * mode's pre-therapy event, the circle's two progress events and the clipboard pre-store event,
 * calling each handler once to sync current state; uninitialization detaches the same handlers. A
 * provider caches one view model and matches only TherapyIMode.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.CBI.View;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.SpecificImpl.Modes;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base;

namespace Alsaren.Presentation.ViewModels.TouchPanel.CBI.TherapyI
{
    /// <summary>
    /// TherapyI模式界面逻辑。
    /// </summary>
    public class TherapyIModeViewModel : FlowViewModel
    {
        /// <summary>
        /// 当前持续时间的进度值。
        /// </summary>
        public int DurationTimeProgress { get; private set; }
        /// <summary>
        /// 当前间歇时间的进度值。
        /// </summary>
        public int IntervalTimeProgress { get; private set; }
        /// <summary>
        /// 间歇时间参数。
        /// </summary>
        public UpDownViewModel TimeInterval
        {
            // The "IntervalTime" key exists only because PreLoadParameters appends a parameter
            // with that name; the cast assumes it is an UpDownViewModel.
            get { return (UpDownViewModel) Paras["IntervalTime"]; }
        }
        /// <summary>
        /// 持续时间参数。
        /// </summary>
        public UpDownViewModel TimeDuration
        {
            get { return (UpDownViewModel) Paras["DurationTime"]; }
        }
        /// <summary>
        /// TherapyI开始结束命令。
        /// </summary>
        public ToggleCommand TherapyI { get; private set; }
        /// <summary>
        /// 退出TherapyI的操作。
        /// </summary>
        public CommandBase Quit { get; private set; }
        /// <summary>
        /// 保存预设。
        /// </summary>
        public CommandBase Save { get; private set; }
        /// <summary>
        /// TherapyI模式界面逻辑构造器。
        /// </summary>
        public TherapyIModeViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "TherapyI")
        {
            // The toggle only asks the mode to switch. Its label, icon and checked state are set
            // later by UpdateControlState.
            TherapyI = new ToggleCommand("Start", OnTherapyIStateChanged);

            Quit = new ButtonCommand("TherapyQuit", OnQuitTherapy) {Icon = IconEnum.ImagesReturnIcon};

            var service = ServiceManager.Instance.GetService<IProbeService>();
            // The Save button shows only when the probe service exists and reports ShowSaveButton,
            // so a missing service hides it. This is read once, at construction.
            var buttonEnable = service != null && service.ShowSaveButton;
            Save = new ButtonCommand("SavePreset", OnTherapyISave) {Icon = IconEnum.ImagesSavetopresetsIcon, IsVisible = buttonEnable};
        }

        /// <summary>
        /// 初始化。
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            var service = Mode as TherapyIMode;
            service.IsPreTherapyIChanged += OnIsPreTherapyIChanged;
            // The event fires only on later changes, so calling the handler directly brings the
            // controls in line with the mode's current state.
            OnIsPreTherapyIChanged(null, null);

            service.Circle.DurationTimeProgressChanged += OnCircleDurationTimeProgressChanged;
            service.Circle.IntervalTimeProgressChanged += OnCircleIntervalTimeProgressChanged;
            // Both progress handlers cast the sender to TherapyCircle, so the circle is passed
            // explicitly; the event args are unused.
            OnCircleDurationTimeProgressChanged(service.Circle, null);
            OnCircleIntervalTimeProgressChanged(service.Circle, null);

            var clip = ServiceManager.Instance.GetService<IClipboardService>();
            clip.PreStoreClipImage += OnPreStoreClipImage;
        }

        /// <summary>
        /// 模式退出。
        /// </summary>
        protected override void OnUninitialized(IMode oldMode)
        {
            // Removes, from the mode being left, the same handlers that OnInitialized attached.
            // This stops the cached view model from reacting to that mode's events.
            var service = oldMode as TherapyIMode;
            service.IsPreTherapyIChanged -= OnIsPreTherapyIChanged;
            service.Circle.DurationTimeProgressChanged -= OnCircleDurationTimeProgressChanged;
            service.Circle.IntervalTimeProgressChanged -= OnCircleIntervalTimeProgressChanged;

            var clip = ServiceManager.Instance.GetService<IClipboardService>();
            clip.PreStoreClipImage -= OnPreStoreClipImage;
            // The base is called only after this class's own handlers are detached.
            base.OnUninitialized(oldMode);
        }

        private void OnCircleDurationTimeProgressChanged(object sender, System.EventArgs e)
        {
            var circle = (TherapyCircle)sender;
            DurationTimeProgress = circle.DurationTimeProgress;
            // Raising the change notification after the copy makes bindings read the new value.
            RaisePropertyChanged(() => DurationTimeProgress);
        }

        private void OnCircleIntervalTimeProgressChanged(object sender, System.EventArgs e)
        {
            var circle = (TherapyCircle)sender;
            IntervalTimeProgress = circle.IntervalTimeProgress;
            RaisePropertyChanged(() => IntervalTimeProgress);
        }

        private void OnIsPreTherapyIChanged(object sender, System.EventArgs e)
        {
            UpdateControlState();
        }

        /// <summary>
        /// Used while therapy runs: it hides line density and acoustic power and locks the six
        /// up-down parameters. EnableParameter is its exact mirror.
        /// </summary>
        private void DisableParameter()
        {
            LineDensity.IsVisible = false;
            AcousticPower.IsVisible = false;
            Frequency.CanChangeIndex = false;
            PRF.CanChangeIndex = false;
            Sensitivity.CanChangeIndex = false;
            PacketSize.CanChangeIndex = false;
            TimeInterval.CanChangeIndex = false;
            TimeDuration.CanChangeIndex = false;
        }

        private void EnableParameter()
        {
            LineDensity.IsVisible = true;
            AcousticPower.IsVisible = true;
            Frequency.CanChangeIndex = true;
            PRF.CanChangeIndex = true;
            Sensitivity.CanChangeIndex = true;
            PacketSize.CanChangeIndex = true;
            TimeInterval.CanChangeIndex = true;
            TimeDuration.CanChangeIndex = true;
        }

        private void OnPreStoreClipImage(object sender, CancelEventArgs e)
        {
            // Clipboard capture is blocked only while this screen is visible. Setting Cancel makes
            // the clipboard service skip storing, and the status message appears only if a display
            // service is registered.
            if (IsVisible)
            {
                var display = ServiceManager.Instance.GetService<Infrastructure.Interfaces.IStatusInfoDisplay>();
                if (display != null)
                {
                    display.StatusText = TranslateHelper.Translate("KeyNotAvailable", true, false);
                }
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Reuses the inherited PacketSize and Sensitivity entries under new descriptions, with
        /// pulse-time and pulse-length adapters. It then appends two parameters whose names become
        /// the Paras keys read by TimeInterval and TimeDuration.
        /// </summary>
        protected override System.Collections.Generic.IList<Infrastructure.ViewModels.RedefineViewModels.NamedViewModelBase> PreLoadParameters()
        {
            var parameters = base.PreLoadParameters();

            foreach (var item in parameters)
            {
                if (item.Name == "PacketSize")
                {
                    item.Description = "PulseTime";
                    item.Adapter = new PulseTimeAdapter(RecordParams.BurstTime);
                }
                else if (item.Name == "Sensitivity")
                {
                    item.Description = "PulseLength";
                    item.Adapter = new PulseLengthAdapter(RecordParams.TherapyPulseLength);
                }
            }

            // These are added after the loop, so they keep their default description and adapter.
            parameters.Add(new UpDownViewModel("IntervalTime"));
            parameters.Add(new UpDownViewModel("DurationTime"));

            return parameters;
        }

        #region Command
        private void OnTherapyISave(object arg)
        {
            CBIViewModel.SaveUiParameters(Mode);
        }

        private void OnQuitTherapy(object agrs)
        {
            // Quitting only hides the mode when it exists and is visible. Therapy state and
            // parameters are left as they are.
            if (Mode != null)
            {
                if (Mode.Visible)
                {
                    Mode.Visible = false;                 
                }
            }
        }

        private void OnTherapyIStateChanged(object agrs)
        {
            // Toggles between pre-therapy and running. The mode's IsPreTherapyIChanged event then
            // drives UpdateControlState.
            var service = Mode as TherapyIMode;
            service.SwitchTherapyI();
        }
        #endregion

        public override void UpdateControlState()
        {
            base.UpdateControlState();

            if (Mode != null)
            {
                var pmg = ServiceManager.Instance.GetService<IProbeManager>();
                var scanImage = pmg.ScanImage;
                // isFreeze is true only when the live visual is the active one and it is not
                // frozen. When false, the pre-therapy branch below hides line density and acoustic
                // power again.
                bool isFreeze = scanImage.ActiveVisual == scanImage.LiveVisual && !scanImage.LiveVisual.Freezed;
                var mode = Mode as TherapyIMode;
                // Pre-therapy: the toggle offers Start, is unchecked, and the parameters are
                // editable. Running: it offers Stop, is checked, and the parameters are locked.
                if (mode.IsPreTherapyI)
                {
                    TherapyI.Description = "Start";
                    TherapyI.Icon = IconEnum.StartIcon;
                    TherapyI.IsChecked = false;
                    EnableParameter();
                    if (!isFreeze)
                    {
                        LineDensity.IsVisible = false;
                        AcousticPower.IsVisible = false;
                    } 
                }
                else
                {
                    TherapyI.Description = "Stop";
                    TherapyI.Icon = IconEnum.NoTestIcon;
                    TherapyI.IsChecked = true;
                    DisableParameter();
                }
            }
        }

        public override void UpdateBottomKeys()
        {
            // The list is rebuilt from scratch on each call. Image review views list the replay
            // commands, parameter views list the six therapy parameters, and any other NormalView
            // leaves BottomKeys empty.
            BottomKeys.Clear();
            List<NamedViewModelBase> list = new List<NamedViewModelBase>();
            switch (NormalView)
            {
                case PanelViewModeEnum.ImageSingleCyc:
                case PanelViewModeEnum.ImageList:
                    foreach (NamedViewModelBase visibleCommand in Parent.Visual.ImageRePlayCommands)
                    {
                        list.Add(visibleCommand);
                    }
                    break;
                case PanelViewModeEnum.BasicParameter:
                case PanelViewModeEnum.MoreParameter:
                    list.Add(Frequency);
                    list.Add(PRF);
                    list.Add(Sensitivity);
                    list.Add(PacketSize);
                    list.Add(TimeInterval);
                    list.Add(TimeDuration);
                    break;
            }
            BottomKeys.AddRange(list);
        }
    }
    #region TherapyI界面逻辑提供器。
    /// <summary>
    /// TherapyI界面逻辑提供器。
    /// </summary>
    public class TherapyIViewModelProvider : IModeViewModelProvider
    {
        private TherapyIModeViewModel _viewModel;

        /// <summary>
        /// 获取界面逻辑。
        /// </summary>
        /// <param name="parent">父界面。</param>
        /// <returns>界面逻辑。</returns>
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            // Created and initialized once on the first request. Later calls return the same
            // instance even when a different parent is passed.
            if (_viewModel == null)
            {
                _viewModel = new TherapyIModeViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }

        /// <summary>
        /// 匹配模式，只支持TherapyI这一模式。
        /// </summary>
        /// <param name="mode">模式实例。</param>
        /// <returns>是否是TherapyI这种模式。</returns>
        public bool Match(IMode mode)
        {
            // True only for TherapyIMode instances, so this provider serves no other mode.
            return mode is TherapyIMode;
        }
    }
    #endregion
}
