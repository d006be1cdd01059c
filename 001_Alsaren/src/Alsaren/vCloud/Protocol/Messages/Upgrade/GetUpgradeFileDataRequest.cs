/*
 * Builds and parses the request for upgrade file data, which carries a platform and an upgrade
 * type as integer elements under the GetUpgradeFileData tag. The enum constructor encodes both
 * values for sending, and the message constructor decodes them. Convert takes the decoding path
 * only when the tag matches. If decoding throws, Convert logs the exception and returns null.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Upgrade
{
    class GetUpgradeFileDataRequest : DictionaryMessage
    {
        public UpgradePlatform Platform { get; }
        public UpgradeType Type { get; }

        public GetUpgradeFileDataRequest(UpgradePlatform platform, UpgradeType type) : base(UpgradeTags.GetUpgradeFileData)
        {
            Platform = platform;
            Type = type;

            AddMessage(UpgradeTags.UpgradePlatform, new IntegerElement((int)platform));
            AddMessage(UpgradeTags.UpgradeType, new IntegerElement((int)type));
        }

        public GetUpgradeFileDataRequest(Message message) : base(message)
        {
            // The enum casts do no range check, so an integer that matches no named member still
            // converts, to an unnamed value.
            Platform = (UpgradePlatform)GetElement<IntegerElement>(UpgradeTags.UpgradePlatform).Value;
            Type = (UpgradeType)GetElement<IntegerElement>(UpgradeTags.UpgradeType).Value;
        }

        public static GetUpgradeFileDataRequest Convert(Message message)
        {
            try
            {
                return message.Tag != UpgradeTags.GetUpgradeFileData ? null : new GetUpgradeFileDataRequest(message);
            }
            catch (Exception exc)
            {
                Logger.WriteLineError($"The message is not a {nameof(GetUpgradeFileDataRequest)}, error:{exc}");
            }

            return null;
        }
    }
}
