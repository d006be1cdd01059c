/*
 * Changes the text and score of an existing comment identified by its id. All three values are
 * written under LorvizoTags keys and read back from the same keys when Convert sees
 * UpdateTerminalDataComment.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDataComments
{
    internal class UpdateRecordDataCommentRequest:DictionaryMessage
    {
        public string TerminalDataCommentId { get; }
        public string Description { get; }
        public double Score { get; }

        /// <summary>
        /// The arguments are id, score, comment; the comment string ends up in Description, and
        /// neither a terminal data id nor a user id is part of this request.
        /// </summary>
        public UpdateRecordDataCommentRequest(string terminalDatacommentId, double score, string comment):base(LorvizoTags.UpdateTerminalDataComment)
        {
            TerminalDataCommentId = terminalDatacommentId;
            Score = score;
            Description = comment;
            AddMessage(LorvizoTags.TerminalDataCommentId, new StringElement(terminalDatacommentId));
            AddMessage(LorvizoTags.TerminalDataCommentDesc, new StringElement(comment));
            // Score is written and read as a DoubleElement on both sides, so fractional values are
            // kept.
            AddMessage(LorvizoTags.Score, new DoubleElement(score));
        }

        protected UpdateRecordDataCommentRequest(Message message):base(message)
        {
            TerminalDataCommentId = GetElement<StringElement>(LorvizoTags.TerminalDataCommentId).Value;
            Description =GetElement<StringElement>(LorvizoTags.TerminalDataCommentDesc).Value;
            Score = GetElement<DoubleElement>(LorvizoTags.Score).Value;
        }

        public static new UpdateRecordDataCommentRequest Convert(Message message)
        {
            if (message.Tag == LorvizoTags.UpdateTerminalDataComment)
            {
                return new UpdateRecordDataCommentRequest(message);
            }
            return null;
        }
    }
}
