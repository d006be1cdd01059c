using System;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Upgrade
{
    /// <summary>
    ///     describe the result of getting upgrade file information.
    /// </summary>
    internal class GetUpgradeVersionResult : DictionaryMessage
    {
        public string UpgradeUrl { get; }
        public Version Version { get; }
        public IBuffer FileMD5 { get; }
        public DateTime ServerTime { get; }

        public GetUpgradeVersionResult(string upgradeUrl, Version version, IBuffer fileMd5, DateTime serverTime)
            : base(UpgradeTags.GetUpgradeVersionResult)
        {
            UpgradeUrl = upgradeUrl;
            Version = version;
            FileMD5 = fileMd5;
            ServerTime = serverTime;
            AddMessage(UpgradeTags.UpgradeUrl, new StringElement(upgradeUrl));
            // Calling ToString on a null version throws NullReferenceException here, so version
            // must be non-null.
            AddMessage(UpgradeTags.Version, new StringElement(version.ToString()));
            AddMessage(UpgradeTags.FileMD5, new BufferElement(fileMd5));
            AddMessage(UpgradeTags.ServerTime, new DateTimeElement(serverTime));
        }

        public GetUpgradeVersionResult(Message message)
            : base(message)
        {
            UpgradeUrl = GetElement<StringElement>(UpgradeTags.UpgradeUrl).Value;
            // Version.Parse throws on text that is not a valid version, such as "1" with a single
            // part. Convert catches that and returns null.
            Version = Version.Parse(GetElement<StringElement>(UpgradeTags.Version).Value);
            FileMD5 = GetElement<BufferElement>(UpgradeTags.FileMD5).Value;
            ServerTime = GetElement<DateTimeElement>(UpgradeTags.ServerTime).Value;
        }

        public static GetUpgradeVersionResult Convert(Message message)
        {
            try
            {
                if (message.Tag != UpgradeTags.GetUpgradeVersionResult)
                {
                    return null;
                }

                return new GetUpgradeVersionResult(message);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"The message is not a {nameof(GetUpgradeVersionResult)}, error:{ex}");
            }
            return null;
        }
    }
}
