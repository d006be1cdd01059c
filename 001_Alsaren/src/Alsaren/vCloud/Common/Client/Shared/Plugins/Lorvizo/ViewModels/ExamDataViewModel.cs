/*
 * Wraps one ExamData record for display in a list. It exposes the record's fields, turns the
 * record's preview-image and download-state events into property-change notifications on the main
 * dispatcher, and opens the exam when OpenCommand runs. Opening goes to the carotid manager, or,
 * for the four listed video data types, to a measure display page followed by a display-channel
 * request. PatienInfoProperties turns the patient info into label/value pairs and masks ID and
 * name unless the current account has high permission. Dispose detaches the two event handlers the
 * constructor subscribes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class ExamDataViewModel : ViewModel
    {
        private readonly ExamData _examData;
        private readonly IPlatformManager _platformManager;
        private readonly IExamRecordManager _examRecordManager;
        private bool _isSelected;
        /// <summary>
        /// When true, ExamData event notifications are passed on only if this record belongs to the
        /// exam record currently selected in IExamRecordManager.
        /// </summary>
        private readonly bool _hostIsLorvizo;

        public string Id => _examData.Id;

        public string Application => _examData.Application;

        public byte[] PreviewImageBytes => _examData.PreviewImageBytes;

        public DownloadState DownloadState => _examData.DownloadState;

        public bool IsCine => _examData.IsMovie;

        public ExamData Model => _examData;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Raises IsSelected only on a real change, so setting the same value twice fires
                // no notification.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged(() => IsSelected);
                }
            }
        }

        public int Index => _examData.Index;

        /// <summary>
        /// Each read calls LoadPatientDetailes and returns a new list, so bindings always see
        /// current patient info but pay for a rebuild on every get.
        /// </summary>
        public IEnumerable<PatienInfoProperty> PatienInfoProperties => LoadPatientDetailes(_examData.PatientInfo);


        public ICommand OpenCommand { get; }

        /// <summary>
        /// The managers are fetched from AppManager here, so they must be registered before any
        /// instance is created. The two subscriptions made below keep this instance reachable from
        /// examData until Dispose removes them.
        /// </summary>
        public ExamDataViewModel(ExamData examData, bool hostIsLorvizo)
        {
            _hostIsLorvizo = hostIsLorvizo;
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();
            OpenCommand = new RelayCommand(OnExecuteOpen);

            _examData = examData;
            _examData.PreviewImageChanged += OnPreviewImageChanged;
            _examData.DownloadStateChanged += OnDownloadStateChanged;
        }

        public ExamData GetExamData()
        {
            return _examData;
        }

        /// <summary>
        /// Being async void and run from RelayCommand, nothing awaits this method, so every
        /// exception, including those from awaited calls, is caught here and only logged. On a
        /// non-carotid build, data types outside the four listed match no branch and nothing opens.
        /// </summary>
        private async void OnExecuteOpen()
        {
            try
            {
                var uiManager = AppManager.Instance.GetManager<IUIManager>();

                // The carotid build's exams are carotid 3D scans: they open in the carotid display.
                if (_platformManager.IsCarotidOem)
                {
                    await AppManager.Instance.GetManager<ICarotidManager>().ShowExamDataAsync(_examData);
                }
                else if (_examData.DataType == VidType.AlsarenVidMovie ||
                    _examData.DataType == VidType.AlsarenVidSingle ||
                    _examData.DataType == VidType.ThirdVidMovie ||
                    _examData.DataType == VidType.ThirdVidSingle)
                {
                    var displayPageViewModel = new MeasureDisplayPageViewModel(this);
                    // The page is shown before the display channel is requested. Because of
                    // ConfigureAwait(false), the code after this await may continue on a
                    // thread-pool thread rather than the UI thread.
                    await uiManager.ShowPageAsync<IAlsarenDisplayPageViewModel>(displayPageViewModel, false, true).ConfigureAwait(false);
                    // Only the exact parameter value "Quality" selects ImageQuality.High; any
                    // other value selects Low.
                    var imageQuality = AppManager.Instance.GetManager<ISystemManager>().GetParameter<EnumStringParameter>("ImageProcessingPriorType").Value == "Quality"
                        ? ImageQuality.High
                        : ImageQuality.Low;
                    await
                        AppManager.Instance.GetManager<IDisplayChannelManager>()
                            .RequestCreateDisplayChannelAsync(_examData, imageQuality);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("ShowDisplayPage Exception: {0}", ex));
            }
        }

        /// <summary>
        /// When hosted as Lorvizo, only the exam record currently selected refreshes. Otherwise
        /// every instance refreshes. The event may be raised off the UI thread, so the notification
        /// is marshalled to the main dispatcher.
        /// </summary>
        private void OnDownloadStateChanged(object sender, EventArgs eventArgs)
        {
            var examRecord = _examRecordManager.SelectedExamRecord;
            if (!_hostIsLorvizo || (_hostIsLorvizo && examRecord != null && _examData.ExamRecordId == examRecord.Id))
            {
                // Invoke is synchronous, so the thread raising the event waits until the UI thread
                // has processed the notification.
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    OnPropertyChanged(() => DownloadState);
                });
            }
        }

        private void OnPreviewImageChanged(object sender, EventArgs eventArgs)
        {
            // The selected-record filter applies on PC only. On any other OS type, every instance
            // raises PreviewImageBytes whatever the selection.
            if (_platformManager.OSType == OSType.PC)
            {
                var examRecord = _examRecordManager.SelectedExamRecord;
                if (!_hostIsLorvizo || (_hostIsLorvizo && examRecord != null && _examData.ExamRecordId == examRecord.Id))
                {
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        OnPropertyChanged(() => PreviewImageBytes);
                    });
                }
            }
            else
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    OnPropertyChanged(() => PreviewImageBytes);
                });
            }
        }

        /// <summary>
        /// Without removing these handlers, the ExamData would keep this view model alive and keep
        /// raising notifications into it. Removing a handler that is not attached does nothing, so
        /// a second call has no effect.
        /// </summary>
        public override void Dispose()
        {
            _examData.PreviewImageChanged -= OnPreviewImageChanged;
            _examData.DownloadStateChanged -= OnDownloadStateChanged;
        }

        /// <summary>
        /// Builds rows in a fixed order: PatientID always, then each optional field only when it
        /// has a value, then obstetric fields when PatientObInfo is non-null and urology fields
        /// when PatientUrInfo is non-null. Only ID and name pass through permission masking; other
        /// values appear as stored.
        /// </summary>
        private static IEnumerable<PatienInfoProperty> LoadPatientDetailes(PatientInfo patientInfo)
        {
            var patientInfoItems = new List<PatienInfoProperty>();

            // PatientID is added even when empty; GetPatientInfoByUserPermission then returns the
            // translated "NoValue" text.
            patientInfoItems.Add(new PatienInfoProperty("PatientID",
                GetPatientInfoByUserPermission(patientInfo.PatientId)));

            if (!string.IsNullOrEmpty(patientInfo.PatientName))
            {
                patientInfoItems.Add(new PatienInfoProperty("Name",
                    GetPatientInfoByUserPermission(patientInfo.PatientName)));
            }

            if (patientInfo.IsMale.HasValue)
            {
                patientInfoItems.Add(new PatienInfoProperty("Gender",
                    TranslateHelper.Translate(patientInfo.IsMale.Value ? "Male" : "Female")));
            }

            if (patientInfo.Birthday.HasValue)
            {
                // Uses a yyyy/MM/dd custom pattern, in which '/' becomes the current culture's
                // date separator, while LMP, BBT and EDD below use the culture's short date
                // format. All of these dates are converted to local time first.
                patientInfoItems.Add(new PatienInfoProperty("Birthday",
                    patientInfo.Birthday.Value.ToLocalTime().ToString("yyyy/MM/dd")));
                // Age is computed from the same local-time birthday, so it agrees with the
                // displayed date.
                patientInfoItems.Add(new PatienInfoProperty("Age",
                    GetAge(patientInfo.Birthday.Value.ToLocalTime()).ToString(CultureInfo.InvariantCulture)));
            }

            if (patientInfo.Weight.HasValue)
            {
                // ToString on the nullable formats with the current culture, unlike the invariant
                // formatting used for the counts below.
                patientInfoItems.Add(new PatienInfoProperty("Weight", patientInfo.Weight.ToString()));
            }

            if (patientInfo.Height.HasValue)
            {
                patientInfoItems.Add(new PatienInfoProperty("Height", patientInfo.Height.ToString()));
            }


            var patientOBInfo = patientInfo.PatientObInfo;
            if (patientOBInfo != null)
            {
                if (patientOBInfo.LMP.HasValue)
                {
                    patientInfoItems.Add(new PatienInfoProperty("LMP",
                        patientOBInfo.LMP.Value.ToLocalTime().ToShortDateString()));
                }

                if (patientOBInfo.BBT.HasValue)
                {
                    patientInfoItems.Add(new PatienInfoProperty("BBT",
                        patientOBInfo.BBT.Value.ToLocalTime().ToShortDateString()));
                }

                if (patientOBInfo.EstimateDueDate.HasValue)
                {
                    patientInfoItems.Add(new PatienInfoProperty("EDD",
                        patientOBInfo.EstimateDueDate.Value.ToLocalTime().ToShortDateString()));
                }

                if (patientOBInfo.FetusNumber.HasValue)
                {
                    patientInfoItems.Add(new PatienInfoProperty("Fetus", patientOBInfo.FetusNumber.Value.ToString(CultureInfo.InvariantCulture)));
                }

                if (patientOBInfo.GestationalAge.HasValue)
                {
                    var ga = string.Empty;
                    // GestationalAge is a day count split into weeks and remaining days. For
                    // example, 45 gives 6 weeks and 3 days, shown as 6, the translated Week text,
                    // 3, then the translated Day text, while 14 gives only the week part. A value
                    // of 0 matches no branch, so GA is still added with an empty string.
                    var weeks = patientOBInfo.GestationalAge.Value / 7;
                    var days = patientOBInfo.GestationalAge.Value % 7;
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
                    patientInfoItems.Add(new PatienInfoProperty("GA", ga));
                }

                if (patientOBInfo.Gravida.HasValue)
                {
                    patientInfoItems.Add(new PatienInfoProperty("Gravida",
                        patientOBInfo.Gravida.Value.ToString(CultureInfo.InvariantCulture)));
                }

                if (patientOBInfo.Para.HasValue)
                {
                    patientInfoItems.Add(new PatienInfoProperty("Para",
                        patientOBInfo.Para.Value.ToString(CultureInfo.InvariantCulture)));
                }

                if (patientOBInfo.AB.HasValue)
                {
                    patientInfoItems.Add(new PatienInfoProperty("AB", patientOBInfo.AB.Value.ToString(CultureInfo.InvariantCulture)));
                }

                if (!string.IsNullOrEmpty(patientOBInfo.Ectopic))
                {
                    patientInfoItems.Add(new PatienInfoProperty("Ectopic", patientOBInfo.Ectopic));
                }
            }

            var patientUrInfo = patientInfo.PatientUrInfo;
            if (patientUrInfo != null)
            {
                if (patientUrInfo.PSA.HasValue)
                {
                    patientInfoItems.Add(new PatienInfoProperty("PSA",
                        patientUrInfo.PSA.Value.ToString(CultureInfo.InvariantCulture)));
                }
                if (patientUrInfo.PPSACoefficient.HasValue)
                {
                    patientInfoItems.Add(new PatienInfoProperty("PPSACoefficient",
                        patientUrInfo.PPSACoefficient.Value.ToString(CultureInfo.InvariantCulture)));
                }
            }
            return patientInfoItems;
        }

        /// <summary>
        /// Subtracts the birth year from the current year, then one more if this year's anniversary
        /// is still ahead. Someone born in year Y, checked in year Y+30 before their birthday, gets
        /// 30 and then 29. Only dates are compared, so on the birthday itself the full count
        /// stands.
        /// </summary>
        private static int GetAge(DateTime birthday)
        {
            var today = DateTime.Today;
            var age = today.Year - birthday.Year;
            if (birthday.Date > today.AddYears(-age))
            {
                age--;
            }
            return age;
        }

        /// <summary>
        /// Blank or whitespace input returns the translated "NoValue" text before permissions are
        /// checked. For an account with UserPermissions.High the value comes back unchanged.
        /// Otherwise, including when there is no account detail, a prefix is kept and every
        /// remaining character becomes an asterisk, so the length is preserved.
        /// </summary>
        public static string GetPatientInfoByUserPermission(string patientValue, int setonlydisplayInfoLength = -1)
        {
            if (string.IsNullOrWhiteSpace(patientValue))
            {
                return TranslateHelper.Translate("NoValue");
            }

            var accountDetail = AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail;
            if (accountDetail != null && accountDetail.UserPermission == UserPermissions.High)
            {
                return patientValue;
            }

            var length = patientValue.Length;
            // With the default negative argument, the prefix is a third of the length and at least
            // 1: a 6-character value keeps 2 characters plus 4 asterisks, and a 2-character value
            // keeps 1. With any non-negative argument the prefix is 3, or 1 when the value is
            // shorter than 3 characters; only the argument's sign matters.
            var onlydisplayInfoLength = setonlydisplayInfoLength < 0 ? (length / 3 == 0 ? 1 : length / 3) : (length / 3 == 0 ? 1 : 3);
            var sourceChar = new string('*', length - onlydisplayInfoLength);

            return string.Format("{0}{1}", patientValue.Substring(0, onlydisplayInfoLength), sourceChar);
        }

        private class UpdateProperty
        {
            public UpdateProperty(UpdatePropertyEnum type)
            {
                Type = type;
            }

            internal UpdatePropertyEnum Type { get; }
        }

        private enum UpdatePropertyEnum
        {
            ThumbnailImage,
            DownloadState
        }
    }
}
