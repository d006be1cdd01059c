using System;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Client.Exceptions;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Channels;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.IUS.Common.Network.Leaf
{
    /// <summary>
    /// Client side of a leaf. It connects in the constructor: its output channel carries its requests,
    /// and in Dual mode a first connection is its input channel, on which the server pushes, so the
    /// server's leaf starts from its output channel and is online at once. A leaf that cannot connect
    /// stays offline and closed.
    /// </summary>
    public class ClientLeaf : Leaf, IClientLeafProxy
    {
        private const int EchoTimeout = 10000;

        /// <summary>
        /// One exchange at a time on the output channel, for sync and async sends alike.
        /// </summary>
        private readonly SemaphoreSlim _sendLocker = new SemaphoreSlim(1, 1);

        public ClientLeaf(LeafIdContext idContext, LeafMode mode, ITcpCreator tcpCreator)
            : base(idContext, mode)
        {
            try
            {
                if (Mode == LeafMode.Dual)
                {
                    var inputContext = new InputChannelContext(Id, Mode, ApplyChannelId(), tcpCreator.CreateTcp());
                    if (inputContext.InputChannel == null)
                    {
                        inputContext.Tcp.Disconnect();
                        throw new ErrorDataException("Handshake error");
                    }
                    RegisterInputChannel(inputContext.InputChannel, true);
                }

                var outputContext = new OutputChannelContext(Id, Mode, ApplyChannelId(), tcpCreator.CreateTcp());
                if (outputContext.OutputChannel == null)
                {
                    outputContext.Tcp.Disconnect();
                    throw new ErrorDataException("Handshake error");
                }
                RegisterOutputChannel(outputContext.OutputChannel, true);
            }
            catch (Exception ex)
            {
                Logger.WriteLineWarn($"ClientLeaf can not connect to {tcpCreator}:{ex.Message}");
            }

            Online = MainOutputChannel != null && (Mode != LeafMode.Dual || MainInputChannel != null);
            if (!Online)
            {
                Close();
            }
        }

        public Message Send(Message message, int timeout = 0)
        {
            return Send(ApplyToken(), message, timeout);
        }

        /// <summary>
        /// Waits up to timeout milliseconds (0: no limit) for the reply. Any failure, a timeout
        /// included, throws SendException carrying the network exception.
        /// </summary>
        public Message Send(TransferToken token, Message message, int timeout = 0)
        {
            _sendLocker.Wait();
            try
            {
                var buffer = GetOutputChannel().Send(new TransferMessage(token, message).GetBuffer(), timeout);
                return GetReplyData(token, buffer);
            }
            catch (Exception e)
            {
                throw new SendException(NetworkException.Convert(e));
            }
            finally
            {
                _sendLocker.Release();
            }
        }

        public Task<Message> SendAsync(Message message, int timeout = 0)
        {
            return SendAsync(ApplyToken(), message, timeout);
        }

        public async Task<Message> SendAsync(TransferToken token, Message message, int timeout = 0)
        {
            await _sendLocker.WaitAsync().ConfigureAwait(false);
            try
            {
                var buffer = await GetOutputChannel().SendAsync(new TransferMessage(token, message).GetBuffer(), timeout).ConfigureAwait(false);
                return GetReplyData(token, buffer);
            }
            catch (Exception e)
            {
                throw new SendException(NetworkException.Convert(e));
            }
            finally
            {
                _sendLocker.Release();
            }
        }

        public void Send(Message message, Action<SequenceSendResult> resultCallback)
        {
            Send(ApplyToken(), message, resultCallback);
        }

        /// <summary>
        /// The reply may be a sequence: the callback gets each part in turn until the last one. A
        /// reply that is no sequence is handed over as part 0 of 1. An exception thrown by the
        /// callback ends the send and reaches the caller as it is.
        /// </summary>
        public void Send(TransferToken token, Message message, Action<SequenceSendResult> resultCallback)
        {
            _sendLocker.Wait();
            try
            {
                GetOutputChannel().Send(new TransferMessage(token, message).GetBuffer(),
                    buffer => OnSequenceReceived(token, buffer, resultCallback));
            }
            catch (Exception e)
            {
                throw NetworkException.Convert(e);
            }
            finally
            {
                _sendLocker.Release();
            }
        }

        public Task SendAsync(Message message, Action<SequenceSendResult> resultCallback)
        {
            return SendAsync(ApplyToken(), message, resultCallback);
        }

        public async Task SendAsync(TransferToken token, Message message, Action<SequenceSendResult> resultCallback)
        {
            await _sendLocker.WaitAsync().ConfigureAwait(false);
            try
            {
                await GetOutputChannel().SendAsync(new TransferMessage(token, message).GetBuffer(),
                    buffer => OnSequenceReceived(token, buffer, resultCallback)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                throw NetworkException.Convert(e);
            }
            finally
            {
                _sendLocker.Release();
            }
        }

        private OutputChannel GetOutputChannel()
        {
            var channel = MainOutputChannel;
            if (IsClosed || channel == null)
            {
                throw new NotConnectedException();
            }
            return channel;
        }

        private static Message GetReplyData(TransferToken token, IBuffer buffer)
        {
            var reply = TransferMessage.Convert(buffer);
            if (reply == null || reply.Token != token)
            {
                throw new ErrorDataException();
            }
            return reply.Data;
        }

        private static bool OnSequenceReceived(TransferToken token, IBuffer buffer, Action<SequenceSendResult> resultCallback)
        {
            var data = GetReplyData(token, buffer);
            var sequence = SequenceMessage.Convert(data);
            var result = sequence != null
                ? new SequenceSendResult(sequence.Data, sequence.Index, sequence.Count)
                : new SequenceSendResult(data, 0, 1);
            resultCallback(result);
            return result.Index >= result.Count - 1;
        }

        /// <summary>
        /// The server acknowledges the echo request, then sends the echo result back as a request of
        /// its own over the input channel, so in Dual mode both channels are checked.
        /// </summary>
        public override bool Echo()
        {
            try
            {
                var echoToken = BeginEcho();
                var result = ResultMessage.Convert(Send(new EchoRequest(echoToken), EchoTimeout));
                return Mode == LeafMode.Dual ? EndEcho() : result != null;
            }
            catch
            {
            }
            finally
            {
                ReleaseEcho();
            }
            return false;
        }

        /// <summary>
        /// Echo messages from the server are answered here and not raised to MessageArrived.
        /// </summary>
        protected override void OnMessageArrived(MessageArrivedEventArgs e)
        {
            var echoRequest = EchoRequest.Convert(e.Message);
            var echoResult = EchoResult.Convert(e.Message);
            if (echoRequest != null)
            {
                e.Reply(new EchoResult(echoRequest.Token));
            }
            else if (echoResult != null)
            {
                OnEchoResultReceived(echoResult.Token);
                e.Reply(new ResultMessage(0));
            }
            else
            {
                base.OnMessageArrived(e);
            }
        }

        protected override HostInfo GetRemoteHostInfo()
        {
            return MainOutputChannel?.Remote ?? MainInputChannel?.Remote;
        }

        protected override HostInfo GetLocalHostInfo()
        {
            return MainOutputChannel?.Local ?? MainInputChannel?.Local;
        }
    }
}
