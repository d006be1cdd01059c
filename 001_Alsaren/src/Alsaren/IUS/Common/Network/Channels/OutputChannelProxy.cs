/*
 * Pooled handle to an OutputChannel. Each send method passes its arguments unchanged to the
 * wrapped channel, and disposing the handle returns the channel to its factory through the
 * ChannelProxy base.
 */
using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.IO;

namespace Alsaren.IUS.Common.Network.Channels
{
    internal class OutputChannelProxy : ChannelProxy<OutputChannel>, IOutputChannelProxy
    {
        public OutputChannelProxy(OutputChannel channel, ChannelFactory<OutputChannel> factory)
            : base(channel, factory)
        {
        }

        /// <summary>
        /// Goes through the channel's locked Send, so synchronous callers sharing this channel take
        /// turns.
        /// </summary>
        public IBuffer Send(IBuffer buffer, int timeout = 0)
        {
            return Channel.Send(buffer, timeout);
        }

        public void Send(IBuffer buffer, Func<IBuffer, bool> resultCallback, int timeout = 0)
        {
            Channel.Send(buffer, resultCallback, timeout);
        }

        public async Task<IBuffer> SendAsync(IBuffer buffer, int timeout = 0)
        {
            return await Channel.SendAsync(buffer, timeout).ConfigureAwait(false);
        }

        public async Task SendAsync(IBuffer buffer, Func<IBuffer, bool> resultCallback,
            int timeout = 0)
        {
            await Channel.SendAsync(buffer, resultCallback, timeout).ConfigureAwait(false);
        }
    }
}
