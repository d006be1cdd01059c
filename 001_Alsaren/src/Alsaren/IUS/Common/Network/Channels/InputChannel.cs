using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Tcp;

namespace Alsaren.IUS.Common.Network.Channels
{
    /// <summary>
    /// Receives the peer's requests one at a time and writes the replies back on the same
    /// connection; a request may get several replies (a sequence).
    /// </summary>
    public sealed class InputChannel : Channel
    {
        private readonly object _replyLocker = new object();

        public event EventHandler<BufferEventArgs> BufferReceived;

        public InputChannel(int channelId, ITcp tcp) : base(channelId, tcp)
        {
        }

        /// <summary>
        /// Starts the receive loop on its own thread; it runs until the channel closes.
        /// </summary>
        internal void StartReceive()
        {
            Task.Factory.StartNew(Receive, TaskCreationOptions.LongRunning);
        }

        internal Task StartReceiveAsync()
        {
            StartReceive();
            return Task.CompletedTask;
        }

        private void Receive()
        {
            try
            {
                while (!IsClosed)
                {
                    ReadHeader(0);
                    var buffer = ReadBuffer(0);
                    try
                    {
                        BufferReceived?.Invoke(this, new BufferEventArgs(buffer));
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError($"{this} handle request error:{ex}");
                    }
                }
            }
            catch (Exception)
            {
                Close();
            }
        }

        internal void Reply(IBuffer buffer)
        {
            lock (_replyLocker)
            {
                WriteHeader(0);
                WriteBuffer(buffer, 0);
            }
        }

        public override string ToString()
        {
            return $"({Id})InputChannel-{base.ToString()}";
        }
    }
}
