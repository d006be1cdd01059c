/*
 * Converts the old single-name bindings of six keys and foot switches into pipe-separated action
 * strings, then saves the modified parameters, all inside one AuditTrial scope. UpgradeKeyConfig
 * maps each value, and print actions embed the printer read through SelectedPrinter.
 */
using System.Collections.Generic;
using Alsaren.Infrastructure;

namespace Alsaren.Services.SystemServices
{
    internal class KeyConfigUpgrader
    {
        private readonly ISystemSettingManager _sysSettingManager;

        /// <summary>
        /// Falls back to NotSelected when the parameter is missing, is not a StringParameter, or is
        /// empty.
        /// </summary>
        private string SelectedPrinter
        {
            get
            {
                Models.Base.Parameters.StringParameter param =
                    _sysSettingManager.Parameters.TryGetItem("SelectedPrinter") as Models.Base.Parameters.StringParameter;
                if (param != null)
                {
                    return string.IsNullOrEmpty(param.Value) ? "NotSelected" : param.Value;
                }
                return "NotSelected";
            }
        }

        public KeyConfigUpgrader(ISystemSettingManager sysSettingManager)
        {
            _sysSettingManager = sysSettingManager;
        }

        public void Upgrade()
        {
            using (var trial = new AuditTrial("Upgrade key configs"))
            {
                var keys = new List<string> { "StoretoHDD", "StoretoUSB", "Print", "FootSwitch", "FootSwitch1", "FootSwitch2" };
                foreach (var key in keys)
                {
                    // Keys that are absent or are not string parameters are skipped.
                    var param = _sysSettingManager.Parameters.TryGetItem(key) as Models.Base.Parameters.StringParameter;
                    if (param != null)
                    {
                        param.Value = UpgradeKeyConfig(param.Value);
                    }
                }
                // Called even when no parameter changed.
                _sysSettingManager.SaveModifiedParameters();
            }
        }


        /// <summary>
        /// Empty, null or unrecognised values become DoNothingAction|DoNothingAction. That includes
        /// values already in the new form, so running Upgrade again replaces converted bindings.
        /// Example: PrintImageToLocal with printer P1 gives
        /// PrintAction|PrinterProviderName:Local|PrintConfiguration|PrinterName:P1;Format:0;NumberOfCopies:1;IsDrawBackground:False.
        /// </summary>
        private string UpgradeKeyConfig(string keyConfig)
        {
            if (string.IsNullOrEmpty(keyConfig))
            {
                return "DoNothingAction|DoNothingAction";
            }
            switch (keyConfig)
            {
                case "PrintImageToLocal":
                    return "PrintAction|PrinterProviderName:Local|PrintConfiguration|PrinterName:" + SelectedPrinter +
                           ";Format:0;NumberOfCopies:1;IsDrawBackground:False";
                // The network variant yields the same Local provider string as the local one.
                case "PrintImageToNetWork":
                    return "PrintAction|PrinterProviderName:Local|PrintConfiguration|PrinterName:" + SelectedPrinter +
                           ";Format:0;NumberOfCopies:1;IsDrawBackground:False";
                // In the store cases, StoreDestination follows the target in the label (HDD 0, USB
                // 1, Server 2, DicomServer 3) and FileFormat follows the content (Vrd 0, Dicom 1,
                // Image 2). KeepFileOnLocalMachine is True only for the HDD and DicomServer cases.
                case "StoreImageToHDD":
                    return "StoreAction|StoreConfiguration|StoreDestination:0;FileFormat:2;KeepFileOnLocalMachine:True;UploadAfterEndExam:False";
                case "StoreVrdToHDD":
                    return "StoreAction|StoreConfiguration|StoreDestination:0;FileFormat:0;KeepFileOnLocalMachine:True;UploadAfterEndExam:False";
                case "StoreDicomToHDD":
                    return "StoreAction|StoreConfiguration|StoreDestination:0;FileFormat:1;KeepFileOnLocalMachine:True;UploadAfterEndExam:False";
                case "StoreImageToUSB":
                    return "StoreAction|StoreConfiguration|StoreDestination:1;FileFormat:2;KeepFileOnLocalMachine:False;UploadAfterEndExam:False";
                case "StoreVrdToUSB":
                    return "StoreAction|StoreConfiguration|StoreDestination:1;FileFormat:0;KeepFileOnLocalMachine:False;UploadAfterEndExam:False";
                case "StoreDicomToUSB":
                    return "StoreAction|StoreConfiguration|StoreDestination:1;FileFormat:1;KeepFileOnLocalMachine:False;UploadAfterEndExam:False";
                case "StoreImageToServer":
                    return "StoreAction|StoreConfiguration|StoreDestination:2;FileFormat:2;KeepFileOnLocalMachine:False;UploadAfterEndExam:False";
                case "StoreVrdToServer":
                    return "StoreAction|StoreConfiguration|StoreDestination:2;FileFormat:0;KeepFileOnLocalMachine:False;UploadAfterEndExam:False";
                case "StoreDicomToServer":
                    return "StoreAction|StoreConfiguration|StoreDestination:2;FileFormat:1;KeepFileOnLocalMachine:False;UploadAfterEndExam:False";
                case "StoreDicomToDicomServer":
                    return "StoreAction|StoreConfiguration|StoreDestination:3;FileFormat:1;KeepFileOnLocalMachine:True;UploadAfterEndExam:False";
                case "SwitchFreeze":
                    return "FreezeAction|FreezeAction";
            }
            return "DoNothingAction|DoNothingAction";
        }
    }
}
