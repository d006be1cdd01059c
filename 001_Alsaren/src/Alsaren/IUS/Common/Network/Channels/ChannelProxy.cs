/*
 * Wraps a channel borrowed from a ChannelFactory and gives it back when disposed or finalized. If
 * the factory is already disposed, the channel is closed instead.
 */
using System;

namespace Alsaren.IUS.Common.Network.Channels
{
    internal class ChannelProxy<T> : IChannelProxy, IDisposable
        where T : Channel
    {
        protected readonly T Channel;

        private readonly ChannelFactory<T> _factory;

        private bool _disposed;

        public ChannelProxy(T channel, ChannelFactory<T> factory)
        {
            Channel = channel;
            _factory = factory;
        }

        ~ChannelProxy()
        {
            DoDispose();
        }

        private void DoDispose()
        {
            // The flag makes this run at most once, so repeated Dispose calls cannot hand the same
            // channel back to the pool twice.
            if (!_disposed)
            {
                try
                {
                    _factory.Put(Channel);
                }
                catch (ObjectDisposedException)
                {
                    Channel.Close();
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            DoDispose();
            GC.SuppressFinalize(this);
        }
    }
}
