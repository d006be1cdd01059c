/*
 * Event data for an incoming request that lets a handler answer it: Reply forwards the message,
 * with the stored channel and token, to the delegate supplied by the leaf.
 */
using System;
using Alsaren.IUS.Common.Network.Channels;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.IUS.Common.Network.Leaf
{
    public class MessageArrivedEventArgs : EventArgs
    {
        private readonly Func<InputChannel, TransferToken, Message, bool> _doReply;
        private readonly InputChannel _inputChannel;
        private readonly TransferToken _transferToken;

        public Message Message { get; }
        public bool Replied
        {
            get;
            private set;
        }

        public MessageArrivedEventArgs(Func<InputChannel, TransferToken, Message, bool> doReply, InputChannel inputChannel, TransferToken transferToken, Message message)
        {
            _doReply = doReply;
            _inputChannel = inputChannel;
            _transferToken = transferToken;
            Message = message;
        }
        public bool Reply(Message message)
        {
            var result = _doReply.Invoke(_inputChannel, _transferToken, message);
            // Replied becomes true after the first Reply call even when that send returned false,
            // so Leaf.OnMessageArrived will not add its default reply.
            if (!Replied)
            {
                Replied = true;
            }
            return result;
        }
    }
}
