using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Channels;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Network.Tcp.Extensions;

namespace Alsaren.IUS.Common.Network.Leaf
{
    /// <summary>
    /// A connection with its handshake: the leaf id, this end's channel type and the leaf mode. The
    /// Channel stays null when the peer's handshake does not match.
    /// </summary>
    public abstract class ChannelContext
    {
        public string LeafId { get; }

        public LeafMode Mode { get; }

        public Channel Channel { get; protected set; }

        internal ITcp Tcp { get; }

        internal ChannelContext(string leafId, LeafMode mode, Channel channel, ITcp tcp)
            : this(leafId, mode, tcp)
        {
            Channel = channel;
        }

        internal ChannelContext(string leafId, LeafMode mode, ITcp tcp)
        {
            LeafId = leafId;
            Mode = mode;
            Tcp = tcp;
        }

        internal abstract void Handshake();

        internal abstract Task HandshakeAsync();

        /// <summary>
        /// The accepting side: reads the handshake a connecting ClientLeaf sends first and gives the
        /// opposite end, an input channel for the client's output and an output channel for its
        /// input. The leaf answers with its own handshake when it takes the context.
        /// </summary>
        public static ChannelContext Accept(ITcp tcp)
        {
            var id = tcp.ReadString();
            var type = (ChannelType)tcp.ReadInt();
            var mode = (LeafMode)tcp.ReadInt();
            if (type == ChannelType.Output)
            {
                return new InputChannelContext(id, mode, new InputChannel(Leaf.UnAssignedChannelId, tcp), tcp);
            }
            return new OutputChannelContext(id, mode, new OutputChannel(Leaf.UnAssignedChannelId, tcp), tcp);
        }
    }
}
