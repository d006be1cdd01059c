/*
 * Output-side channel context. It either wraps an existing output channel or negotiates a new one
 * over a TCP connection. Handshake writes this leaf's id, the Output channel type and the mode as
 * ints.
 */
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Channels;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Network.Tcp.Extensions;

namespace Alsaren.IUS.Common.Network.Leaf
{
    public class OutputChannelContext : ChannelContext
    {
        public OutputChannel OutputChannel => (OutputChannel)Channel;

        internal OutputChannelContext(string leafId, LeafMode mode,OutputChannel outputChannel, ITcp tcp) 
            : base(leafId, mode, outputChannel, tcp)
        {

        }

        internal OutputChannelContext(string leafId, LeafMode mode,int channelId, ITcp tcp) 
            : base(leafId, mode, tcp)
        {
            Handshake();

            // The peer's handshake is read back in the same order. Only a peer with the same leaf
            // id and mode that reports itself as Input gets an OutputChannel; otherwise Channel is
            // not set here.
            var id = tcp.ReadString();
            var type = (ChannelType)tcp.ReadInt();
            var leafMode = (LeafMode) tcp.ReadInt();
            if (LeafId == id && type == ChannelType.Input && leafMode == Mode)
            {
                Channel = new OutputChannel(channelId, tcp);
            }
        }

        internal override sealed void Handshake()
        {
            Tcp.WriteString(LeafId);
            Tcp.WriteInt((int)ChannelType.Output);
            Tcp.WriteInt((int) Mode);
        }

        internal override sealed async Task HandshakeAsync()
        {
            await Tcp.WriteStringAsync(LeafId).ConfigureAwait(false);
            await Tcp.WriteIntAsync((int)ChannelType.Output).ConfigureAwait(false);
            await Tcp.WriteIntAsync((int)Mode).ConfigureAwait(false);
        }
    }
}
