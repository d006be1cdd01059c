/*
 * Requests the description of one upgrade version for a platform and upgrade type. Platform and
 * type are sent as integers and cast back to their enums. The version is sent as its ToString form
 * and rebuilt with Version.Parse, so 2.0 is sent as "2.0" and parsed to major 2, minor 0. Convert
 * returns null for other tags, and logs and returns null when parsing throws.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Upgrade
{
    /// <summary>
    ///     描述获取升级描述请求的类。
    /// </summary>
    internal class GetVersionDescriptionRequest : DictionaryMessage
    {
        public UpgradePlatform Platform { get; }
        public UpgradeType Type { get; }
        public Version Version { get; }

        public GetVersionDescriptionRequest(UpgradePlatform platform, UpgradeType type, Version version)
            : base(UpgradeTags.GetVersionDescription)
        {
            Platform = platform;
            Type = type;
            Version = version;
            AddMessage(UpgradeTags.UpgradePlatform, new IntegerElement((int)platform));
            AddMessage(UpgradeTags.UpgradeType, new IntegerElement((int)type));
            // A null version throws NullReferenceException on ToString here.
            AddMessage(UpgradeTags.Version, new StringElement(version.ToString()));
        }

        public GetVersionDescriptionRequest(Message message)
        : base(message)
        {
            Platform = (UpgradePlatform)GetElement<IntegerElement>(UpgradeTags.UpgradePlatform).Value;
            Type = (UpgradeType)GetElement<IntegerElement>(UpgradeTags.UpgradeType).Value;
            // Version.Parse needs at least major and minor parts, so text such as "2" throws here
            // and is caught by Convert.
            Version = Version.Parse(GetElement<StringElement>(UpgradeTags.Version).Value);
        }

        public static GetVersionDescriptionRequest Convert(Message message)
        {
            try
            {
                if (message.Tag != UpgradeTags.GetVersionDescription)
                {
                    return null;
                }

                return new GetVersionDescriptionRequest(message);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"The message is not a {nameof(GetVersionDescriptionRequest)}, error:{ex}");
            }
            return null;
        }
    }
}
