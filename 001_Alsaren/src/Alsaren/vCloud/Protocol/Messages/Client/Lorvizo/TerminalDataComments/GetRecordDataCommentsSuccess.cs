/*
 * Returns the comments on a terminal data item as a list: the sending constructor packs each
 * comment into a ListElement under LorvizoTags.TerminalDataComments, and the receiving constructor
 * converts the list's entries back into ImageCommentMessage objects.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDataComments
{
    internal class GetRecordDataCommentsSuccess:DictionaryMessage
    {
        public IReadOnlyList<ImageCommentMessage> TerminalDataComments { get; }

        public GetRecordDataCommentsSuccess(IEnumerable<ImageCommentMessage> commentMessages):base(LorvizoTags.GetTerminalDataCommentsSuccess)
        {
            var commentsListElement = new ListElement();
            foreach (var commentMessage in commentMessages)
            {
                commentsListElement.AddMessage(commentMessage);
            }
            AddMessage(LorvizoTags.TerminalDataComments, commentsListElement);
            // The property is derived from the packed list rather than from the argument, so the
            // caller's sequence is enumerated once. With three comments passed in,
            // TerminalDataComments has three converted entries; with none, it is empty.
            TerminalDataComments = new List<ImageCommentMessage>(commentsListElement.Value.Select(ImageCommentMessage.Convert).ToList());
        }

        public GetRecordDataCommentsSuccess(Message message):base(message)
        {
            TerminalDataComments = new List<ImageCommentMessage>(GetElement<ListElement>(LorvizoTags.TerminalDataComments).Value.Select(ImageCommentMessage.Convert).ToList());
        }

        public static new GetRecordDataCommentsSuccess Convert(Message message)
        {
            if (message.Tag == LorvizoTags.GetTerminalDataCommentsSuccess)
            {
                return new GetRecordDataCommentsSuccess(message);
            }
            return null;
        }
    }
}
