/*
 * Thread-safe list of reply messages keyed by transfer token, each stamped with its creation time
 * so stale entries can be dropped. Every operation takes the same lock. Lookups search the list
 * linearly using TransferToken equality, which compares ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Network.Channels;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.IUS.Common.Network.Leaf
{
    internal class MessageCache
    {
        private readonly IList<MessageCacheItem> _caches;
        private readonly object _locker= new object();

        /// <summary>
        /// Maximum entry age in milliseconds; 600000 ms is ten minutes.
        /// </summary>
        const int Timeout = 600000;

        public MessageCache()
        {
            _caches = new List<MessageCacheItem>();
        }

        public bool CacheExists(TransferToken token)
        {
            lock(_locker)
            {
                return _caches.Any(x => x.Token == token);
            }
        }

        public Message GetCachedMessage(TransferToken token)
        {
            lock(_locker)
            {
                var cacheMessage = _caches.FirstOrDefault(x => x.Token == token);
                return cacheMessage?.Message;
            }
        }

        /// <summary>
        /// Keeps the first message stored for a token; adding again under an existing token changes
        /// nothing.
        /// </summary>
        public void AddMessage(TransferToken token, Message message)
        {
            lock(_locker)
            {
                var cacheMessage = _caches.FirstOrDefault(x => x.Token == token);
                if (cacheMessage == null)
                {
                    _caches.Add(new MessageCacheItem(token, message));
                }
            }
        }

        public void RemoveCache(TransferToken token)
        {
            lock(_locker)
            {
                var cacheMessage = _caches.FirstOrDefault(x => x.Token == token);
                if (cacheMessage != null)
                {
                    _caches.Remove(cacheMessage);
                }
            }
        }
        public void CleanCaches()
        {
            lock(_locker)
            {
                // Iterates over a snapshot so entries can be removed from the list during the
                // loop.
                var clearCaches = _caches.ToArray();
                foreach (var clearCache in clearCaches)
                {
                    // Example: an entry created 11 minutes ago is 660000 ms old, above 600000, and
                    // is removed; one 9 minutes old stays.
                    if ((DateTime.Now.Ticks - clearCache.CreateTicks) / TimeSpan.TicksPerMillisecond > Timeout)
                    {
                        _caches.Remove(clearCache);
                    }
                }
            }
        }
    }

    internal class MessageCacheItem
    {
        public TransferToken Token
        {
            get;
        }
        public Message Message
        {
            get;
        }
        public long CreateTicks
        {
            get;
        }

        public MessageCacheItem(TransferToken token,Message message)
        {
            Token = token;
            Message = message;
            // Local wall-clock ticks, compared with DateTime.Now in CleanCaches.
            CreateTicks = DateTime.Now.Ticks;
        }
    }
}
