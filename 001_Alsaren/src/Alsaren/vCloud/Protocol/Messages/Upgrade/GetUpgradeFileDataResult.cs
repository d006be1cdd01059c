/*
 * Carries upgrade file contents back as a single buffer element under the GetUpgradeFileDataResult
 * tag. The buffer constructor is used to send and the message constructor to read. Convert returns
 * null for any other tag, and also, after logging the exception, for a matching message whose
 * buffer element cannot be read.
 */
using System;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Upgrade
{
    class GetUpgradeFileDataResult : DictionaryMessage
    {
        public IBuffer FileData { get; }

        public GetUpgradeFileDataResult(IBuffer fileData) : base(UpgradeTags.GetUpgradeFileDataResult)
        {
            FileData = fileData;

            AddMessage(UpgradeTags.FileData, new BufferElement(fileData));
        }

        public GetUpgradeFileDataResult(Message message) : base(message)
        {
            FileData = GetElement<BufferElement>(UpgradeTags.FileData).Value;
        }

        public static GetUpgradeFileDataResult Convert(Message message)
        {
            try
            {
                return message.Tag != UpgradeTags.GetUpgradeFileDataResult ? null : new GetUpgradeFileDataResult(message);
            }
            catch (Exception exc)
            {
                Logger.WriteLineError($"The message is not a {nameof(GetUpgradeFileDataResult)}, error:{exc}");
            }

            return null;
        }
    }
}
