/*
 * Describes what a shared message carries: a base holding the text and ShareType, with subclasses
 * adding a live terminal, an exam record, or a file token. The live and exam-record subclasses fix
 * their ShareType in the base call, while the file subclass takes it from the caller. All values
 * are set once in constructors and exposed read-only.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public abstract class ShareMessageParameter : IShareMessageParameter
    {
        public string TextMessage { get; }

        public ShareType ShareType { get; }

        protected ShareMessageParameter(string textMessage, ShareType shareType)
        {
            TextMessage = textMessage;
            ShareType = shareType;
        }
    }

    public class ShareLiveMessageParameter : ShareMessageParameter
    {
        public string TerminalId { get; }

        public string TerminalDisplayName { get; }


        /// <summary>
        /// Always passes ShareType.Live to the base; callers cannot choose another type.
        /// </summary>
        public ShareLiveMessageParameter(string textMessage, string terminalId, string terminalDisplayName) : base(
            textMessage, ShareType.Live)
        {
            TerminalId = terminalId;
            TerminalDisplayName = terminalDisplayName;
        }
    }

    public class ShareExamRecordMessageParameter : ShareMessageParameter
    {
        public string ExamRecordId { get; }
        public string PatientName { get; }
        public string OrganizationName { get; }
        public string TerminalName { get; }

        
        /// <summary>
        /// Always passes ShareType.ExamRecord to the base, alongside the record's display details.
        /// </summary>
        public ShareExamRecordMessageParameter(string textMessage, string examRecordId,
            string patientName, string organizationName, string terminalName) : base(textMessage, ShareType.ExamRecord)
        {
            ExamRecordId = examRecordId;
            PatientName = patientName;
            OrganizationName = organizationName;
            TerminalName = terminalName;
        }
    }

    /// <summary>
    /// An exam image or movie of the display (ShareType Image or Movie), shared by its stored file's token.
    /// </summary>
    public class ShareFileMessageParameter : ShareMessageParameter
    {
        /// <summary>
        /// Kept as the raw token string, not parsed into a FileToken.
        /// </summary>
        public string FileToken { get; }

        public ShareFileMessageParameter(string textMessage, ShareType shareType, string fileToken) : base(textMessage, shareType)
        {
            FileToken = fileToken;
        }
    }
}
