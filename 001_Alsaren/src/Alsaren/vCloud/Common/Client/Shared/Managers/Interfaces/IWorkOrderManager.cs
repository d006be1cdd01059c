using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// 过滤器
    /// </summary>
    public interface IWorkOrderFilter : IAssignedTerminalsFilter, ILimitCountFilter
    {
        /// <summary>
        /// 用于筛选的作业状态
        /// </summary>
        IList<WorkOrderState> WorkOrderStates { get; }

        /// <summary>
        /// 用于筛选作业的来源方式
        /// </summary>
        IList<WorkOrderSource> WorkOrderSources { get; }

        /// <summary>
        /// 病人姓名
        /// </summary>
        string PatientName { get; set; }

        /// <summary>
        /// 病人证件ID
        /// </summary>
        string PatientIdentityCardId { get; set; }

        /// <summary>
        /// 来源描述
        /// </summary>
        string SourceName { get; set; }
    }

    /// <summary>
    /// Keeps the local work order list in step with the server under WorkOrderFilter; internal, so
    /// only this assembly drives it.
    /// </summary>
    internal interface IWorkOrderManager : IClientManager
    {
        /// <summary>
        /// 检测到新的作业单时触发
        /// </summary>
        event EventHandler<WorkOrder> NewWorkOrderCreated;

        /// <summary>
        /// 作业单所要遵从的过滤器
        /// </summary>
        IWorkOrderFilter WorkOrderFilter { get; }

        /// <summary>
        /// 作业单集合
        /// </summary>
        IReadOnlyList<WorkOrder> WorkOrders { get; }

        /// <summary>
        /// 当前选中的工单
        /// </summary>
        WorkOrder SelectedWorkOrder { get; set; }

        /// <summary>
        /// 获取最新工单
        /// </summary>
        /// <param name="force"></param>
        /// <returns></returns>
        Task GetLatestWorkOrdersAsync(bool force = true);

        /// <summary>
        /// 获取更多工单
        /// </summary>
        /// <returns></returns>
        Task GetMoreWorkOrdersAsync();

        /// <summary>
        /// 创建新工单
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        Task CreateAsync(WorkOrder workOrder);

        /// <summary>
        /// 更新工单
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        Task UpdateAsync(WorkOrder workOrder);

        /// <summary>
        /// 删除工单
        /// </summary>
        /// <param name="workOrderId"></param>
        /// <returns></returns>
        Task DeleteAsync(string workOrderId);
    }
}
