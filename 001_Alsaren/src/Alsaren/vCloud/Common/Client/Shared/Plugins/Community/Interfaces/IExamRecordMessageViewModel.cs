namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces
{
    /// <summary>
    /// Internal, so only this assembly can implement or consume it.
    /// </summary>
    interface IExamRecordMessageViewModel
    {
        /// <summary>
        /// 检测记录Id.
        /// </summary>
        string ExamRecordId { get; }

        /// <summary>
        /// 患者姓名.
        /// </summary>
        string PatientName { get; }

        /// <summary>
        /// 医院名称.
        /// </summary>
        string OrganizationName { get; }

        /// <summary>
        /// 终端设备名称.
        /// </summary>
        string TerminalName { get; }
    }
}
