/*
 * Request for an exam's images filtered by image quality, carrying the terminal record id as a
 * string element and the quality as an integer element. The sending constructor casts the
 * ImageQuality enum to its underlying number, and the receiving constructor keeps that number as
 * it is. Convert returns null for other tags.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    class FindExamDataImagesByRecordIdWithImageTypeRequest : DictionaryMessage
    {
        public string TerminalRecordId { get; }

        public int ImageType { get;}

        public FindExamDataImagesByRecordIdWithImageTypeRequest(string terminalRecordId, ImageQuality quality) : base(APITags.FindExamDataImagesByRecordIdWithImageTypeRequest)
        {
            TerminalRecordId = terminalRecordId;
            AddMessage(APITags.TerminalRecordId, new StringElement(terminalRecordId));

            ImageType = (int)quality;
            AddMessage(APITags.ImageType, new IntegerElement(ImageType));
        }

        public FindExamDataImagesByRecordIdWithImageTypeRequest(Message message) : base(message)
        {
            TerminalRecordId = GetElement<StringElement>(APITags.TerminalRecordId).Value;
            // The number is not checked against the defined ImageQuality members, so an unknown
            // value passes through unchanged; callers compare ImageType against cast ImageQuality
            // values.
            ImageType = GetElement<IntegerElement>(APITags.ImageType).Value;
        }

        public static FindExamDataImagesByRecordIdWithImageTypeRequest Convert(Message message)
        {
            if (message.Tag == APITags.FindExamDataImagesByRecordIdWithImageTypeRequest)
            {
                return new FindExamDataImagesByRecordIdWithImageTypeRequest(message);
            }

            return null;
        }
    }
}
