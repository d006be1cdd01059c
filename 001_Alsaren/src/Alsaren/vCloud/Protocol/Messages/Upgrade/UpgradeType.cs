/*
 * Upgrade targets numbered by order: Client 0, Agent 1, Station 2.
 */
namespace Alsaren.vCloud.Protocol.Messages.Upgrade
{
    public enum UpgradeType
    {
        Client,
        Agent,
        Station
    }
}
