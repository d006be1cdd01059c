namespace Alsaren.vCloud.Protocol.Infrastructures
{
    /// <summary>
    /// Eleven implicit values run from Community 0 to Doctor 10, and declaration order fixes each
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
        Doctor,
    }
}
