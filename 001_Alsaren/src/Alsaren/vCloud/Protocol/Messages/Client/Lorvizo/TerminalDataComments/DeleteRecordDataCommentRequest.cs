/*
 * Asks to delete one comment, identified only by its id stored under
 * LorvizoTags.TerminalDataCommentId. Convert turns a DeleteTerminalDataComment message back into
 * this type and returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDataComments
{
    internal class DeleteRecordDataCommentRequest:DictionaryMessage
    {
        public string CommentId { get; }

        public DeleteRecordDataCommentRequest(string commentId):base(LorvizoTags.DeleteTerminalDataComment)
        {
            CommentId = commentId;
            AddMessage(LorvizoTags.TerminalDataCommentId, new StringElement(commentId));
        }

        /// <summary>
        /// Protected, so incoming messages reach it only through Convert, which has already checked
        /// the tag.
        /// </summary>
        protected DeleteRecordDataCommentRequest(Message message):base(message)
        {
            CommentId = GetElement<StringElement>(LorvizoTags.TerminalDataCommentId).Value;
        }

        public static new DeleteRecordDataCommentRequest Convert(Message message)
        {
            if (message.Tag == LorvizoTags.DeleteTerminalDataComment)
            {
                return new DeleteRecordDataCommentRequest(message);
            }
            return null;
        }
    }
}
