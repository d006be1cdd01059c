/*
 * Confirms an added comment by carrying the resulting comment message; the sender nests it
 * directly and the receiver converts the nested entry found under LorvizoTags.TerminalDataComment.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDataComments
{
    internal class AddRecordDataCommentSuccess:DictionaryMessage
    {
        public ImageCommentMessage TerminalDataComment { get; }

        public AddRecordDataCommentSuccess(ImageCommentMessage terminalDataComment):base(LorvizoTags.AddTerminalDataCommentSuccess)
        {
            TerminalDataComment = terminalDataComment;
            // Added without an explicit key, yet read back under LorvizoTags.TerminalDataComment,
            // so the nested comment has to carry that tag itself.
            AddMessage(TerminalDataComment);
        }

        public AddRecordDataCommentSuccess(Message message):base(message)
        {
            TerminalDataComment = ImageCommentMessage.Convert(GetMessage(LorvizoTags.TerminalDataComment));
        }

        public static new AddRecordDataCommentSuccess Convert(Message message)
        {
            if (message.Tag == LorvizoTags.AddTerminalDataCommentSuccess)
            {
                return new AddRecordDataCommentSuccess(message);
            }
            return null;
        }
    }
}
