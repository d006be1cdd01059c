/*
 * Base for both ends of a connection. It owns a set of input and output channels and assigns them
 * ids. Buffers from input channels become MessageArrived events, and handlers reply through the
 * channel the request came in on. A reply is cached under its transfer token until it is sent, so
 * a repeated request with that token gets the cached reply instead of a new event. Closing a main
 * channel, or the last channel, closes the leaf and all its channels. Derived classes supply host
 * info and Echo, and call BeginEcho, OnEchoResultReceived, EndEcho and ReleaseEcho in that order.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Network.Channels;
using Alsaren.IUS.Common.Transfer;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.IUS.Common.Network.Leaf
{
    /// <summary>
    /// The basic class of client or server.
    /// Client and Server are all called Leaf because they are dual-sided with streaming-rooted messages pair,
    /// which means that one or two streams can be established between two Leafs.
    /// Dual: Both Client->Server and Server->Client streams are established,
    /// Single: At least one of the two streams can be established and used.
    /// </summary>
    public abstract class Leaf
    {
        /// <summary>
        /// Replies keyed by transfer token, held from just before a send until it succeeds; entries
        /// older than ten minutes are pruned after each reply attempt.
        /// </summary>
        private readonly MessageCache _messageCache = new MessageCache();
        /// <summary>
        /// Starts signaled so the first BeginEcho does not block; it is reset while an echo is in
        /// flight and set again by a matching result or by ReleaseEcho.
        /// </summary>
        private readonly ManualResetEvent _echoEvent = new ManualResetEvent(true);
        private readonly ChannelCollection _channelCollection = new ChannelCollection();
        public const int UnAssignedChannelId = -1;
        /// <summary>
        /// Last id handed out by ApplyChannelId; it starts at 0, so assigned ids start at 1, above
        /// UnAssignedChannelId.
        /// </summary>
        private int _currentChannelId;
        private bool _isClosed;
        private bool _online;
        /// <summary>
        /// Token of the echo currently awaited; OnEchoResultReceived ignores results carrying any
        /// other token.
        /// </summary>
        private string _echoToken;
        public event EventHandler OnlineChanged;
        public event EventHandler Closed;
        public event EventHandler<MessageArrivedEventArgs> MessageArrived;

        /// <summary>
        /// A main input channel means there is a message-receiving channel established.
        /// </summary>
        public InputChannel MainInputChannel { get; private set; }
        /// <summary>
        /// A main output channel means there is a message-sending channel established.
        /// </summary>
        public OutputChannel MainOutputChannel { get; private set; }

        protected abstract HostInfo GetRemoteHostInfo();

        protected abstract HostInfo GetLocalHostInfo();

        /// <summary>
        /// Try to detect network's availability.
        /// </summary>
        /// <returns></returns>
        public abstract bool Echo();

        public HostInfo Remote => GetRemoteHostInfo();
        public HostInfo Local => GetLocalHostInfo();

        public LeafMode Mode { get;}

        /// <summary>
        /// True means the network is available.
        /// </summary>
        public bool Online
        {
            // Reads false whenever IsLeafWorkable is false, whatever value is stored.
            get { return IsLeafWorkable() && _online; }
            protected set
            {
                // Changes are ignored while the leaf is not workable, and OnlineChanged fires only
                // when the value really changes.
                if (IsLeafWorkable() && _online != value)
                {
                    _online = value;
                    OnOnlineChanged();
                }
            }
        }

        /// <summary>
        /// After this is set to true, all relative channels between the two Leafs will be closed.
        /// </summary>
        public bool IsClosed
        {
            get { return _isClosed; }
            protected set
            {
                if (_isClosed != value)
                {
                    _isClosed = value;
                    // Only the change to closed raises Closed; setting it back to false raises
                    // nothing.
                    if (_isClosed)
                    {
                        OnClosed();
                    }
                }
            }
        }

        public string Id { get; }

        protected Leaf(LeafIdContext idContext, LeafMode mode)
        {
            SystemInitializer.Initialize();
            Mode = mode;
            Id = idContext.Id;
        }

        protected virtual bool IsLeafWorkable()
        {
            return true;
        }

        protected void RegisterInputChannel(InputChannel inputChannel, bool main = false)
        {
            // A channel arriving without an id gets the next one from ApplyChannelId; a channel
            // that already carries an id keeps it.
            if (inputChannel.Id == UnAssignedChannelId)
            {
                var id = ApplyChannelId();
                inputChannel.UpdateChannelId(id);
            }

            if (main)
            {
                MainInputChannel = inputChannel;
            }
            _channelCollection.AddChannel(inputChannel);
            // Handlers are attached before StartReceive, so buffers that arrive right away are
            // already routed to OnBufferReceived.
            inputChannel.Closed += OnChannelClosed;
            inputChannel.BufferReceived += OnBufferReceived;
            inputChannel.StartReceive();
        }

        /// <summary>
        /// Same steps as RegisterInputChannel, but awaits the asynchronous start of receiving.
        /// </summary>
        protected async Task RegisterInputChannelAsync(InputChannel inputChannel, bool main = false)
        {
            if (inputChannel.Id == UnAssignedChannelId)
            {
                var id = ApplyChannelId();
                inputChannel.UpdateChannelId(id);
            }

            if (main)
            {
                MainInputChannel = inputChannel;
            }
            _channelCollection.AddChannel(inputChannel);
            inputChannel.Closed += OnChannelClosed;
            inputChannel.BufferReceived += OnBufferReceived;
            await inputChannel.StartReceiveAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Interlocked increment, so channels registered from different threads still get distinct
        /// ids.
        /// </summary>
        public int ApplyChannelId()
        {
            return Interlocked.Increment(ref _currentChannelId);
        }

        /// <summary>
        /// Unlike input channels, no BufferReceived handler is attached and nothing is started
        /// here.
        /// </summary>
        protected void RegisterOutputChannel(OutputChannel outputChannel, bool main = false)
        {
            if (outputChannel.Id == UnAssignedChannelId)
            {
                var id = ApplyChannelId();
                outputChannel.UpdateChannelId(id);
            }

            if (main)
            {
                MainOutputChannel = outputChannel;
            }
            _channelCollection.AddChannel(outputChannel);
            outputChannel.Closed += OnChannelClosed;
        }

        /// <summary>
        /// The leaf closes when a main channel closes or no channels remain. Otherwise, in Dual mode
        /// with fewer than two channels left, it also closes if an echo over the main output fails.
        /// </summary>
        private void OnChannelClosed(object sender, EventArgs e)
        {
            var channel = (Channel)sender;
            if (channel is InputChannel inputChannel)
            {
                // Handlers are detached so this leaf receives no further events from the removed
                // channel.
                inputChannel.BufferReceived -= OnBufferReceived;
            }
            _channelCollection.RemoveChannel(channel);
            channel.Closed -= OnChannelClosed;
            var shouldClose = channel == MainInputChannel || channel == MainOutputChannel || _channelCollection.Count == 0;
            // Example: in Dual mode with a main output and two extra input channels, losing one
            // input leaves two channels, so no echo is tried. Losing the second leaves one, so
            // Echo runs, and a failed echo closes the leaf.
            if (!shouldClose && Mode == LeafMode.Dual && MainOutputChannel != null && _channelCollection.Count < 2 && !Echo())
            {
                shouldClose = true;
            }
            if (shouldClose)
            {
                Close();
            }
        }

        /// <summary>
        /// Sends the reply for a request token back on the channel the request came in on. The
        /// message is cached before sending and removed only after a successful send, so if sending
        /// throws, a later buffer with the same token is answered from the cache. Connection-type
        /// failures close the input channel, and every failure returns false rather than throwing.
        /// </summary>
        private bool Reply(InputChannel inputChannel, TransferToken token, Message message)
        {
            if (!_messageCache.CacheExists(token))
            {
                _messageCache.AddMessage(token, message);
            }
            try
            {
                inputChannel.Reply(new TransferMessage(token, message).GetBuffer());
                if (_messageCache.CacheExists(token))
                {
                    _messageCache.RemoveCache(token);
                }
                return true;
            }
            catch (Exception e)
            {
                var networkException = NetworkException.Convert(e);
                if (networkException is ConnectionAbortException || networkException is NotConnectedException || networkException is CanNotConnectException)
                {
                    inputChannel.Close();
                }
            }
            finally
            {
                // Pruning runs after every attempt, success or failure, and is what limits how
                // long an unsent reply stays cached.
                _messageCache.CleanCaches();
            }

            return false;
        }

        /// <summary>
        /// Blocks until any earlier echo has been released, then arms the event and creates a fresh
        /// token for the request.
        /// </summary>
        protected string BeginEcho()
        {
            _echoEvent.WaitOne();
            _echoEvent.Reset();
            _echoToken = IdHelper.Generate<string>();
            return _echoToken;
        }

        /// <summary>
        /// Returns true once a matching result has set the event, or false after 10000 ms with
        /// none.
        /// </summary>
        protected bool EndEcho()
        {
            const int timeout = 10000;
            return _echoEvent.WaitOne(timeout);
        }

        /// <summary>
        /// Must follow every BeginEcho, even after a failure. Otherwise, after an echo whose result
        /// never matched, the event stays reset and the next BeginEcho blocks forever.
        /// </summary>
        protected void ReleaseEcho()
        {
            _echoToken = string.Empty;
            _echoEvent.Set();
        }

        protected virtual void OnEchoResultReceived(string echoToken)
        {
            if (echoToken == _echoToken)
            {
                _echoEvent.Set();
            }
        }

        /// <summary>
        /// A buffer that does not convert to a TransferMessage is dropped. A token already in the
        /// cache is answered with the cached reply and raises no event.
        /// </summary>
        protected void OnBufferReceived(object sender, BufferEventArgs args)
        {
            var inputChannel = (InputChannel)sender;
            var transferMessage = TransferMessage.Convert(args.Buffer);
            if (transferMessage != null)
            {
                var token = transferMessage.Token;
                var message = transferMessage.Data;
                if (_messageCache.CacheExists(token))
                {
                    var replyMessage = _messageCache.GetCachedMessage(token);
                    Reply(inputChannel, token, replyMessage);
                }
                else
                {
                    OnMessageArrived(new MessageArrivedEventArgs(Reply, inputChannel, token, message));
                }
            }
        }

        /// <summary>
        /// Only the first call changes state. IsClosed is set before Online is cleared and the
        /// channels are closed, so any nested Close call made while channels shut down does
        /// nothing.
        /// </summary>
        public virtual void Close()
        {
            if (!IsClosed)
            {
                IsClosed = true;
                Online = false;
                MainInputChannel = null;
                MainOutputChannel = null;
                _channelCollection.Close();
            }
        }

        /// <summary>
        /// Each call yields a token with a newly generated id; it throws once the leaf is closed.
        /// </summary>
        public TransferToken ApplyToken()
        {
            if (IsClosed)
            {
                throw new InvalidOperationException("Can not apply token when Leaf is closed.");
            }
            return new TransferToken(IdHelper.Generate<string>());
        }

        /// <summary>
        /// Handlers may reply themselves; if none did, a ResultMessage(0) is sent so every request
        /// gets an answer.
        /// </summary>
        protected virtual void OnMessageArrived(MessageArrivedEventArgs e)
        {
            MessageArrived?.Invoke(this, e);
            if (!e.Replied)
            {
                e.Reply(new ResultMessage(0));
            }
        }

        protected virtual void OnClosed()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnOnlineChanged()
        {
            OnlineChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
