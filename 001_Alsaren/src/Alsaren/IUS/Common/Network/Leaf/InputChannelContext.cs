/*
 * Sets up the input end of a leaf connection. When a ClientLeaf builds it, the constructor sends
 * this side's handshake and keeps an InputChannel only if the peer answers with a matching one.
 * When ChannelContext.Accept builds it, the channel comes already made.
 */
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Channels;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Network.Tcp.Extensions;

namespace Alsaren.IUS.Common.Network.Leaf
{
    public class InputChannelContext : ChannelContext
    {
        /// <summary>
        /// This is null when the peer's handshake did not match, because Channel is then never set.
        /// </summary>
        public InputChannel InputChannel => (InputChannel)Channel;

        internal InputChannelContext(string leafId, LeafMode mode, InputChannel inputChannel, ITcp tcp)
            : base(leafId, mode, inputChannel, tcp)
        {
        }

        /// <summary>
        /// Sends this side's handshake, then reads the peer's; the channel is created only if the
        /// peer reports the same leaf id and mode and declares itself an Output channel.
        /// </summary>
        internal InputChannelContext(string leafId, LeafMode mode, int channelId, ITcp tcp)
            : base(leafId, mode, tcp)
        {
            Handshake();

            // The peer's answer is read in the same order Handshake writes: the id string, then
            // the channel type, then the mode.
            var id = tcp.ReadString();
            var type = (ChannelType)tcp.ReadInt();
            var leafMode = (LeafMode)tcp.ReadInt();
            // The peer must name the opposite end, Output, because this input channel pairs with
            // its output.
            if (LeafId == id && type == ChannelType.Output && leafMode == Mode)
            {
                Channel = new InputChannel(channelId, tcp);
            }
        }

        /// <summary>
        /// Sealed, so the call from the constructor always runs this code.
        /// </summary>
        internal override sealed void Handshake()
        {
            Tcp.WriteString(LeafId);
            Tcp.WriteInt((int)ChannelType.Input);
            Tcp.WriteInt((int)Mode);
        }

        internal override sealed async Task HandshakeAsync()
        {
            await Tcp.WriteStringAsync(LeafId).ConfigureAwait(false);
            await Tcp.WriteIntAsync((int)ChannelType.Input).ConfigureAwait(false);
            await Tcp.WriteIntAsync((int)Mode).ConfigureAwait(false);
        }
    }
}
