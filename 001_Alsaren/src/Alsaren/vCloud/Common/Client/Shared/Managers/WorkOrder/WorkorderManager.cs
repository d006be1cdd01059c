/*
 * Keeps a local cache of work orders that the vCloud client manager's work order system returns
 * page by page. The shared filter's StartIndex decides whether a load replaces the cache or
 * appends to it. GetLatestWorkOrdersAsync sets it to zero, and GetMoreWorkOrdersAsync sets it to
 * the current cache size. Create, update and delete send the change to the server. Create and
 * delete also change the local list, and a create that returns a result raises
 * NewWorkOrderCreated. Exceptions from a page load are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Managers
{
    class WorkorderManager : ClientManager, IWorkOrderManager
    {
        /// <summary>
        /// Resolved once in the constructor from AppManager.Instance; every server call in this
        /// class goes through its WorkOrderSystem.
        /// </summary>
        readonly IvCloudClientManager _vCloudClientManager;
        /// <summary>
        /// Backing store for WorkOrders. Loaded pages go on the end, and newly created orders are
        /// inserted at the front.
        /// </summary>
        private readonly List<Interfaces.Data.WorkOrder> workOrders;
        /// <summary>
        /// Set only by a non-forced GetLatestWorkOrdersAsync. After that, non-forced calls skip
        /// loading, while forced calls still reload.
        /// </summary>
        private bool workOrdersloaded;

        public IWorkOrderFilter WorkOrderFilter { get; }

        public IReadOnlyList<Interfaces.Data.WorkOrder> WorkOrders
        {
            get
            {
                return workOrders;
            }
        }

        public Interfaces.Data.WorkOrder SelectedWorkOrder { get; set; }

        public event EventHandler<Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.WorkOrder> NewWorkOrderCreated;

        public WorkorderManager()
        {
            _vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            workOrders = new List<Interfaces.Data.WorkOrder>();
            WorkOrderFilter = new WorkOrderFilter();
        }

        /// <summary>
        /// Queries with the current WorkOrderFilter, so callers must set StartIndex before calling.
        /// </summary>
        private async Task LoadWorkOrderAsync()
        {
            try
            {
                var loadedWorkOrders = (await _vCloudClientManager.WorkOrderSystem.GetWorkOrdersAsync(WorkOrderFilter)).WorkOrders.ToList();
                // A load from the first page replaces the cache; later pages are appended to it.
                if (WorkOrderFilter.StartIndex == 0)
                {
                    workOrders.Clear();
                }
                workOrders.AddRange(loadedWorkOrders);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"LoadWorkOrderAsync ex {e}");
            }
        }

        public async Task GetLatestWorkOrdersAsync(bool force = true)
        {
            // Example: the first call with force=false loads and sets the flag, and a second
            // force=false call does nothing. A force=true call always reloads but leaves the flag
            // unchanged.
            if (force || !workOrdersloaded)
            {
                //重载
                WorkOrderFilter.StartIndex = 0;
                await LoadWorkOrderAsync();
                if (!force)
                {
                    // Set even when the load only logged an exception, because LoadWorkOrderAsync
                    // does not rethrow.
                    workOrdersloaded = true;
                }
            }
        }

        public async Task GetMoreWorkOrdersAsync()
        {
            // The next page starts after what is already cached. For example, with 20 cached
            // orders StartIndex becomes 20, and the result is appended because the index is not
            // zero.
            WorkOrderFilter.StartIndex = WorkOrders.Count;
            await LoadWorkOrderAsync();
        }

        public async Task CreateAsync(Interfaces.Data.WorkOrder workOrder)
        {
            var organizationId = workOrder.OrganizationId;
            var terminalId = workOrder.TerminalId;
            var doctorId = workOrder.DoctorId;
            var packageIds = workOrder.Packages.Select(x => x.Id).ToList();
            // Before sending, the appointment is overwritten with tomorrow at local midnight. It
            // is replaced by the server's value only when a new order comes back.
            workOrder.AppointmentTime = DateTime.Today.AddDays(1);
            var appointmentTime = workOrder.AppointmentTime;
            var identityCardId = workOrder.IdentityCardId;
            var firstName = workOrder.FirstName;
            var lastName = workOrder.LastName;
            var genderType = workOrder.GenderType;
            var birthday = workOrder.Birthday;
            var medicalHistories = workOrder.MedicalHistories.ToList();
            var newWorkOrder = await _vCloudClientManager.WorkOrderSystem.CreateWorkOrderAsync(organizationId, terminalId, doctorId, packageIds, appointmentTime, identityCardId, firstName,
                lastName, genderType, birthday, medicalHistories);
            // A null result leaves the cache alone and raises no event, but the passed object
            // still carries tomorrow's appointment time.
            if (newWorkOrder != null)
            {
                workOrder.Id = newWorkOrder.Id;
                workOrder.Number = newWorkOrder.Number;
                workOrder.AppointmentTime = newWorkOrder.AppointmentTime;
                workOrder.CreateTime = newWorkOrder.CreateTime;
                // Inserted at the front so the newest order comes first without a reload.
                workOrders.Insert(0, workOrder);
                OnNewWorkOrderCreated(workOrder);
            }
        }

        public async Task DeleteAsync(string workOrderId)
        {
            // The server delete is awaited first. If it throws, the local list is not touched.
            // Otherwise the first cached order with that Id is removed.
            await _vCloudClientManager.WorkOrderSystem.DeleteWorkOrderAsync(workOrderId);
            var workOrder = WorkOrders.FirstOrDefault(x => x.Id == workOrderId);
            if (workOrder != null)
            {
                workOrders.Remove(workOrder);
            }
        }

        public async Task UpdateAsync(Interfaces.Data.WorkOrder workOrder)
        {
            var terminalId = workOrder.TerminalId;
            var doctorId = workOrder.DoctorId;
            var packageIds = workOrder.Packages.Select(x => x.Id).ToList();
            // As in CreateAsync, the appointment is forced to tomorrow. The object is changed in
            // place, and the local list is not otherwise updated.
            workOrder.AppointmentTime = DateTime.Today.AddDays(1);
            var appointmentTime = workOrder.AppointmentTime;
            var identityCardId = workOrder.IdentityCardId;
            var firstName = workOrder.FirstName;
            var lastName = workOrder.LastName;
            var genderType = workOrder.GenderType;
            var birthday = workOrder.Birthday;
            var medicalHistories = workOrder.MedicalHistories.ToList();
            await _vCloudClientManager.WorkOrderSystem.UpdateWorkOrderAsync(workOrder.Id, terminalId, doctorId, packageIds, appointmentTime, identityCardId, firstName,
                lastName, genderType, birthday, medicalHistories);
        }

        protected virtual void OnNewWorkOrderCreated(Interfaces.Data.WorkOrder e)
        {
            // The null-conditional invoke makes this a no-op when there are no subscribers.
            NewWorkOrderCreated?.Invoke(this, e);
        }
    }
}
