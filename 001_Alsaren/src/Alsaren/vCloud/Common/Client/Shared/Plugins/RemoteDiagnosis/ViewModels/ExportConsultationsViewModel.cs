using System;
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels
{
    /// <summary>
    /// Dialog exporting the chosen consultations to a sheet: submit hands them to the window,
    /// which writes the file.
    /// </summary>
    public class ExportConsultationsViewModel : ModalPageViewModel, IExportConsultationsViewModel
    {
        public ExportConsultationsViewModel(List<ConsultationRecord> records)
        {
            Records = records;
        }

        public event EventHandler<List<ConsultationRecord>> ExportRequest;

        public List<ConsultationRecord> Records { get; }

        protected override void OnExecuteSubmitCommand(object o)
        {
            ExportRequest?.Invoke(this, Records);
            base.OnExecuteSubmitCommand(o);
        }
    }
}
