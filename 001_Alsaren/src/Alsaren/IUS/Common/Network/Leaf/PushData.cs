/*
 * Pairs a message to push with an id and an optional tag, handed back through the push success and
 * failure events.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.IUS.Common.Network.Leaf
{
    public class PushData
    {
        public string PushId { get; }
        public Message Message { get; }
        public object Tag { get; }
        public PushData(string pushId, Message message, object tag = null)
        {
            PushId = pushId;
            Message = message;
            Tag = tag;
        }
    }
}
