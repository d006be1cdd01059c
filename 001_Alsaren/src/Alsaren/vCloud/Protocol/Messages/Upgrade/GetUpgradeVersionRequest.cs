/*
 * Asks for upgrade package information for a given platform and upgrade type. Both values are sent
 * as integers and cast back to their enums on reading. Convert returns null for other tags. When
 * building the object from the message throws, Convert logs the error and also returns null.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Upgrade
{
    /// <summary>
    ///     描述获取升级包信息请求的类。
    /// </summary>
    internal class GetUpgradeVersionRequest : DictionaryMessage
    {
        public UpgradePlatform Platform { get; }
        public UpgradeType Type { get; }

        public GetUpgradeVersionRequest(UpgradePlatform platform, UpgradeType type)
            : base(UpgradeTags.GetUpgradeVersion)
        {
            Platform = platform;
            Type = type;

            AddMessage(UpgradeTags.UpgradePlatform, new IntegerElement((int)platform));
            AddMessage(UpgradeTags.UpgradeType, new IntegerElement((int)type));
        }

        /// <summary>
        /// This constructor is public, so a caller can parse directly, but then gets neither
        /// Convert's tag check nor its exception handling.
        /// </summary>
        public GetUpgradeVersionRequest(Message message)
            : base(message)
        {
            Platform = (UpgradePlatform)GetElement<IntegerElement>(UpgradeTags.UpgradePlatform).Value;
            Type = (UpgradeType)GetElement<IntegerElement>(UpgradeTags.UpgradeType).Value;
        }

        public static GetUpgradeVersionRequest Convert(Message message)
        {
            try
            {
                if (message.Tag != UpgradeTags.GetUpgradeVersion)
                {
                    return null;
                }

                return new GetUpgradeVersionRequest(message);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"The message is not a {nameof(GetUpgradeVersionRequest)}, error:{ex}");
            }
            return null;
        }
    }
}
