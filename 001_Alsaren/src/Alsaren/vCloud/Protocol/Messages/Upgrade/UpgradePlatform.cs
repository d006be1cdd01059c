/*
 * Upgrade platforms by order: PC is 0 and the default, Android 1, IOS 2.
 */
namespace Alsaren.vCloud.Protocol.Messages.Upgrade
{
    public enum UpgradePlatform
    {
        PC,
        Android,
        IOS,
    }
}
