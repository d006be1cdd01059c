/*
 * Provides the base view model for the patient windows: it holds the edited patient and exam, the
 * edit and display flags that the view binds to, and the command buttons that subclasses add to
 * InnerCommands. The constructor reads the product scene mode and language, and, when the cloud
 * option is on, follows two settings that together turn work orders on or off. Physician and
 * operator names are kept in static properties, so every window instance in the process shares
 * them; SetPreviousOperator stores them on save and ReadPreviousOperator copies them into the next
 * exam.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Alsaren.Devices;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.SystemServices;
using Alsaren.Infrastructure.DataTypes;
using static Alsaren.Models.Base.Probe;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Modules.ArchiveModule.View.Patient
{
	/// <summary>
	/// Patient window
	/// </summary>
	public class PatientWindowVM : ModalUiViewModel
	{
        /// <summary>
        /// When set, changes to the work-order settings no longer change CanShowPackage.
        /// </summary>
        protected bool IsEditStatus;
		private PatientInfo _tempPatient;
		private ExamInfo _tempExam;
        private bool _canEditPatient = false;
        private bool _canEditExam = false;
        private bool _canShowExam = false;

        /// <summary>
        ///     EnableWorkOrder
        /// </summary>
	    protected bool EnableWorkOrder;
        private bool _canShowObgynur;
        /// <summary>
        /// Constructor.
        /// </summary>
        internal PatientWindowVM()
        {
	        // Runs before the command setup, so IsNotChinese is set before any binding reads it.
	        this.CheckZoneVersion();
            InnerCommands = new ObservableCollection<ButtonCommand>();
            // Commands is a read-only view of InnerCommands, so buttons that subclasses add later
            // still show up.
            Commands = InnerCommands.AsReadOnly();
            UpdateGAByGaCommand = new Command("UpdateGAByGa", OnUpdateGAByGACommandExecuted);
            this.SceneMode = ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode");
            this.IsEditStatus = false;
            // Without the cloud option the two parameters stay null, the handler is never hooked,
            // and EnableWorkOrder stays false.
            var isCloudSupported = ResourceManager.GetValue<int>("Product-OptionalFeatures", "vCloud") == 1;
            if (isCloudSupported)
            {
                var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                if (systemSettingManager != null)
                {
                    this._enableWorkOrderPara = systemSettingManager.Parameters.GetItem<BoolParameter>("RdEnableWorkOrder");
                    this._enableRdPara = systemSettingManager.Parameters.GetItem<BoolParameter>("RdEnable");
                    this._enableWorkOrderPara.ValueChanged += this.OnEnableWorkOrderParameterValueChanged;
                    this._enableRdPara.ValueChanged += this.OnEnableWorkOrderParameterValueChanged;
                    // Called once directly so that EnableWorkOrder matches the current settings
                    // before any change event arrives.
                    this.OnEnableWorkOrderParameterValueChanged(this, EventArgs.Empty);


                }
            }
        }

        private readonly BoolParameter _enableWorkOrderPara;
        private readonly BoolParameter _enableRdPara;
        private bool _canShowPackage;
        /// <summary>
        /// EnableWorkOrder Parameter ValueChanged
        /// </summary>
        private void OnEnableWorkOrderParameterValueChanged(object sender, EventArgs e)
        {
            // Work orders need both settings on; turning either one off hides the package panel.
            EnableWorkOrder = _enableWorkOrderPara.Value && _enableRdPara.Value;
            if (!this.IsEditStatus)
            {
                this.CanShowPackage = EnableWorkOrder;
            }
        }
        public override void OnActive()
        {
            base.OnActive();
            var systemSettingsManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var dateformat = systemSettingsManager.Parameters.TryGetItem("Dateformat") as StringParameter;
            // Falls back to "MM-dd-yyyy" when the setting is missing or is not a StringParameter;
            // the value is read again on each activation.
            this.DateFormatString = dateformat != null ? dateformat.Value : "MM-dd-yyyy";
        }
        /// <summary>
        /// Static, so the values carry over from one window to the next for the life of the
        /// process.
        /// </summary>
        private static string PerformingPhysicianCookies
        {
            get;
            set;
        }
        private static string OperatorCookies
        {
            get;
            set;
        }
        private static string ReferringPhysicianCookies
        {
            get;
            set;
        }

        private void CheckZoneVersion()
        {
            var systemSettingsManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (systemSettingsManager != null)
            {
                var language = systemSettingsManager.Parameters["Language"].GetAsString();
                // Any language value other than "Chinese" sets the flag; with no settings service
                // it is false.
                IsNotChinese = language != "Chinese";
            }
            else
                IsNotChinese = false;
        }

        /// <summary>
        /// Get commands
        /// </summary>
        public ReadOnlyObservableCollection<ButtonCommand> Commands
        {
            get;
            private set;
        }

        protected ObservableCollection<ButtonCommand> InnerCommands
        {
            get;
            private set;
        }

		/// <summary>
		/// The patient
		/// </summary>
		public PatientInfo Patient
		{
			get
			{
			    return this._tempPatient;
			}
			protected set
			{
                // The check is by reference, so assigning a different but equal PatientInfo still
                // raises the change.
                if (!ReferenceEquals(_tempPatient, value))
                {
                    this._tempPatient = value;
                    this.RaisePropertyChanged(() => Patient);
                }
			}
		}

		/// <summary>
		/// Exam
		/// </summary>
		public ExamInfo Exam
		{
			get
			{
			    return _tempExam;
			}
			protected set
			{
			    if (!ReferenceEquals(_tempExam, value))
			    {
			        _tempExam = value;
			        // Uses the scene mode of the exam's own patient when there is one, and
			        // otherwise the product's mode; the OB/GYN/UR section shows only for mode 0.
			        int mode = this.SceneMode;
                    if (_tempExam != null && _tempExam.Patient != null)
                    {
                        mode = _tempExam.Patient.SceneMode;
                    }
			        CanShowOBGYNUR = mode == 0; 
			        this.RaisePropertyChanged(() => Exam);
			    }
			}
		}

		/// <summary>
		/// Whether the patient info can be edited.
		/// </summary>
		public bool CanEditPatient
		{
			get
			{
                return this._canEditPatient;
			}
			protected set
			{
                if (this._canEditPatient != value)
			    {
			        this._canEditPatient = value;
				    this.RaisePropertyChanged(() => CanEditPatient);
			    }
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the exam info can be edited.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance can edit exam; otherwise, <c>false</c>.
		/// </value>
		public bool CanEditExam
		{
			get
			{
                return this._canEditExam;
			}
			protected set
			{
                if (this._canEditExam != value)
			    {
			        this._canEditExam = value;
				    this.RaisePropertyChanged(() => CanEditExam);
			    }
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance can show exam.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance can show exam; otherwise, <c>false</c>.
		/// </value>
		public bool CanShowExam
		{
			get
			{
                return this._canShowExam;
			}
			protected set
			{
                if (this._canShowExam != value)
			    {
			        this._canShowExam = value;
				    this.RaisePropertyChanged(() => CanShowExam);
			    }
			}
		}

        public bool CanShowOBGYNUR
        {
            get { return this._canShowObgynur; }
            private set
            {
                if (this._canShowObgynur != value)
                {
                    this._canShowObgynur = value;
                    this.RaisePropertyChanged(() => this.CanShowOBGYNUR);
                }
            }
        }
        /// <summary>
        /// UpdateGAByGa Commanmd
        /// </summary>
        public Command UpdateGAByGaCommand { get; private set; }

        /// <summary>
        /// Update GA by lmp.
        /// </summary>
        /// <param name="obj">Must be an int, the value of new ga.</param>
        private void OnUpdateGAByGACommandExecuted(object obj)
        {
            // Ignores the call when there is no OB info or the argument is not a boxed int;
            // out-of-range values are dropped by IsValidGA.
            if (this.Exam != null && this.Exam.OBInfo != null && obj is int)
            {
                var newGaValue = (int)obj;
                if (PatientUtilities.IsValidGA(newGaValue))
                {
                    this.Exam.OBInfo.GestationalAge = newGaValue;
                }

            }
        }
        /// <summary>
        /// Gets a value indicating whether the language is not Chinese.
        /// </summary>
        /// <value><c>true</c> if the language is not Chinese; otherwise, <c>false</c>.</value>
        public bool IsNotChinese { get; private set; }

		/// <summary>
		/// Gets the scene mode.
		/// </summary>
		/// <value>The scene mode.</value>
		protected int SceneMode { get; private set; }

        /// <summary>
        /// It use for display exam package panel.
        /// </summary>
	    public bool CanShowPackage
	    {
            get
            {
                return this._canShowPackage;
            }
            set
            {
                if (this._canShowPackage != value)
                {
                    this._canShowPackage = value;
                    this.RaisePropertyChanged(() => this.CanShowPackage);
                }
            }
	    }

        /// <summary>
        /// Get perference Date Formate
        /// </summary>
	    private string _dateFormatString;
        public string DateFormatString
        {
            get
            {
                return this._dateFormatString;
            }
            set
            {
                if (this._dateFormatString != value)
                {
                    this._dateFormatString = value;
                    this.RaisePropertyChanged(() => this.DateFormatString);
                }
            }
        }

        /// <summary>
        /// Read previous exam operator information.
        /// </summary>
        /// <param name="info">Exam information.</param>
        public static void ReadPreviousOperator(ExamInfo info)
        {
            // Overwrites all three fields, including with null when nothing has been stored yet in
            // this process.
            info.PerformingPhysician = PerformingPhysicianCookies;
            info.ReferringPhysician = ReferringPhysicianCookies;
            info.Operator = OperatorCookies;
        }

        /// <summary>
        /// Store current exam operator information as cookies for the next exam.
        /// </summary>
        /// <param name="info">Current Exam information.</param>
        public static void SetPreviousOperator(ExamInfo info)
        {
            // Stored values reach every later window through ReadPreviousOperator, whichever
            // patient it opens.
            PerformingPhysicianCookies = info.PerformingPhysician;
            ReferringPhysicianCookies = info.ReferringPhysician;
            OperatorCookies = info.Operator;
        }
       
    }
}
