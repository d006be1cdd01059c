/*
 * Wraps one work order as a read-only list row, passing most fields straight through and building
 * two display strings from it. The patient name reads the Language system setting on every get, so
 * it follows a setting change on the next read. The origin text joins the organization and
 * terminal descriptions with " - ". Model exposes the wrapped order so list code can hand that
 * same object back to the work order manager.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.WorkOrder.ViewModels
{
    public class WorkOrderRecordViewModel : ViewModel
    {
        private readonly Managers.Interfaces.Data.WorkOrder _workOrder;
        public string IdentityCardId => _workOrder.IdentityCardId;
        public DateTime AppointmentTime => _workOrder.AppointmentTime;
        public int Number => _workOrder.Number;
        public WorkOrderSource Source => _workOrder.Source;
        public WorkOrderState State => _workOrder.State;

        public string PatientName
        {
            get
            {
                var language = AppManager.Instance.GetManager<ISystemManager>().GetValue<string>("Language");
                // Display by convention
                if (string.Compare("English", language, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // With English, an empty or null first name yields just the last name, with no
                    // leading space; "Ann" and "Lee" give "Ann Lee", while null and "Lee" give
                    // "Lee".
                    return string.IsNullOrEmpty(_workOrder.FirstName)
                        ? $"{_workOrder.LastName}"
                        : $"{_workOrder.FirstName} {_workOrder.LastName}";
                }
                // Any other language value, including null, shows only the last name.
                return $"{_workOrder.LastName}";
            }
        }

        public string WhereFrom => $"{_workOrder.OrganizationDesc} - {_workOrder.TerminalDesc}";

        public string Id => _workOrder.Id;

        public Managers.Interfaces.Data.WorkOrder Model => _workOrder;

        public WorkOrderRecordViewModel(Managers.Interfaces.Data.WorkOrder workOrder)
        {
            _workOrder = workOrder;
        }
    }
}
