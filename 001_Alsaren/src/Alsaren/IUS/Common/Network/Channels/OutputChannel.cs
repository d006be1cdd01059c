/*
 * Client side of a request-response exchange over a channel. Each send writes a header and the
 * request buffer, then reads a header and a response buffer through the base Channel methods. The
 * plain forms return one response, while the callback forms keep reading responses until the
 * callback returns true.
 */
using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Network.Tcp;

namespace Alsaren.IUS.Common.Network.Channels
{
    public sealed class OutputChannel : Channel
    {
        /// <summary>
        /// Keeps the synchronous sends in turn, so one request and its reply are not interleaved
        /// with another on this channel.
        /// </summary>
        private readonly object _sendLocker = new object();

        public OutputChannel(int channelId, ITcp tcp) : base(channelId, tcp)
        {
        }

        internal IBuffer Send(IBuffer buffer, int timeout = 0)
        {
            lock (_sendLocker)
            {
                WriteHeader(timeout);
                WriteBuffer(buffer, 0);
                // The timeout goes only to the header calls; the buffer calls always receive 0.
                ReadHeader(timeout);
                return ReadBuffer(0);
            }
        }

        /// <summary>
        /// Runs the same sequence as Send without taking _sendLocker.
        /// </summary>
        internal async Task<IBuffer> SendAsync(IBuffer buffer, int timeout = 0)
        {
            await WriteHeaderAsync(timeout).ConfigureAwait(false);
            await WriteBufferAsync(buffer, 0).ConfigureAwait(false);
            await ReadHeaderAsync(timeout).ConfigureAwait(false);
            var receiveBuffer = await ReadBufferAsync(0).ConfigureAwait(false);

            return receiveBuffer;
        }

        internal void Send(IBuffer buffer, Func<IBuffer, bool> resultCallback, int timeout = 0)
        {
            if (resultCallback == null)
            {
                throw new ArgumentNullException(nameof(resultCallback));
            }

            lock (_sendLocker)
            {
                WriteHeader(timeout);
                WriteBuffer(buffer, 0);

                var hasRead = false;
                while (!hasRead)
                {
                    // Each pass reads a full header and buffer. The loop ends only when the
                    // callback returns true, so a callback that never does keeps this thread
                    // reading.
                    ReadHeader(timeout);
                    var receiveBuffer = ReadBuffer(0);
                    hasRead = resultCallback(receiveBuffer);
                }
            }
        }

        internal async Task SendAsync(IBuffer buffer, Func<IBuffer, bool> resultCallback,
            int timeout = 0)
        {
            if (resultCallback == null)
            {
                throw new ArgumentNullException(nameof(resultCallback));
            }

            await WriteHeaderAsync(timeout).ConfigureAwait(false);
            await WriteBufferAsync(buffer, 0).ConfigureAwait(false);

            var hasRead = false;
            while (!hasRead)
            {
                await ReadHeaderAsync(timeout).ConfigureAwait(false);
                var receiveBuffer = await ReadBufferAsync(0).ConfigureAwait(false);
                hasRead = resultCallback(receiveBuffer);
            }
        }

        public override string ToString()
        {
            return $"({Id})OutputChannel-{base.ToString()}";
        }
    }
}
