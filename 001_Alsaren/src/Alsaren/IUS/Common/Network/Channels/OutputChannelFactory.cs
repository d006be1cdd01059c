/*
 * Channel pool for OutputChannel whose MakeChannelProxy override makes GetChannel return an
 * OutputChannelProxy. This exposes the send operations while keeping the return-to-pool behaviour.
 */
using System;

namespace Alsaren.IUS.Common.Network.Channels
{
    internal class OutputChannelFactory : ChannelFactory<OutputChannel>
    {
        public OutputChannelFactory(Func<OutputChannel> channelCreator, int maxInventory = 4,
            OutputChannel sampleChannel = null)
            : base(channelCreator, maxInventory, sampleChannel)
        {
        }

        protected override IChannelProxy MakeChannelProxy(OutputChannel channel)
        {
            return new OutputChannelProxy(channel, this);
        }
    }
}
