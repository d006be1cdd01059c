/*
 * Pools idle channels of type T for reuse. GetChannel hands out a pooled channel, or a new one
 * from the creator delegate, wrapped in a proxy, and disposing the proxy calls Put to return it.
 * Idle channels are tracked twice: their Ids wait in _channelIds and the channels sit in
 * _channels. A pooled channel that closes leaves the dictionary through its Closed event, while
 * its Id stays queued. An optional sample channel stays pooled and is never closed by the factory.
 */
using System;
using System.Collections.Concurrent;

namespace Alsaren.IUS.Common.Network.Channels
{
    internal class ChannelFactory<T> : IChannelFactory, IDisposable
        where T : Channel
    {
        private readonly ConcurrentDictionary<long, T> _channels;

        /// <summary>
        /// Queue of idle Ids. TryTake never waits, so an empty pool falls through to creating a new
        /// channel.
        /// </summary>
        private readonly BlockingCollection<long> _channelIds;

        private readonly int _maxInventory;

        private readonly T _sampleChannel;
        private readonly Func<T> _channelCreator;

        private bool _disposed;

        public ChannelFactory(Func<T> channelCreator, int maxInventory = 4,
            T sampleChannel = null)
        {
            _channels = new ConcurrentDictionary<long, T>();
            _channelIds = new BlockingCollection<long>();

            _channelCreator = channelCreator;
            _maxInventory = maxInventory;
            _sampleChannel = sampleChannel;

            if (_sampleChannel != null)
            {
                Put(_sampleChannel);
            }
        }

        ~ChannelFactory()
        {
            DoDispose();
        }

        protected virtual IChannelProxy MakeChannelProxy(T channel)
        {
            return new ChannelProxy<T>(channel, this);
        }

        public IChannelProxy GetChannel()
        {
            long idFromPool;
            T channelFromPool;

            if (_channelIds.TryTake(out idFromPool))
            {
                // Fails when the channel closed while idle: OnChannelClosed removed it but left
                // its Id queued, so a fresh channel takes its place.
                if (!_channels.TryRemove(idFromPool, out channelFromPool))
                {
                    channelFromPool = _channelCreator();

                    if (channelFromPool == null)
                    {
                        throw new NullReferenceException("Channel can not be created.");
                    }
                }
            }
            else
            {
                channelFromPool = _channelCreator();

                if (channelFromPool == null)
                {
                    throw new NullReferenceException("Channel can not be created.");
                }
            }

            // Channels in use are no longer watched; Put subscribes again when the channel comes
            // back.
            channelFromPool.Closed -= OnChannelClosed;

            return MakeChannelProxy(channelFromPool);
        }

        internal void Put(T channel)
        {
            // The sample is counted in _channels, so one slot is kept for it. With maxInventory 4
            // and a sample, other channels are accepted only while the pool holds fewer than 3, so
            // it caps at the sample plus two others. Surplus channels are closed.
            var maxLength = _sampleChannel != null ? _maxInventory - 1 : _maxInventory;

            if (channel != _sampleChannel && _channels.Count >= maxLength)
            {
                channel.Close();
                return;
            }

            // If the Id is already pooled, nothing is queued or subscribed.
            if (_channels.TryAdd(channel.Id, channel))
            {
                _channelIds.Add(channel.Id);
                channel.Closed += OnChannelClosed;
            }
        }

        private void OnChannelClosed(object sender, EventArgs eventArgs)
        {
            var channel = (T) sender;
            channel.Closed -= OnChannelClosed;

            var id = channel.Id;
            T removeChannel;
            if (!_channels.TryRemove(id, out removeChannel) || removeChannel != channel)
            {
                throw new InvalidOperationException("Can not find the channel from the factory.");
            }
        }

        private void DoDispose()
        {
            if (!_disposed)
            {
                while (_channelIds.Count > 0)
                {
                    long id;
                    T channel;

                    if (_channelIds.TryTake(out id))
                    {
                        if (_channels.TryRemove(id, out channel))
                        {
                            channel.Closed -= OnChannelClosed;
                            if (channel != _sampleChannel)
                            {
                                channel.Close();
                            }
                        }
                    }
                }

                // After this, the Add in Put throws ObjectDisposedException, which ChannelProxy
                // catches.
                _channelIds.Dispose();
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
