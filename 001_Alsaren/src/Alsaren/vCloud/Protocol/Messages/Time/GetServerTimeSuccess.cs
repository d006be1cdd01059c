/*
 * Replies to a server-time request with one DateTime stored under CurrentServerDateTime. One
 * constructor writes it from a value and the other reads it from a received message.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Time
{
    /// <summary>
    /// get server time success
    /// </summary>
    public class GetServerTimeSuccess : DictionaryMessage
    {
        public DateTime ServerTime { get; }
        public GetServerTimeSuccess(DateTime time)
            : base(TimeTags.GetServerTimeSuccess)
        {
            ServerTime = time;
            AddMessage(TimeTags.CurrentServerDateTime, new DateTimeElement(ServerTime));
        }

        public GetServerTimeSuccess(Message message)
            : base(message)
        {
            // Reads the element without a HasTag check, and Convert checks only the tag, so the
            // element is expected to be present.
            ServerTime = GetElement<DateTimeElement>(TimeTags.CurrentServerDateTime).Value;
        }

        public static new GetServerTimeSuccess Convert(Message message)
        {
            if (message.Tag != TimeTags.GetServerTimeSuccess)
            {
                return null;
            }
            return new GetServerTimeSuccess(message);
        }
    }
}
