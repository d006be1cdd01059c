/*
 * Server side of a leaf, built around the channel context of the first connection. More input
 * channels can be added later, and the main output can be replaced through UpdateOutputChannel.
 * Requests go out on the main output with Send or SendAsync, which insist that the reply carries
 * the same transfer token. Pushes are queued on a SequenceExecutor that calls DoPush for each, and
 * every outcome is reported through PushSuccess or PushFailed. Echo requests from the peer are
 * acknowledged and then answered over the main output, while Echo probes the peer the same way.
 */
using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Leaf;
using Alsaren.IUS.Common.Network.Channels;
using Alsaren.IUS.Common.Transfer;
using Alsaren.IUS.Common.Utilities.Executors;

namespace Alsaren.IUS.Common.Network.Leaf
{
    /// <summary>
    /// Server by encapsulating multiple channels is used for communicating with a Client.
    /// </summary>
    public class ServerLeaf : Leaf
    {
        /// <summary>
        /// Timeout in milliseconds for push and echo sends, passed to Send.
        /// </summary>
        private const int PushTimeout = 10000;

        private readonly SequenceExecutor<PushData> _pushExecutor = new SequenceExecutor<PushData>("PushExecutor");

        public event EventHandler<PushDataEventArgs> PushSuccess;
        public event EventHandler<PushDataEventArgs> PushFailed;


        public ServerLeaf(string id, LeafMode mode, ChannelContext channelContext)
            : base(new LeafIdContext(id), mode)
        {
            if (channelContext is OutputChannelContext outputChannelContext)
            {
                var outputChannel = outputChannelContext.OutputChannel;
                RegisterOutputChannel(outputChannel, true);
                outputChannelContext.Handshake();
            }
            else if (channelContext is InputChannelContext inputChannelContext)
            {
                var inputChannel = inputChannelContext.InputChannel;
                // An input context becomes the main input only in Single mode. In Dual and None it
                // is an ordinary channel, so its closing alone closes the leaf only when no
                // channels remain or an echo fails.
                if (Mode == LeafMode.Single)
                {
                    RegisterInputChannel(inputChannel, true);
                }
                else
                {
                    RegisterInputChannel(inputChannel);
                }
                inputChannelContext.Handshake();
            }

            // && binds tighter than ||: Dual is online only with a main output, Single and None
            // only with a main input. Example: a Dual or None leaf built from an input context
            // starts offline, because that input is not registered as main.
            Online = Mode == LeafMode.Dual && MainOutputChannel != null ||
                     (Mode == LeafMode.Single || Mode == LeafMode.None) && MainInputChannel != null;
        }

        protected override void OnMessageArrived(MessageArrivedEventArgs e)
        {
            // An echo request is acknowledged with ResultMessage(0) first. Its token is then sent
            // back inside an EchoResult as a separate request over the main output. Other messages
            // follow the base path.
            var echoRequest = EchoRequest.Convert(e.Message);
            if (echoRequest != null)
            {
                e.Reply(new ResultMessage(0));
                ResponseEcho(echoRequest.Token);
            }
            else
            {
                base.OnMessageArrived(e);
            }
        }

        private void ResponseEcho(string echoToken)
        {
            var token = ApplyToken();
            Send(token,new EchoResult(echoToken));
        }

        public void AddInputChannel(InputChannelContext inputChannelContext)
        {
            inputChannelContext.Handshake();
            RegisterInputChannel(inputChannelContext.InputChannel);
        }

        public async Task AddInputChannelAsync(InputChannelContext inputChannelContext)
        {
            await inputChannelContext.HandshakeAsync().ConfigureAwait(false);
            await RegisterInputChannelAsync(inputChannelContext.InputChannel).ConfigureAwait(false);
        }

        /// <summary>
        /// Validates the channel, performs the handshake, then registers the channel as the new
        /// main output. A null channel, as left by an OutputChannelContext whose handshake reply
        /// did not match, is rejected.
        /// </summary>
        public void UpdateOutputChannel(OutputChannelContext outputChannelContext)
        {
            var outputChannel = outputChannelContext.OutputChannel;
            if (outputChannel == null)
            {
                throw new ArgumentNullException(nameof(outputChannel));
            }
            if (outputChannel.IsClosed)
            {
                throw new ArgumentException($"{nameof(outputChannel)} can not be closed.");
            }
            outputChannelContext.Handshake();
            RegisterOutputChannel(outputChannel, true);
        }

        /// <summary>
        /// Same checks and order as UpdateOutputChannel, with an awaited handshake.
        /// </summary>
        public async Task UpdateOutputChannelAsync(OutputChannelContext outputChannelContext)
        {
            var outputChannel = outputChannelContext.OutputChannel;
            if (outputChannel == null)
            {
                throw new ArgumentNullException(nameof(outputChannel));
            }
            if (outputChannel.IsClosed)
            {
                throw new ArgumentException($"{nameof(outputChannel)} can not be closed.");
            }
            await outputChannelContext.HandshakeAsync();
            RegisterOutputChannel(outputChannel, true);
        }


        /// <summary>
        /// Runs for each queued push, and a null push sends nothing and returns true. A closed leaf
        /// counts as a connection failure. Any error raises PushFailed. Only connection-type errors
        /// close the main output, which closes the leaf through OnChannelClosed, and make the
        /// result false.
        /// </summary>
        private bool DoPush(PushData pushData)
        {
            var result = true;
            try
            {
                if (IsClosed)
                {
                    throw new NotConnectedException();
                }

                if (pushData != null)
                {
                    var token = ApplyToken();
                    Send(token, pushData.Message, PushTimeout);
                    OnPushSuccess(pushData);
                }
            }
            catch (Exception e)
            {
                if (pushData != null)
                {
                    OnPushFailed(pushData);
                }
                var networkException = NetworkException.Convert(e);
                if (networkException is ConnectionAbortException || networkException is NotConnectedException || networkException is CanNotConnectException)
                {
                    MainOutputChannel?.Close();
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns at once; the push runs later on the executor.
        /// </summary>
        public void Push(PushData pushData)
        {
            _pushExecutor.Add(DoPush, pushData);
        }

        /// <summary>
        /// Message replied.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="message">The message to be sent</param>
        /// <param name="timeout">>=0</param>
        /// <returns></returns>
        public Message Send(TransferToken token, Message message, int timeout = 0)
        {
            // Wraps the message with the token, sends it on the main output and reads the reply
            // buffer. A reply that does not convert, or that carries a different token, throws
            // ErrorDataException. Every exception leaves through NetworkException.Convert.
            try
            {
                if (IsClosed)
                {
                    throw new NotConnectedException();
                }
                IBuffer requestBuffer = new TransferMessage(token, message).GetBuffer();
                TransferMessage responseTransferMessage = TransferMessage.Convert(MainOutputChannel.Send(requestBuffer, timeout));
                if (responseTransferMessage == null || responseTransferMessage.Token != token)
                {
                    throw new ErrorDataException("");
                }
                
                return responseTransferMessage.Data;
            }
            catch(Exception e)
            {
                throw NetworkException.Convert(e);
            }
        }

        /// <summary>
        /// Asynchronous form of Send, with the same token check and exception conversion.
        /// </summary>
        public async Task<Message> SendAsync(TransferToken token, Message message, int timeout = 0)
        {
            try
            {
                if (IsClosed)
                {
                    throw new NotConnectedException();
                }
                
                var requestBuffer = new TransferMessage(token,message).GetBuffer();
                var responseTransferMessage = TransferMessage.Convert(await MainOutputChannel.SendAsync(requestBuffer, timeout).ConfigureAwait(false));
                if (responseTransferMessage == null || responseTransferMessage.Token != token)
                {
                    throw new ErrorDataException("");
                }

                return responseTransferMessage.Data;
            }
            catch (Exception e)
            {
                throw NetworkException.Convert(e);
            }
        }
        /// <summary>
        /// Dual prefers the main output's endpoint and falls back to the main input. Single uses
        /// only the main input. None, or no main channel, yields null.
        /// </summary>
        protected override HostInfo GetRemoteHostInfo()
        {
            if (Mode == LeafMode.Dual)
            {
                if (MainOutputChannel != null)
                {
                    return MainOutputChannel.Remote;
                }
                if (MainInputChannel != null)
                {
                    return MainInputChannel.Remote;
                }
            }

            if (Mode == LeafMode.Single)
            {
                return MainInputChannel?.Remote;
            }

            return null;
        }

        /// <summary>
        /// Same selection as GetRemoteHostInfo, for the local endpoint.
        /// </summary>
        protected override HostInfo GetLocalHostInfo()
        {
            if (Mode == LeafMode.Dual)
            {
                if (MainOutputChannel != null)
                {
                    return MainOutputChannel.Local;
                }
                if (MainInputChannel != null)
                {
                    return MainInputChannel.Local;
                }
            }

            if (Mode == LeafMode.Single)
            {
                return MainInputChannel?.Local;
            }

            return null;
        }

        /// <summary>
        /// The echo token goes out inside an EchoRequest, and the reply is read as an EchoResult. A
        /// matching token sets the echo event before EndEcho, so a good reply returns true without
        /// waiting; otherwise EndEcho waits up to 10000 ms. Any exception returns false, and
        /// ReleaseEcho always runs so the next echo is not blocked.
        /// </summary>
        public override bool Echo()
        {
            try
            {
                var echoToken = BeginEcho();
                var requestToken = ApplyToken();
                var echoResult = EchoResult.Convert(Send(requestToken, new EchoRequest(echoToken), PushTimeout));
                if (echoResult != null)
                {
                    OnEchoResultReceived(echoResult.Token);
                }
                return EndEcho();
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

        public override void Close()
        {
            // The executor is closed on a thread-pool task, and Close does not wait for it to
            // finish.
            Task.Run(() => { _pushExecutor.Close(); });
            base.Close();
        }

        private void OnPushFailed(PushData e)
        {
            PushFailed?.Invoke(this, new PushDataEventArgs(e));
        }

        private void OnPushSuccess(PushData e)
        {
            PushSuccess?.Invoke(this, new PushDataEventArgs(e));
        }
    }
}
