using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Network.Tcp.Extensions;

namespace Alsaren.IUS.Common.Network.Channels
{
    /// <summary>
    /// One TCP connection of a leaf. Each request or reply is a 4-byte header followed by a buffer
    /// as AsyncBufferWriter writes it. A read or write that fails or times out leaves the stream out
    /// of step with the peer, so it closes the channel before the error goes on. A timeout of 0 waits
    /// without limit; the sync methods run the async ones, whose awaits never return to the caller's
    /// context.
    /// </summary>
    public abstract class Channel
    {
        private const int HeaderFlag = 0x4641454C;

        private readonly object _closeLocker = new object();

        protected ITcp Tcp { get; }

        public int Id { get; private set; }

        public bool IsClosed { get; private set; }

        public HostInfo Remote { get; }

        public HostInfo Local { get; }

        public event EventHandler Closed;

        protected Channel(int channelId, ITcp tcp)
        {
            Id = channelId;
            Tcp = tcp;
            Remote = tcp.Remote;
            Local = tcp.Local;
        }

        internal void UpdateChannelId(int id)
        {
            Id = id;
        }

        public void Close()
        {
            lock (_closeLocker)
            {
                if (IsClosed) return;
                IsClosed = true;
            }
            Tcp.Disconnect();
            Closed?.Invoke(this, EventArgs.Empty);
        }

        protected void WriteHeader(int timeout)
        {
            WriteHeaderAsync(timeout).GetAwaiter().GetResult();
        }

        protected Task WriteHeaderAsync(int timeout)
        {
            return RunAsync(async () =>
            {
                await Tcp.WriteStream.WriteAsync(BitConverter.GetBytes(HeaderFlag), 0, 4).ConfigureAwait(false);
                return true;
            });
        }

        protected void ReadHeader(int timeout)
        {
            ReadHeaderAsync(timeout).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The timeout is the wait for the peer's answer to begin.
        /// </summary>
        protected Task ReadHeaderAsync(int timeout)
        {
            return RunAsync(async () =>
            {
                var read = Tcp.ReadBytesAsync(4);
                if (timeout > 0 && await Task.WhenAny(read, Task.Delay(timeout)).ConfigureAwait(false) != read)
                {
                    throw new ConnectionTmeoutException();
                }
                if (BitConverter.ToInt32(await read.ConfigureAwait(false), 0) != HeaderFlag)
                {
                    throw new ErrorDataException("Header error");
                }
                return true;
            });
        }

        protected void WriteBuffer(IBuffer buffer, int timeout)
        {
            WriteBufferAsync(buffer, timeout).GetAwaiter().GetResult();
        }

        protected Task WriteBufferAsync(IBuffer buffer, int timeout)
        {
            return RunAsync(async () =>
            {
                await new AsyncBufferWriter(Tcp.WriteStream).WriteBufferAsync(buffer).ConfigureAwait(false);
                return true;
            });
        }

        protected IBuffer ReadBuffer(int timeout)
        {
            return ReadBufferAsync(timeout).GetAwaiter().GetResult();
        }

        protected Task<IBuffer> ReadBufferAsync(int timeout)
        {
            return RunAsync(() => new AsyncBufferReader(Tcp.ReadStream).ReadBufferAsync());
        }

        private async Task<T> RunAsync<T>(Func<Task<T>> io)
        {
            try
            {
                return await io().ConfigureAwait(false);
            }
            catch
            {
                Close();
                throw;
            }
        }

        public override string ToString()
        {
            return $"{Local}->{Remote}";
        }
    }
}
