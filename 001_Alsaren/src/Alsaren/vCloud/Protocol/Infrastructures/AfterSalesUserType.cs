/*
 * After-sales user kinds: Service is 0 and the default, SalesAgent is 1.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum AfterSalesUserType
    {
        Service,
        SalesAgent,
    }
}
