/*
 * Builds the patient information section of a report, including the obstetric date entries. From
 * the patient's OB info it creates LMP, BBT, gestational age and estimated due date entries. Only
 * entries that have data join PatientInfos, in the order GA, EDD, LMP, BBT, and the suffix
 * switches to BBT when a BBT date exists. The stored gestational age in days is split into week
 * and day values. A change to either value rebuilds the gestational age text. UpdateGestationalAge
 * switches that entry between a read-only display and a user-editable field.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using PatientInfo = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.PatientInfo;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    public partial class PatientInfoSectionViewModel : ViewModel
    {
        #region Private Fields

        /// <summary>
        /// Fetched once in the constructor. NameFormat reads the parameter's current Value on every
        /// get.
        /// </summary>
        private readonly EnumStringParameter _nameFormatPara;
        /// <summary>
        /// True when the patient data itself supplied a gestational age. UpdateGestationalAge uses
        /// it to decide whether to keep the entry after user-defined mode is turned off.
        /// </summary>
        private Boolean _hasGAPatientInfo;
        /// <summary>
        /// Shared entry: InitializeDueDate fills it, the week/day handler rewrites its text and
        /// UpdateGestationalAge renames, adds or removes it.
        /// </summary>
        private PatientInfoViewModel<String> _gestationalAge;

        #endregion Private Fields

        #region Public Properties

        public ObservableCollection<IPatientInfoViewModel> PatientInfos { get; private set; }

        /// <summary>
        /// Null and 0 both count as "no weeks" in the change handler and in ConvertGA.
        /// </summary>
        public PatientInfoViewModel<Nullable<Int32>> GestationalAgeWeek { get; private set; }

        public PatientInfoViewModel<Nullable<Int32>> GestationalAgeDay { get; private set; }

        public Boolean ShowNameFormat
        {
            // Recomputed on every read by comparing the current language string with "English".
            get { return TranslateHelper.CurrentLanguage == "English"; }
        }

        public String NameFormat
        {
            get
            {
                return $"Name Format: {_nameFormatPara.Value}";
            }
        }

        #endregion Public Properties

        #region Public Constructors

        public PatientInfoSectionViewModel(ReportData reportData, Boolean hasUserDefinedGestationalAge)
        {
            ISystemManager systemManager = AppManager.Instance.GetManager<ISystemManager>();
            // Looked up by the key "NameFormat"; NameFormat dereferences it, so it must be set
            // before any binding reads that property.
            _nameFormatPara = systemManager.GetParameter<EnumStringParameter>("NameFormat");
            Description = "PatientInformation";
            // reportData must be non-null, because its ReportInfo is passed straight on.
            Initialize(reportData.ReportInfo, hasUserDefinedGestationalAge);
        }

        #endregion Public Constructors

        /// <summary>
        /// Handles both week and day changes; when both are empty or zero the text is
        /// cleared.
        /// </summary>
        private void OnGestationalAgeDayPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Value changes rebuild the text; changes to other properties, such as Name, are
            // ignored.
            if (e.PropertyName == "Value")
            {
                // Examples with translated units: week null and day 3 give "3" + Day, week 5 and
                // day 0 give "5" + Week, and week 5 and day 2 give "5" + Week + "2" + Day.
                if ((GestationalAgeWeek.Value == null || GestationalAgeWeek.Value == 0) && (GestationalAgeDay.Value != null && GestationalAgeDay.Value != 0))
                {
                    _gestationalAge.Value = $"{GestationalAgeDay.Value}{TranslateHelper.Translate("Day")}";
                }
                else if (GestationalAgeWeek.Value != null && GestationalAgeWeek.Value != 0)
                {
                    if (GestationalAgeDay.Value == null || GestationalAgeDay.Value == 0)
                    {
                        _gestationalAge.Value = $"{GestationalAgeWeek.Value}{TranslateHelper.Translate("Week")}";
                    }
                    else
                    {
                        _gestationalAge.Value = $"{GestationalAgeWeek.Value}{TranslateHelper.Translate("Week")}{GestationalAgeDay.Value}{TranslateHelper.Translate("Day")}";
                    }
                }
                else
                {
                    _gestationalAge.Value = String.Empty;
                }
            }
        }
        /// <summary>
        /// 初始化DueDate
        /// </summary>
        /// <param name="patientInfo"></param>
        private void InitializeDueDate(PatientInfo patientInfo, Boolean hasUserDefinedGestationalAge)
        {
            // All four entries start read-only and visible; the OB info then decides visibility.
            PatientInfoViewModel<DateTime> lmp = new PatientInfoViewModel<DateTime>("LMP")
            {
                IsEnabled = false,
                IsVisible = true,
                PatientInfoType= PatientInfoType.LMP
            };

            PatientInfoViewModel<DateTime> bbt = new PatientInfoViewModel<DateTime>("BBT")
            {
                IsEnabled = false,
                IsVisible = true,
                PatientInfoType = PatientInfoType.BBT
            };

            // Suffix starts as "LMP" and changes to "BBT" when a BBT date exists.
            _gestationalAge = new PatientInfoViewModel<String>("GestationalAge")
            {
                IsEnabled = false,
                IsVisible = true,
                Suffix = "LMP",
                PatientInfoType = PatientInfoType.GA
            };

            PatientInfoViewModel<DateTime> estimateDueDate = new PatientInfoViewModel<DateTime>("EstimateDueDate")
            {
                IsEnabled = false,
                IsVisible = true,
                Suffix = "LMP",
                PatientInfoType = PatientInfoType.EDD
            };

            // Without OB info no date entry is added, _hasGAPatientInfo stays false and
            // UpdateGestationalAge is not called here.
            if (patientInfo.PatientObInfo != null)
            {
                // A missing date is stored as DateTime.MinValue and hidden; a present date is
                // converted to local time.
                lmp.Value = patientInfo.PatientObInfo.LMP == null ? DateTime.MinValue : patientInfo.PatientObInfo.LMP.Value.ToLocalTime();
                lmp.IsVisible = patientInfo.PatientObInfo.LMP != null;

                bbt.Value = patientInfo.PatientObInfo.BBT == null ? DateTime.MinValue : patientInfo.PatientObInfo.BBT.Value.ToLocalTime();
                bbt.IsVisible = patientInfo.PatientObInfo.BBT != null;

                // When both dates exist, BBT takes precedence for the GA and EDD suffix.
                if (bbt.IsVisible)
                {
                    _gestationalAge.Suffix = "BBT";
                    estimateDueDate.Suffix = "BBT";
                }

                Int32 age;
                String ga = String.Empty;
                if (patientInfo.PatientObInfo.GestationalAge != null)
                {
                    age = patientInfo.PatientObInfo.GestationalAge.Value;
                    // Example: 38 days gives 5 weeks 3 days, which also sets GestationalAgeWeek to
                    // 5 and GestationalAgeDay to 3.
                    ga = ConvertGA(age);
                }

                // Assigned after ConvertGA, so it replaces any text that the week/day handler
                // wrote while ConvertGA set those values.
                _gestationalAge.Value = ga;
                // An empty text, from a null age or an age of 0, hides the entry and records that
                // the patient data has no GA.
                _gestationalAge.IsVisible = !String.IsNullOrEmpty(_gestationalAge.Value);
                _hasGAPatientInfo = _gestationalAge.IsVisible;

                estimateDueDate.Value = patientInfo.PatientObInfo.EstimateDueDate == null ? DateTime.MinValue : patientInfo.PatientObInfo.EstimateDueDate.Value.ToLocalTime();
                estimateDueDate.IsVisible = patientInfo.PatientObInfo.EstimateDueDate != null;

                // The order of these adds sets the display order: GA, EDD, LMP, BBT.
                if (_gestationalAge.IsVisible)
                {
                    PatientInfos.Add(_gestationalAge);
                }

                if (estimateDueDate.IsVisible)
                {
                    PatientInfos.Add(estimateDueDate);
                }

                if (lmp.IsVisible)
                {
                    PatientInfos.Add(lmp);
                }

                if (bbt.IsVisible)
                {
                    PatientInfos.Add(bbt);
                }

                // Runs after the adds, so its Contains checks see the final list.
                UpdateGestationalAge(hasUserDefinedGestationalAge);
            }
        }

        /// <summary>
        /// Public, so it can switch modes later. It requires _gestationalAge and PatientInfos to
        /// exist already.
        /// </summary>
        public void UpdateGestationalAge(Boolean hasUserDefinedGA)
        {
            if (hasUserDefinedGA)
            {
                _gestationalAge.Name = "GestationalWeeks";
                _gestationalAge.IsVisible = true;
                _gestationalAge.IsEnabled = true;

                // The Contains check keeps repeated calls from adding the entry twice.
                if (!PatientInfos.Contains(_gestationalAge))
                {
                    PatientInfos.Add(_gestationalAge);
                }
            }
            else
            {
                // With patient GA data the entry stays and returns to its read-only name; without
                // it the entry is removed from the list.
                if (_hasGAPatientInfo)
                {
                    _gestationalAge.Name = "GestationalAge";
                    _gestationalAge.IsEnabled = false;
                }
                else
                {
                    if (PatientInfos.Contains(_gestationalAge))
                    {
                        PatientInfos.Remove(_gestationalAge);
                    }
                }
            }
        }

        /// <summary>
        /// Examples with translated units: 38 gives "5" + Week + "3" + Day, 14 gives "2" + Week, 4
        /// gives "4" + Day, and 0 gives an empty string.
        /// </summary>
        private String ConvertGA(Int32 age)
        {
            String ga = String.Empty;
            Int32 weeks = age / 7;
            Int32 days = age % 7;

            if (weeks == 0 && days != 0)
            {
                ga = $"{days}{TranslateHelper.Translate("Day")}";
            }
            else if (weeks != 0 && days == 0)
            {
                ga = $"{weeks}{TranslateHelper.Translate("Week")}";
            }
            else if (weeks != 0 && days != 0)
            {
                ga = $"{weeks}{TranslateHelper.Translate("Week")}{days}{TranslateHelper.Translate("Day")}";
            }

            // Zero parts are not written, so a previous week or day value is left as it was. Each
            // write raises Value notifications.
            if (weeks != 0)
            {
                GestationalAgeWeek.Value = weeks;
            }

            if (days != 0)
            {
                GestationalAgeDay.Value = days;
            }

            return ga;
        }
        public override void Dispose()
        {
            base.Dispose();
            // Detaches the shared handler from both the day and the week entries so that it no
            // longer fires.
            GestationalAgeDay.PropertyChanged -= OnGestationalAgeDayPropertyChanged;
            GestationalAgeWeek.PropertyChanged -= OnGestationalAgeDayPropertyChanged;
        }
    }
}
