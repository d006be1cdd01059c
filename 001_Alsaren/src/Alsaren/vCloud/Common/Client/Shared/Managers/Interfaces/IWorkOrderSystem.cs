using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Server calls for work orders; create and update take the same patient fields, so changes to
    /// one signature usually belong in both.
    /// </summary>
    public interface IWorkOrderSystem : IFeature
    {
        /// <summary>
        /// 异步获取检查工单
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        Task<WorkOrdersResult> GetWorkOrdersAsync(IWorkOrderFilter filter);

        /// <summary>
        /// 异步创作业单 
        /// </summary>
        /// <param name="organizationId"></param>
        /// <param name="terminalId"></param>
        /// <param name="docterId"></param>
        /// <param name="packageIds"></param>
        /// <param name="appointmentTime"></param>
        /// <param name="identityCardId"></param>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <param name="genderType"></param>
        /// <param name="birthday"></param>
        /// <param name="medicalHistories"></param>
        /// <returns></returns>
        Task<WorkOrder> CreateWorkOrderAsync(string organizationId, string terminalId, string docterId, IEnumerable<string> packageIds,
            DateTime appointmentTime, string identityCardId, string firstName, string lastName, GenderType genderType,
            DateTime birthday, IEnumerable<MedicalHistory> medicalHistories);

        /// <summary>
        /// 异步删除作业单
        /// </summary>
        /// <param name="workOrderId"></param>
        /// <returns></returns>
        Task DeleteWorkOrderAsync(string workOrderId);

        /// <summary>
        /// 异步更新作业单
        /// </summary>
        /// <param name="workOrderId"></param>
        /// <param name="terminalId"></param>
        /// <param name="docterId"></param>
        /// <param name="packageIds"></param>
        /// <param name="appointmentTime"></param>
        /// <param name="identityCardId"></param>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <param name="genderType"></param>
        /// <param name="birthday"></param>
        /// <param name="medicalHistories"></param>
        /// <returns></returns>
        Task UpdateWorkOrderAsync(string workOrderId, string terminalId, string docterId, IEnumerable<string> packageIds,
            DateTime appointmentTime, string identityCardId, string firstName, string lastName, GenderType genderType,
            DateTime birthday, IEnumerable<MedicalHistory> medicalHistories);

        /// <summary>
        /// 异步获取检查类型
        /// </summary>
        /// <param name="organizationId"></param>
        /// <returns></returns>
        Task<IEnumerable<ExamPackage>> GetAvailableExamPackagesAsync(string organizationId);

        /// <summary>
        /// 异步获取检查医生
        /// </summary>
        /// <param name="organizationId"></param>
        /// <returns></returns>
        Task<IEnumerable<LocalUserAddress>> GetAvailableDoctors(string organizationId);
    }
}
