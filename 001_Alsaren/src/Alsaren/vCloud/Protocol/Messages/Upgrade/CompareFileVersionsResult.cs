using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Upgrade
{
    /// <summary>
    /// The upgrade file server's answer to a file list: the files that differ (path to version,
    /// size, MD5 and whether to add or remove it, as JSON).
    /// </summary>
    internal class CompareFileVersionsResult : DictionaryMessage
    {
        public string CompareResultData { get; }

        public CompareFileVersionsResult(string compareResultData) : base(UpgradeTags.CompareFileVersionsResult)
        {
            CompareResultData = compareResultData;
            AddMessage(UpgradeTags.CompareResultData, new StringElement(compareResultData));
        }

        public CompareFileVersionsResult(Message message) : base(message)
        {
            CompareResultData = GetElement<StringElement>(UpgradeTags.CompareResultData).Value;
        }

        /// <summary>
        /// Returns null for a message with another tag, or for one whose fields cannot be read.
        /// </summary>
        public static CompareFileVersionsResult Convert(Message message)
        {
            try
            {
                return message.Tag != UpgradeTags.CompareFileVersionsResult ? null : new CompareFileVersionsResult(message);
            }
            catch (Exception exc)
            {
                Logger.WriteLineError($"The message is not a {nameof(CompareFileVersionsResult)}, error:{exc}");
            }

            return null;
        }
    }
}
