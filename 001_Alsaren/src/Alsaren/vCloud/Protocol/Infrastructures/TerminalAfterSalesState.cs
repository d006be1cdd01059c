/*
 * Terminal after-sales presence: Online is 0 and the default, Offline is 1.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum TerminalAfterSalesState
    {
        Online,
        Offline,
    }
}
