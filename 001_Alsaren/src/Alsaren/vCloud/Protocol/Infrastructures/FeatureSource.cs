namespace Alsaren.vCloud.Protocol.Infrastructures
{
    /// <summary>
    /// Ten implicit values run from Community 0 to SalesAgent 9, and declaration order fixes each
    /// number.
    /// </summary>
    public enum FeatureSource
    {
        Community,
        Lorvizo,
        Live,
        Teaching,
        DiagnosisTerm,
        ReportTemplate,
        Training,
        WorkOrder,
        Service,
        SalesAgent,
    }
}
