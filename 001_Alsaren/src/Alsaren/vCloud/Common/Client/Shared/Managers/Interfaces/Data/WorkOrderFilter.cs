/*
 * A work-order search filter that adds state, source, patient and source-name criteria to the
 * assigned-terminals filter, with a default date window and every state and source selected.
 */
using System;
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Models;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    internal class WorkOrderFilter : AssignedTerminalsFilter, IWorkOrderFilter
    {
        private readonly List<WorkOrderState> _workOrderStates;
        private readonly List<WorkOrderSource> _workOrderSources;

        public IList<WorkOrderState> WorkOrderStates => _workOrderStates;

        public IList<WorkOrderSource> WorkOrderSources => _workOrderSources;

        public string PatientName { get; set; }

        public string PatientIdentityCardId { get; set; }

        public string SourceName { get; set; }

        public WorkOrderFilter()
        {
            _workOrderStates = new List<WorkOrderState>();
            _workOrderSources = new List<WorkOrderSource>();
        }

        protected override void SetDefaults()
        {
            var time = DateTime.Today;
            // The window runs from today at 00:00:00 to the last second of the day thirty days
            // ahead: for day D it ends at D+30 23:59:59.
            StartTime = new DateTime(time.Year, time.Month, time.Day, 0, 0, 0);
            var now = new DateTime(time.Year, time.Month, time.Day, 23, 59, 59);
            EndTime = now.AddDays(30);

            // initial state for filter is all types
            foreach (var state in Enum.GetNames(typeof(WorkOrderState)))
            {
                // Parses each declared name back to its value; the lists are appended to without
                // being cleared first, so a second call adds the values again.
                _workOrderStates.Add((WorkOrderState)Enum.Parse(typeof(WorkOrderState), state));
            }
            foreach (var source in Enum.GetNames(typeof(WorkOrderSource)))
            {
                _workOrderSources.Add((WorkOrderSource)Enum.Parse(typeof(WorkOrderSource), source));
            }

            base.SetDefaults();
        }
    }
}
