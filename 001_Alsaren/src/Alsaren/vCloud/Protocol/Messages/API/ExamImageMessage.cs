/*
 * Describes an exam image by application, file name and video type, written as three elements
 * under the APITags.ExamDataImage tag. The public constructor stores each value both in a property
 * and in the message. The private constructor reads the same tags back and is reached only through
 * Convert, which returns null for any other tag.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Common;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    class ExamImageMessage : DictionaryMessage
    {
        public string Application { get; }

        public string FileName { get; }

        public VidType VidType { get; }

        public ExamImageMessage(string application, string fileName, VidType vidType)
            : base(APITags.ExamDataImage)
        {
            Application = application;
            AddMessage(APITags.Application, new StringElement(application));

            FileName = fileName;
            AddMessage(APITags.FileName, new StringElement(fileName));

            VidType = vidType;
            AddMessage(APITags.VidType, new IntegerElement((int)vidType));

        }

        ExamImageMessage(Message message)
            : base(message)
        {
            Application = GetElement<StringElement>(APITags.Application).Value;
            FileName = GetElement<StringElement>(APITags.FileName).Value;
            // The stored integer is cast back to VidType without a range check, so an unknown
            // number yields an undefined enum value.
            VidType = (VidType)GetElement<IntegerElement>(APITags.VidType).Value;
        }

        public static ExamImageMessage Convert(Message message)
        {
            if (message.Tag == APITags.ExamDataImage)
            {
                return new ExamImageMessage(message);
            }
            return null;
        }
    }
}
