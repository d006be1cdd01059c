/*
 * Thread-safe registry of channels keyed by their Id.
 */
using System.Collections.Concurrent;
using System.Linq;
using Alsaren.IUS.Common.Log;

namespace Alsaren.IUS.Common.Network.Channels
{
    internal class ChannelCollection
    {
        private readonly ConcurrentDictionary<int, Channel> _channels =
            new ConcurrentDictionary<int, Channel>();

        public int Count => _channels.Count;

        public void AddChannel(Channel channel)
        {
            // A channel whose Id is already present replaces the stored one.
            _channels.AddOrUpdate(channel.Id, id => channel, (id, existChannel) => channel);
        }

        public void RemoveChannel(Channel channel)
        {
            Channel removedChannel;
            _channels.TryRemove(channel.Id, out removedChannel);

            if (removedChannel == null)
            {
                // Removing an unknown channel is not an error; it only logs a warning.
                Logger.WriteLineWarn($"Channel:{channel.Id} not found in collection");
            }
        }

        public void Close()
        {
            // Closes a snapshot of the current channels, so the dictionary may change while
            // closing goes on.
            foreach (var channel in _channels.Values.ToArray())
            {
                channel.Close();
            }
        }
    }
}
