/*
 * Confirms a comment update by returning its modification time, written as a DateTimeElement under
 * LorvizoTags.ModifyTime and read back from the same key.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDataComments
{
    internal class UpdateRecordDataCommentSuccess:DictionaryMessage
    {
        public DateTime ModifyTime { get; }

        public UpdateRecordDataCommentSuccess(DateTime modifyTime):base(LorvizoTags.UpdateTerminalDataCommentSuccess)
        {
            ModifyTime = modifyTime;
            AddMessage(LorvizoTags.ModifyTime, new DateTimeElement(modifyTime));
        }

        public UpdateRecordDataCommentSuccess(Message message):base(message)
        {
            ModifyTime = GetElement<DateTimeElement>(LorvizoTags.ModifyTime).Value;
        }

        /// <summary>
        /// Returns null unless the tag is UpdateTerminalDataCommentSuccess, so a caller must check
        /// the result before reading ModifyTime.
        /// </summary>
        public static new UpdateRecordDataCommentSuccess Convert(Message message)
        {
            if (message.Tag == LorvizoTags.UpdateTerminalDataCommentSuccess)
            {
                return new UpdateRecordDataCommentSuccess(message);
            }
            return null;
        }
    }
}
