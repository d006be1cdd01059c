/*
 * Sends a new comment on a piece of terminal data. The user id, comment text, numeric score and
 * terminal data id each go under their own LorvizoTags key, and the protected constructor reads
 * all four back when Convert sees the AddTerminalDataComment tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDataComments
{
    internal class AddRecordDataCommentRequest:DictionaryMessage
    {
        public string UserId { get; }
        public string Description { get; }
        public double Score { get; }
        public string TerminalDataId { get; }

        /// <summary>
        /// The parameter order is user id, data id, score, comment, which differs from the property
        /// order; Description holds the comment argument.
        /// </summary>
        public AddRecordDataCommentRequest(string userId, string terminalDataId, double score, string comment):base(LorvizoTags.AddTerminalDataComment)
        {
            UserId = userId;
            Score = score;
            Description = comment;
            TerminalDataId = terminalDataId;
            AddMessage(LorvizoTags.RdAccountId, new StringElement(userId));
            AddMessage(LorvizoTags.TerminalDataCommentDesc, new StringElement(comment));
            // The score travels as a DoubleElement, so any double value, including fractions, is
            // kept as given.
            AddMessage(LorvizoTags.Score, new DoubleElement(score));
            AddMessage(LorvizoTags.TerminalDataId, new StringElement(terminalDataId));
        }

        protected AddRecordDataCommentRequest(Message message):base(message)
        {
            UserId = GetElement<StringElement>(LorvizoTags.RdAccountId).Value;
            Description = GetElement<StringElement>(LorvizoTags.TerminalDataCommentDesc).Value;
            Score = GetElement<DoubleElement>(LorvizoTags.Score).Value;
            TerminalDataId = GetElement<StringElement>(LorvizoTags.TerminalDataId).Value;
        }

        public static new AddRecordDataCommentRequest Convert(Message message)
        {
            if (message.Tag == LorvizoTags.AddTerminalDataComment)
            {
                return new AddRecordDataCommentRequest(message);
            }
            return null;
        }
    }
}
