using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Upgrade
{
    /// <summary>
    /// Sends the client's file list (path to version, size and MD5, as JSON) to the upgrade file
    /// server, which answers with the files that differ.
    /// </summary>
    internal class CompareFileVersionsRequest : DictionaryMessage
    {
        private string _compareRequestData;

        public string CompareRequestData
        {
            get => _compareRequestData;
            set
            {
                _compareRequestData = value;
                AddMessage(UpgradeTags.CompareRequestData, new StringElement(value));
            }
        }

        public CompareFileVersionsRequest() : base(UpgradeTags.CompareFileVersions)
        {
        }

        public CompareFileVersionsRequest(Message message) : base(message)
        {
            _compareRequestData = GetElement<StringElement>(UpgradeTags.CompareRequestData).Value;
        }

        public static CompareFileVersionsRequest Convert(Message message)
        {
            try
            {
                return message.Tag != UpgradeTags.CompareFileVersions ? null : new CompareFileVersionsRequest(message);
            }
            catch (Exception exc)
            {
                Logger.WriteLineError($"The message is not a {nameof(CompareFileVersionsRequest)}, error:{exc}");
            }

            return null;
        }
    }
}
