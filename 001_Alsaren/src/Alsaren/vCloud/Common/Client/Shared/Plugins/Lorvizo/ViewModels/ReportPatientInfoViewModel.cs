/*
 * Turns a report's patient and physician data into ready-to-show label strings. Each setter stores
 * the raw value, and each getter puts the translated label in front of it, so a binding reads
 * label plus value. The constructor fills the fields from a ReportInfo and uses "NoValue" text or
 * empty strings when PatientInfo is missing. The physician fields are copied either way. A null
 * report leaves every raw value null, so the getters return only their labels.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class ReportPatientInfoViewModel : ViewModel
    {
        #region members

        /// <summary>
        /// Raw values without labels; the getters add the labels on each read.
        /// </summary>
        private string _patientId;
        private string _patientName;
        private string _age;
        private string _gender;
        private string _examDate;
        private string _performingPhysician;
        private string _referringPhysician;
        private string _operatorPhysician;

        #endregion

        #region Properties

        /// <summary>
        /// The getter joins the translation of "PatientID" with the raw value; a null value yields
        /// just the label, because string concatenation treats null as empty. Notification fires
        /// only when the raw value differs.
        /// </summary>
        public string PatientId
        {
            get
            {
                return TranslateHelper.Translate("PatientID") + _patientId;
            }

            set
            {
                if (_patientId != value)
                {
                    _patientId = value;
                    OnPropertyChanged(() => PatientId);
                }
            }
        }

        public string PatientName
        {
            get
            {
                return TranslateHelper.Translate("Name") + _patientName;
            }

            set
            {
                if (_patientName != value)
                {
                    _patientName = value;
                    OnPropertyChanged(() => PatientName);

                }
            }
        }

        /// <summary>
        /// Holds the text of report.Age; the label is added on read.
        /// </summary>
        public string Age
        {
            get
            {
                return TranslateHelper.Translate("Age") + _age;
            }

            set
            {
                if (_age != value)
                {
                    _age = value;
                    OnPropertyChanged(() => Age);
                }
            }
        }

        public string Gender
        {
            get
            {
                return TranslateHelper.Translate("Gender") + _gender;
            }

            set
            {
                if (_gender != value)
                {
                    _gender = value;
                    OnPropertyChanged(() => Gender);
                }
            }
        }

        /// <summary>
        /// Holds the date already formatted by the constructor.
        /// </summary>
        public string ExamDate
        {
            get
            {
                return TranslateHelper.Translate("ExamDate") + _examDate;
            }

            set
            {
                if (_examDate != value)
                {
                    _examDate = value;
                    OnPropertyChanged(() => ExamDate);
                }
            }
        }
        public string PerformingPhysician
        {
            get
            {
                return TranslateHelper.Translate("PerformingPhysician") + _performingPhysician;
            }

            set
            {
                if (_performingPhysician == value)
                {
                    return;
                }
                _performingPhysician = value;
                OnPropertyChanged(() => PerformingPhysician);
            }
        }

        public string ReferringPhysician
        {
            get
            {
                return TranslateHelper.Translate("ReferringPhysician") + _referringPhysician;
            }

            set
            {
                if (_referringPhysician == value)
                {
                    return;
                }
                _referringPhysician = value;
                OnPropertyChanged(() => ReferringPhysician);
            }
        }
        /// <summary>
        /// The translation key is "Operator", not the property name.
        /// </summary>
        public string OperatorPhysician
        {
            get
            {
                return TranslateHelper.Translate("Operator") + _operatorPhysician;
            }

            set
            {
                if (_operatorPhysician == value)
                {
                    return;
                }
                _operatorPhysician = value;
                OnPropertyChanged(() => OperatorPhysician);
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// A null report returns at once and every field stays null.
        /// </summary>
        public ReportPatientInfoViewModel(ReportInfo report)
        {
            if (report == null)
                return;
            if (report.PatientInfo != null)
            {
                PatientId = report.PatientInfo?.PatientId;

                PatientName = GetPatientName(report.PatientInfo?.FirstName, report.PatientInfo?.LastName);

                // Age and ExamDate come from the report itself, not from PatientInfo, yet they are
                // set only when PatientInfo exists.
                Age = report.Age.ToString();

                Gender = GetGender(report.PatientInfo?.IsMale);

                // In a custom format the "/" is replaced by the current culture's date separator,
                // so the result is "yyyy/MM/dd" only where that separator is "/".
                ExamDate = report.ExamDate.ToString("yyyy/MM/dd");
            }
            else
            {
                // Without PatientInfo, id, age and date are empty, while name and gender get the
                // translated "NoValue".
                PatientId = string.Empty;

                PatientName = TranslateHelper.Translate("NoValue");

                Age = string.Empty;

                Gender = TranslateHelper.Translate("NoValue");

                ExamDate = string.Empty;
            }

            // The physician names are copied whether or not PatientInfo exists.
            ReferringPhysician = report.ReferringPhysician;

            PerformingPhysician = report.PerformingPhysician;

            OperatorPhysician = report.OperatorPhysician;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Returns "NoValue" only when both parts are blank. Otherwise the parts are joined with no
        /// separator, so first "A" and last "B" give "AB" in English and "BA" in any other
        /// language. A single part such as last "B" gives "B".
        /// </summary>
        private string GetPatientName(string firstName, string lastName)
        {
            if (string.IsNullOrWhiteSpace(firstName) && string.IsNullOrWhiteSpace(lastName))
            {
                return TranslateHelper.Translate("NoValue");
            }

            // A case-sensitive match on "English"; any other language value, including other
            // casing, selects last-name-first.
            if (!TranslateHelper.CurrentLanguage.Equals("English"))
            {
                return $"{lastName}{firstName}";
            }

            return $"{firstName}{lastName}";
        }

        /// <summary>
        /// Null gives "NoValue", false gives "Female" and true gives "Male", each translated.
        /// </summary>
        private string GetGender(bool? isMale)
        {
            if (!isMale.HasValue)
            {
                return TranslateHelper.Translate("NoValue");
            }
            return !isMale.Value ? TranslateHelper.Translate("Female") : TranslateHelper.Translate("Male");
        }

        /// <summary>
        /// Builds the same translated-label-plus-value form the property getters use.
        /// </summary>
        private string GetFormatedText(string name,string value)
        {
            return $"{TranslateHelper.Translate(name)}{value}";
        }
        #endregion
    }
}
