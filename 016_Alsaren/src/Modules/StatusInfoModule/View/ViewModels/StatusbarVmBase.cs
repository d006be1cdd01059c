/*
 * Base for status bar view models. It holds the current patient, exam and operator name, and
 * formats timestamps using the date, time and language settings from the system setting manager.
 * The constructor sets the format and culture once. It then keeps the format current by
 * subscribing to the Dateformat and Timeformat items. It fills OperatorName each time the UI
 * service reports a user logon. Derived classes call ToDisplayDate to render times and
 * UpdateDisplay to make bindings re-read CurrentDate.
 */
using System;
using System.Globalization;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.StatusInfoModule.View.ViewModels
{
    public abstract class StatusbarVmBase : ViewModel
    {
        private Alsaren.Modules.ExamInfoModule.PatientInfo _currentPatient;
        public Alsaren.Modules.ExamInfoModule.PatientInfo CurrentPatient
        {
            get { return this._currentPatient; }
            protected set
            {
                // This is a reference comparison, so assigning the same object again raises no
                // change notification.
                if (this._currentPatient == value)
                {
                    return;
                }

                this._currentPatient = value;
                this.RaisePropertyChanged(() => this.CurrentPatient);
            }
        }

        private Alsaren.Modules.ExamInfoModule.ExamInfo _currentExam;
        public Alsaren.Modules.ExamInfoModule.ExamInfo CurrentExam
        {
            get { return this._currentExam; }
            protected set
            {
                if (this._currentExam == value)
                {
                    return;
                }

                this._currentExam = value;
                this.RaisePropertyChanged(() => this.CurrentExam);
            }
        }

        /// <summary>
        /// Setting this raises no notification; CurrentDate reads it, so a new value reaches
        /// bindings only after UpdateDisplay.
        /// </summary>
        public string ClipImageDate { get; set; }

        public double CompanyLogoWidth { get; private set; }
        /// <summary>
        /// Derived classes may override this to supply another date string; the base returns
        /// ClipImageDate unchanged.
        /// </summary>
        public virtual string CurrentDate => this.ClipImageDate;

        public double HospitalLabelWidth { get; private set; }

        protected StatusbarVmBase(ILayoutSchema schema)
        {
            // With a null schema both widths stay at 0.
            if (schema != null)
            {
                this.CompanyLogoWidth = schema.CompanyLogoWidth;
                this.HospitalLabelWidth = schema.HospitalLabelWidth;
            }

            // The next call replaces this default with a format built from the settings, falling
            // back per part when a setting string is null.
            this._dateTimeFormat = "MM-dd-yyyy HH:mm";
            // Both handlers are called directly with null arguments so the format and culture are
            // set before any event fires; neither handler reads its arguments.
            this.OnDateTimeformatSelectValueChanged(null, null);
            this.OnLanguageValueChanged(null, null);
            var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var destItem = systemSetting.Parameters.GetItem("Dateformat");
            var timeItem = systemSetting.Parameters.GetItem("Timeformat");
            // A change to either setting rebuilds the whole combined format string.
            destItem.ValueChanged += this.OnDateTimeformatSelectValueChanged;

            timeItem.ValueChanged += this.OnDateTimeformatSelectValueChanged;
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            uiService.UserLogon += this.UIServiceUserLogon;
        }

        private void UIServiceUserLogon(object sender, EventArgs e)
        {
            var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // Reads the name of the repository's last logged-in user at the moment the event
            // fires.
            this.OperatorName = systemSetting.UserRepository.LastLoginUser.UserName;
        }

        private string _operatorName;
        public string OperatorName
        {
            get { return this._operatorName; }
            set
            {
                // There is no equality check, so every assignment raises PropertyChanged, even
                // with an unchanged name.
                this._operatorName = value;
                this.RaisePropertyChanged(() => this.OperatorName);
            }
        }

        private CultureInfo _culture;
        private string _dateTimeFormat;
        protected string ToDisplayDate(DateTime dateTime)
        {
            // Converts to local time before formatting, so a UTC value shows as local clock time
            // in the chosen culture.
            return dateTime.ToLocalTime().ToString(this._dateTimeFormat, this._culture);
        }
        
        void OnLanguageValueChanged(object sender, EventArgs e)
        {
            var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            string currentLanguageCulture = systemSetting.Parameters["Language"].GetAsString();
            // Only the exact value "Chinese" selects zh-CN; any other value falls back to en-US.
            if (currentLanguageCulture == "Chinese")
            {
                this._culture = CultureInfo.CreateSpecificCulture("zh-CN");
            }
            else
            {
                this._culture = CultureInfo.CreateSpecificCulture("en-US");
            }
        }

        private void OnDateTimeformatSelectValueChanged(object sender, EventArgs eventArgs)
        {
            var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var timeFormat = systemSetting.Parameters.GetItem("Timeformat").GetAsString();
            // The stored value "hh:mm-tt" becomes the .NET pattern "hh:mm tt", which is 12-hour
            // time with an AM/PM designator.
            if (timeFormat == "hh:mm-tt")
            {
                timeFormat = "hh:mm tt";
            }

            var dateFormat = systemSetting.Parameters.GetItem("Dateformat").GetAsString();
            // Date and time parts are joined with one space, and each falls back to its default
            // when null; for example, date "yyyy/MM/dd" with time "hh:mm-tt" gives "yyyy/MM/dd
            // hh:mm tt".
            this._dateTimeFormat = (dateFormat ?? "MM-dd-yyyy")
                                   + " "
                                   + (timeFormat ?? "HH:mm");
            Logger.WriteLineInfo("Date time format : {0}", this._dateTimeFormat);
        }

        protected void UpdateDisplay()
        {
            // Only CurrentDate is re-announced; patient and exam notify through their own setters.
            this.RaisePropertyChanged(() => this.CurrentDate);
        }
    }
}
