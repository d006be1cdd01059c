/*
 * Shows the machine trial licence state in the licence window and handles the window's three
 * buttons. The constructor reads demo mode and the dongle id from the licence manager service,
 * builds the commands and then calls UpdateLicense. UpdateLicense fills the date range, the title
 * and the ContinueTrial state, but only when the machine trial has expired. Each button handler
 * works through the licence manager or a runtime resource and then raises ApplyLicenseExecuted so
 * the owner can react.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.LogonModule.Logon;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.Licensing;
using static Alsaren.Services.SystemServices.Licensing.ProductMeta;

namespace Alsaren.Modules.LogonModule.Logon
{
    public class LicenseWindowViewModel : ViewModel
    {
        /// <summary>
        /// Fetched once from ServiceManager in the constructor; MachineTrialExpired and every
        /// handler read the licence manager through this field.
        /// </summary>
        private readonly ILicenseManager _licenseManager;

        // ReSharper disable once InconsistentNaming
        private string _title;
        private bool _isTrialModeStart;
        private string _licenseDateTime;

        /// <summary>
        /// Raised by all three command handlers once their work is done, with this view model as
        /// sender.
        /// </summary>
        public event EventHandler ApplyLicenseExecuted;

        public bool DemoLicenseAvailable { get; private set; }

        public string DemoInfo { get; private set; }

        public string DongleId { get; private set; }

        /// <summary>
        /// Holds "start ~ end" with both dates as yyyy-MM-dd, plus the bracketed period name when
        /// the trial has not started; it is empty when no trial can be started.
        /// </summary>
        public string LicenseDateTime
        {
            get { return _licenseDateTime; }
            private set
            {
                if (!string.Equals(_licenseDateTime, value))
                {
                    _licenseDateTime = value;
                    RaisePropertyChanged(() => LicenseDateTime);
                }

            }
        }

        public string LicenseStr { get; set; }

        public ButtonCommand ApplyLicense { get; private set; }

        public ButtonCommand StartTrialMode { get; private set; }

        public ButtonCommand ContinueTrial { get; private set; }

        //ReSharper disable once InconsistentNaming
        public bool MachineTrialExpired
        {
            get { return _licenseManager.MachineTrialExpired; }
        }

        /// <summary>
        /// Only used when <see cref="LicenseDateTime"/> is visible
        /// </summary>
        public bool IsTrialModeStart
        {
            get { return _isTrialModeStart; }
            private set
            {
                if (_isTrialModeStart != value)
                {
                    _isTrialModeStart = value;
                    RaisePropertyChanged(() => IsTrialModeStart);
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        public string Title
        {
            get { return _title; }
            private set
            {
                if (!string.Equals(_title, value))
                {
                    _title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        public LicenseWindowViewModel()
        {
            _licenseManager = ServiceManager.Instance.GetService<ILicenseManager>();
            DemoLicenseAvailable = _licenseManager.DemoMode;
            if (DemoLicenseAvailable)
            {
                DemoInfo = "Demo mode";
            }
            DongleId = _licenseManager.DongleId;
            ApplyLicense = new ButtonCommand("ApplyLicense", OnApplyLicense) {Description = "ApplyLicense" };
            StartTrialMode = new ButtonCommand("StartTrialMode", OnStartTrialMode) {Description = "IKnow" };
            ContinueTrial = new ButtonCommand("ContinueTrial", OnContinueTrial) { Description = "ContinueTrial" };
            // Must run after the commands are built, because UpdateLicense sets
            // ContinueTrial.IsEnabled and IsVisible.
            UpdateLicense();
        }


        /// <summary>
        /// When the machine trial has not expired, nothing is changed and every property keeps its
        /// current value.
        /// </summary>
        private void UpdateLicense()
        {
            if (_licenseManager.MachineTrialExpired)
            {
                var isTrialMode = _licenseManager.GetMachineTrialLicense(out var success);
                // A successful read whose period is Forever counts as a state where no trial can
                // be started: the range is blanked, the invalid title is set and ContinueTrial is
                // hidden.
                var unableInitTrial = success && isTrialMode.ValidPeriod == ValidPeriodEnum.Forever;
                if (unableInitTrial)
                {
                    IsTrialModeStart = true;
                    LicenseDateTime = string.Empty;
                    Title = "InvalidLicense";
                    ContinueTrial.IsEnabled = ContinueTrial.IsVisible = false;
                    return;
                }
                IsTrialModeStart = isTrialMode.IsStartUse;
                var startDateTime = isTrialMode.StartDateTime;
                var tips = string.Empty;
                // For a trial that has not started, the range is projected from now, so the user
                // sees the span that starting it would cover, tagged with the translated period
                // name.
                if (!IsTrialModeStart)
                {
                    startDateTime = DateTime.Now;
                    tips = $"[{TranslateHelper.Translate(TrialLicence.ToPeriodString(isTrialMode.ValidPeriod))}]";
                }

                var endDateTime = TrialLicence.To(startDateTime, isTrialMode.ValidPeriod);
                LicenseDateTime = string.Format("{0} ~ {1}{2}",
                    startDateTime.ToString("yyyy-MM-dd"),
                    endDateTime.ToString("yyyy-MM-dd"),
                    tips);
                Title = IsTrialModeStart ? "MachineTrialExpiredTitle" : "StartMachineTrial";
                //如果病例到期，但是加上了额外的试用天数，可以继续试用。
                var extraTrialDays = ResourceManager.GetValue("FactoryDebug", "ExtraTrialDays", 3);
                // ContinueTrial is offered only for a started trial, only when ExtraTrialDays
                // (default 3) is from 1 to 30, and only while now is before the end date plus
                // those days. For example, with 3 extra days a trial that ended two days ago still
                // shows the button, and one that ended four days ago does not.
                ContinueTrial.IsEnabled = ContinueTrial.IsVisible = IsTrialModeStart && extraTrialDays > 0 && extraTrialDays <= 30 &&
                                                                    DateTime.Now < endDateTime.AddDays(extraTrialDays);
            }
        }

        private void OnStartTrialMode(object obj)
        {
            // Starts the trial without calling UpdateLicense, so the displayed range is not
            // recomputed here.
            _licenseManager.StartMachineTrialMode();
            OnApplyLicenseExecuted();
        }

        //ReSharper disable once InconsistentNaming
        private void OnContinueTrial(object obj)
        {
            // Copies the configured ExtraTrialDays (default 3) into a runtime resource under the
            // same key before the owner is notified.
            ResourceManager.SetRuntimeResource("ExtraTrialDays", ResourceManager.GetValue("FactoryDebug", "ExtraTrialDays", 3));
            OnApplyLicenseExecuted();
        }

        private void OnApplyLicense(object obj)
        {
            // Applies the text in LicenseStr, then recomputes the display state before the event
            // fires, so event handlers see the updated properties.
            var result = _licenseManager.ApplyLicence(LicenseStr, false, LicenseEncodingCommand.Modules);
            UpdateLicense();
            OnApplyLicenseExecuted();
        }

        private void OnApplyLicenseExecuted()
        {
            ApplyLicenseExecuted?.Invoke(this, EventArgs.Empty);
        }
    }
}
