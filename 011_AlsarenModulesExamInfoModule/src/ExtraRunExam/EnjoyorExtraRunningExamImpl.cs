/*
 * Reads a scanned bar code, fetches the matching patient record from the Enjoyor service and
 * publishes it as extra patient info. NeedSkip filters scans first. It drops them while the user
 * is logged off, a modal message box is active or a wizard is open, and it drops the same code
 * repeated within the configured interval. HandleId admits one retrieval at a time through a
 * lock-guarded flag and runs OnHandleBarCode on a background task manager, whose finished callback
 * clears the flag. OnHandleBarCode fills ExtraPatienInfo through GetPatienInfo, reports progress
 * in the status bar and raises OnPatientChanged only on success.
 */
using System;
using Enjoyor;
using UtilityService;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.MessageService;

namespace Alsaren.Modules.ExamInfoModule.ExtraRunExam
{
    public class EnjoyorExtraRunningExamImpl : ExtraRunningExamImplBase
    {
        #region 常量定义

        /// <summary>
        /// Keys under which GetPatienInfo registers each field of the retrieved record;
        /// GetInternalKey maps the generic keys onto some of them.
        /// </summary>
        public const string AppCodeKey = "AppCode";
        public const string OutBufferKey = "OutBuffer";
        public const string PatientIdKey = "PatientId";
        public const string CheckIdKey = "CheckId";
        public const string PatientNameKey = "PatientName";
        public const string BirthOfDateKey = "BirthOfDate";
        public const string GenderTypeKey = "GenderType";
        public const string CheckDateTimeKey = "CheckDateTime";
        public const string PerformingPhysicianIdKey = "PerformingPhysicianId";
        public const string PerformingPhysicianKey = "PerformingPhysician";
        public const string ProjectIdKey = "ProjectId";
        public const string ProjectNameKey = "ProjectName";
        public const string PatientTypeKey = "PatientType";
        public const string BarCodeKey = "BarCode";
        public const string ReportPathKey = "ReportPath";

        #endregion

        /// <summary>
        /// Seconds during which a rescan of the same code is ignored, read from the BarCodeReader
        /// section with 6 as the default.
        /// </summary>
        private readonly int _repeatBarCodeInterval;
        private readonly EnjoyorMedi _enjoyorMedi;
        /// <summary>
        /// Code and start time of the latest retrieval; OnHandleBarCode writes them on the task
        /// thread and NeedSkip reads them.
        /// </summary>
        private string _lastBarCode;
        private DateTime _lastBarCodeTime;
        /// <summary>
        /// True from the moment HandleId admits a scan until OnHandleBarCodeFinished runs; it is
        /// read and written only under _rootLock.
        /// </summary>
        private bool _patientInfoRetrieving;
        private readonly object _rootLock = new object();

        public EnjoyorExtraRunningExamImpl()
        {
            _enjoyorMedi = new EnjoyorMedi();

            // With these starting values, only an empty code could count as a repeat during the
            // first interval after construction.
            _lastBarCodeTime = DateTime.Now;
            _lastBarCode = String.Empty;
            _repeatBarCodeInterval = ResourceManager.GetValue("BarCodeReader", "IgnoreRepeatBarCodeTime", 6);
        }

        /// <summary>
        /// Non-string ids are never skipped, and HandleId then ignores them. Example with an
        /// interval of 6: code 123 is processed at 10:00:00, the same code at 10:00:04 is skipped
        /// with a status message, and at 10:00:07 it passes; a different code passes at any time.
        /// </summary>
        protected override bool NeedSkip(object id)
        {
            if (!(id is string)) return false;

            var barCode = id as string;
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            var msgBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            var wizardService = ServiceManager.Instance.GetService<IWizardManager>();

            if ((uiService != null && !uiService.IsLogon) || (msgBoxService != null && msgBoxService.IsInModalAction) || (wizardService != null && wizardService.IsOpen))
            {
                Logger.WriteLineInfo("Barcode  Ignored");
                return true;
            }
            // The window is measured from when OnHandleBarCode began, not from when the earlier
            // scan arrived.
            if (DateTime.Now < _lastBarCodeTime.AddSeconds(_repeatBarCodeInterval) && _lastBarCode == barCode)
            {
                Logger.WriteLineInfo("Ignore repeat barcode");
                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("IgnoreRepeatBarCode");
                return true;
            }
            return false;
        }

        protected override void HandleId(object id)
        {
            if (!(id is string)) return;

            var barCode = id as string;
            // Test-and-set under the lock keeps two scans arriving together from both starting a
            // retrieval; a scan arriving while one runs is dropped, not queued.
            lock (_rootLock)
            {
                if (_patientInfoRetrieving)
                {
                    Logger.WriteLineInfo("Patient Info Retrieving");
                    ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("PatientInfoRetrieving");
                    return;
                }
                _patientInfoRetrieving = true;
            }

            // The bar code travels as the task proxy's Tag, and OnHandleBarCodeFinished is passed
            // as the completion callback that resets the flag.
            TaskManagerFactory.Instance.GetTaskManager("BarcodeProcessTaskManager").StartNewTaskProxy("BarCodeProcessTask", OnHandleBarCode, OnHandleBarCodeFinished, barCode);
        }

        private void OnHandleBarCodeFinished(TaskProxy taskProxy)
        {
            lock (_rootLock)
            {
                _patientInfoRetrieving = false;
            }
        }

        /// <summary>
        /// Runs on the task manager's thread; a null or empty code returns without touching the
        /// repeat-check fields.
        /// </summary>
        private void OnHandleBarCode(TaskProxy taskProxy)
        {
            var barCode = (string) taskProxy.Tag;
            if (String.IsNullOrEmpty(barCode)) return;
            _lastBarCodeTime = DateTime.Now;
            _lastBarCode = barCode;

            ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("StartPatientInfoRetrieve");
            bool ret;
            // The retrieval runs inside an AuditTrial scope, which is disposed once GetPatienInfo
            // returns or throws.
            using (new AuditTrial("Remote retrieve patient information", this))
            {
                ret = GetPatienInfo(barCode);
            }
            if (ret)
            {
                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("RemoteRetrievePatientInfoSuccess");
                OnPatientChanged(EventArgs.Empty);
            }
            else
            {
                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("RemoteRetrievePatientInfoFail");
            }
        }

        /// <summary>
        /// Keeps the last eight decimal digits and reads them as yyyyMMdd. Example: 19850312 gives
        /// year 1985, month 3, day 12, and 2019850312 gives the same date after the modulo. Digits
        /// that form no valid date make the DateTime constructor throw, and GetPatienInfo's catch
        /// turns that into false.
        /// </summary>
        private static DateTime GetTime(int time)
        {
            var time2 = time%100000000;
            var year = time2/10000;
            var month = time2%10000/100;
            var day = time2%100;
            return new DateTime(year, month, day);
        }

        /// <summary>
        /// Code 9 and any unlisted value both map to NotSelected.
        /// </summary>
        private static GenderType GetGender(int gender)
        {
            switch (gender)
            {
                case 1: //Male
                    return GenderType.Male;
                case 2: //Female
                    return GenderType.Female;
                case 9: //Unknown
                    return GenderType.NotSelected;
                default:
                    return GenderType.NotSelected;
            }
        }

        /// <summary>
        /// Returns false when the code does not parse as a long (the service is then not
        /// contacted), when the service reports AppCode 2 (OutBuffer is logged as the error), or
        /// when any exception is thrown; in these cases ExtraPatienInfo is left unchanged. On
        /// success each field is wrapped in a typed parameter, and the new object replaces
        /// ExtraPatienInfo in a single assignment.
        /// </summary>
        private bool GetPatienInfo(string barcode)
        {
            long code;
            if (!long.TryParse(barcode,out code))
            {
                return false;
            }

            try
            {
                BingRenXX result = _enjoyorMedi.Get_BingRenXX(code);
                if (result.AppCode == 2)
                {
                    Logger.WriteLineError(result.OutBuffer);
                    return false;
                }

                var extraPatientInfo = new ExtraPatientInfo();
                extraPatientInfo.RegisterParameter(AppCodeKey, new PatientParameterInteger(result.AppCode));
                // Stores the scanned text as given, not the parsed number.
                extraPatientInfo.RegisterParameter(BarCodeKey, new PatientParameterString(barcode));
                extraPatientInfo.RegisterParameter(BirthOfDateKey, new PatientParameterDatetime(GetTime(result.ChuShengRQ)));
                extraPatientInfo.RegisterParameter(CheckDateTimeKey, new PatientParameterDatetime(result.KaiDanRQ));
                extraPatientInfo.RegisterParameter(GenderTypeKey, new PatientParameterGender(GetGender(result.XingBie)));
                extraPatientInfo.RegisterParameter(OutBufferKey, new PatientParameterString(result.OutBuffer));
                extraPatientInfo.RegisterParameter(PatientIdKey, new PatientParameterLong(result.BingRenID));
                extraPatientInfo.RegisterParameter(PatientNameKey, new PatientParameterString(result.BingRenXM));
                extraPatientInfo.RegisterParameter(PatientTypeKey, new PatientParameterLong(result.XiangMuLY));
                extraPatientInfo.RegisterParameter(PerformingPhysicianIdKey, new PatientParameterLong(result.KaiDanYS));
                extraPatientInfo.RegisterParameter(PerformingPhysicianKey, new PatientParameterString(result.KaiDanYSXM));
                extraPatientInfo.RegisterParameter(ProjectIdKey, new PatientParameterLong(result.XiangMuBH));
                extraPatientInfo.RegisterParameter(ProjectNameKey, new PatientParameterString(result.XiangMuMC));
                extraPatientInfo.RegisterParameter(CheckIdKey, new PatientParameterLong(result.JieZhenID));
                ExtraPatienInfo = extraPatientInfo;
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Exception happen when load patient info from Enjoyor, detail {0}", ex);
            }
            return false;
        }

        /// <summary>
        /// ExamId and ReadedCode both resolve to the bar code key; any other key yields an empty
        /// string.
        /// </summary>
        protected override string GetInternalKey(ExtraPatientInfoKeyEnum key)
        {
            switch (key)
            {
                case ExtraPatientInfoKeyEnum.ExamId:
                    return BarCodeKey;
                case ExtraPatientInfoKeyEnum.BirthDay:
                    return BirthOfDateKey;
                case ExtraPatientInfoKeyEnum.PatientName:
                    return PatientNameKey;
                case ExtraPatientInfoKeyEnum.Gender:
                    return GenderTypeKey;
                case ExtraPatientInfoKeyEnum.PatientId:
                    return PatientIdKey;
                case ExtraPatientInfoKeyEnum.PerformingPhysician:
                    return PerformingPhysicianKey;
                case ExtraPatientInfoKeyEnum.ReadedCode:
                    return BarCodeKey;
            }
            return String.Empty;
        }
    }
}
