/*
 * Turns each accepted bar code scan into extra patient info that holds only the scanned code, with
 * no remote lookup. NeedSkip drops scans while the user is logged off, during a modal message box
 * or open wizard, and repeats of the same code within the configured seconds. HandleId stores the
 * code, raises OnPatientChanged synchronously, and then records the code and time for the repeat
 * check.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;

namespace Alsaren.Modules.ExamInfoModule.ExtraRunExam
{
    public class ExtraRunningExamImpl : ExtraRunningExamImplBase 
    {
        #region 常量定义

        public const string BarCodeKey = "BarCode";

        #endregion

        private readonly int _repeatBarCodeInterval;
        private string _lastBarCode;
        /// <summary>
        /// These start as DateTime.MinValue and null, so the first scan always passes the repeat
        /// check.
        /// </summary>
        private DateTime _lastBarCodeTime;

        public ExtraRunningExamImpl()
        {
            _repeatBarCodeInterval = ResourceManager.GetValue("BarCodeReader", "IgnoreRepeatBarCodeTime", 6);
        }

        protected override bool NeedSkip(object id)
        {
            if (!(id is string)) return false;

            var barCode = id as string;
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            var msgBoxService = ServiceManager.Instance.GetService<Services.MessageService.IMessageBoxService>();
            var wizardService = ServiceManager.Instance.GetService<Services.MessageService.IWizardManager>();

            if ((uiService != null && !uiService.IsLogon) || (msgBoxService != null && msgBoxService.IsInModalAction) || (wizardService != null && wizardService.IsOpen))
            {
                Logger.WriteLineInfo("Bar code  Ignored");
                return true;
            }
            //处理短时间内重复扫描同一条码问题
            if (DateTime.Now < _lastBarCodeTime.AddSeconds(_repeatBarCodeInterval) && _lastBarCode == barCode)
            {
                Logger.WriteLineInfo("Ignore repeat bar code");
                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = Infrastructure.Utilities.TranslateHelper.Translate("IgnoreRepeatBarCode");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Non-string ids are ignored. The repeat-check fields are set after OnPatientChanged, so
        /// the window is measured from when its handlers have returned.
        /// </summary>
        protected override void HandleId(object id)
        {
            if (!(id is string)) return;
            var scannedCode = id as string;

            var patientInfo = new ExtraPatientInfo();
            patientInfo.RegisterParameter(BarCodeKey, new PatientParameterString(scannedCode));
            ExtraPatienInfo = patientInfo;

            OnPatientChanged(EventArgs.Empty);
            _lastBarCodeTime = DateTime.Now;
            _lastBarCode = scannedCode;
        }

        /// <summary>
        /// Only ReadedCode maps to a key; every other key yields an empty string.
        /// </summary>
        protected override string GetInternalKey(ExtraPatientInfoKeyEnum key)
        {
            switch (key)
            {
                case ExtraPatientInfoKeyEnum.ReadedCode:
                    return BarCodeKey;
            }
            return String.Empty;
        }
    }
}
