/*
 * Describes one report image by name, integer type and exam data id, both for building and for
 * reading messages. The two public constructors write the same three elements and differ only in
 * the tag. The protected constructor reads the elements back by tag. Convert accepts only two
 * tags, so a message built under any other tag through the tag-taking constructor is not converted
 * back.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Report
{
    /// <summary>
    /// ReportImageInfoMessage
    /// </summary>
    public class ReportImageInfoMessage : DictionaryMessage
    {
        /// <summary>
        /// This is the only settable property, but changing it after construction leaves the
        /// ExamDataId element already written in the message unchanged.
        /// </summary>
        public string ExamDataId { get; set; }
     
        public string Name { get; }
        public ImageType Type { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">image path</param>
        /// <param name="type">mode type</param>
        /// <param name="examDataId">examDataId</param>
        public ReportImageInfoMessage(string name, int type, string examDataId) : base(ReportTags.ReportImageInfo)
        {
            ExamDataId = examDataId;
            Name = name;
            // Casting an int to an enum does not check the value, so an integer outside ImageType
            // still yields an ImageType. The raw integer is what gets sent.
            Type = (ImageType) type;
            AddMessage(ReportTags.ImageName, new StringElement(name));
            AddMessage(ReportTags.ImageType, new IntegerElement(type));
            AddMessage(ReportTags.ExamDataId, new StringElement(examDataId));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">image path</param>
        /// <param name="type">mode type</param>
        /// <param name="examDataId">examDataId</param>
        /// <param name="messageTag">message tag</param>
        public ReportImageInfoMessage(string name, int type, string examDataId, MessageTag messageTag) : base(messageTag)
        {
            ExamDataId = examDataId;
            Name = name;
            Type = (ImageType) type;
            AddMessage(ReportTags.ImageName, new StringElement(name));
            AddMessage(ReportTags.ImageType, new IntegerElement(type));
            AddMessage(ReportTags.ExamDataId, new StringElement(examDataId));
        }

        /// <summary>
        /// Reads all three elements without HasTag checks, so the message is expected to contain
        /// each of them, unlike the optional fields of the patient messages.
        /// </summary>
        protected ReportImageInfoMessage(Message message) : base(message)
        {
            ExamDataId = GetElement<StringElement>(ReportTags.ExamDataId).Value;
            Name = GetElement<StringElement>(ReportTags.ImageName).Value;
            Type = (ImageType)GetElement<IntegerElement>(ReportTags.ImageType).Value;
        }

        /// <summary>
        /// Returns null unless the tag is ReportImageInfo or DigitalSignature, the tag a report's
        /// signature is built with.
        /// </summary>
        public static ReportImageInfoMessage Convert(Message message)
        {
            if (message.Tag == ReportTags.ReportImageInfo || message.Tag == ReportTags.DigitalSignature)
            {
                return new ReportImageInfoMessage(message);
            }
            return null;
        }
    }
}
