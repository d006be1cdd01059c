/*
 * Plugin kinds that a client plugin reports through its Type property; the values are implicit, so
 * inserting one shifts every later number.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers
{
    public enum PluginType
    {
        My,

        System,

        Community,

        Lorvizo,

        ReportTemplate,

        Live,

        Training,

        Teaching,

        WorkOrderStystem,

        DiagnosisTerm,

        Logger,

        CheatSheet,

        AfterSales,

        DeviceManagement,

        UserManagement,

        CoursesReplay,

        PatchManagement,

        DataStatistics,

        RemoteDiagnosis,

        AIDiagnosis,

        FrontPage,

        AgentFunction,

        CasePlugin,

        CRM,
    }
}
