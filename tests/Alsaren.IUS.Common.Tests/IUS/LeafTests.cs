/*
 * Runs client leaves against an in-process TCP server on a loopback port. The constructor starts
 * the listener and a background accept loop: each accepted connection's handshake yields a leaf
 * id, the first connection for an id builds an EchoServerLeaf kept in _leaves, and later ones for
 * that id are attached to it. The tests cover a dual leaf's requests and server pushes, a single
 * leaf's sequence replies, a reply timeout that closes the client, and a server that no longer
 * listens. Dispose stops the listener, which ends the accept loop, then closes every server leaf.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Alsaren.IUS.Common.Client.Exceptions;
using Alsaren.IUS.Common.Network;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Transfer;
using Xunit;

namespace Alsaren.IUS.Common.Tests.IUS
{
    public class LeafTests : IDisposable
    {
        /// <summary>
        /// Each tag pairs an id with the TransferType its element must have and is registered once
        /// when the class loads; these ids differ from the ones MessageTests registers.
        /// </summary>
        private static readonly MessageTag Ask = Tag(0x70000101, "Ask", TransferType.String);
        private static readonly MessageTag Part = Tag(0x70000102, "Part", TransferType.Integer);

        /// <summary>
        /// Port 0 lets the operating system pick a free port; Creator reads the real one from
        /// LocalEndpoint after Start.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly ConcurrentDictionary<string, ServerLeaf> _leaves = new ConcurrentDictionary<string, ServerLeaf>();

        public LeafTests()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private static MessageTag Tag(int id, string name, TransferType type)
        {
            var tag = new MessageTag(id, name, type);
            MessageTag.RegisterTag(tag);
            return tag;
        }

        /// <summary>
        /// Builds a new TcpCreator on each access, aimed at the port the listener got.
        /// </summary>
        private TcpCreator Creator => new TcpCreator($"127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}");

        /// <summary>
        /// The server end: each connection's handshake names its leaf, the first builds it, the second
        /// joins it.
        /// </summary>
        private void Accept()
        {
            // AcceptTcpClient throws once the listener is stopped, by Dispose or by a test; the
            // empty catch turns that, or any failed handshake, into the end of the loop.
            try
            {
                while (true)
                {
                    var context = ChannelContext.Accept(new TcpConnection(_listener.AcceptTcpClient()));
                    // A connection whose id is already known joins the existing leaf: an input
                    // context is added as a channel, anything else is cast to an output context
                    // and replaces the leaf's output channel.
                    if (_leaves.TryGetValue(context.LeafId, out var leaf))
                    {
                        if (context is InputChannelContext input) leaf.AddInputChannel(input);
                        else leaf.UpdateOutputChannel((OutputChannelContext)context);
                        continue;
                    }
                    leaf = new EchoServerLeaf(context);
                    _leaves[context.LeafId] = leaf;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Answers from its first request on: "slow" late, "parts" with a sequence of
        /// three, anything else in capitals.
        /// </summary>
        private class EchoServerLeaf : ServerLeaf
        {
            public EchoServerLeaf(ChannelContext context) : base(context.LeafId, context.Mode, context)
            {
            }

            protected override void OnMessageArrived(MessageArrivedEventArgs e)
            {
                // Text is null for any element that is not a StringElement.
                var text = (e.Message.Element as StringElement)?.Value;
                // Only Ask is answered here; other tags go to the base ServerLeaf. "slow" sleeps 1
                // s without replying, longer than the 300 ms the timeout test allows.
                if (e.Message.Tag != Ask) base.OnMessageArrived(e);
                else if (text == "slow") Thread.Sleep(1000);
                else if (text == "parts")
                {
                    // Sends three replies, each a Part value i*10 marked as part i of 3, which the
                    // single-leaf test reads as "0/3:0", "1/3:10", "2/3:20".
                    for (var i = 0; i < 3; i++) e.Reply(new SequenceMessage(i, 3, new Message(Part, new IntegerElement(i * 10))));
                }
                else e.Reply(new Message(Ask, new StringElement(text.ToUpper())));
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            // The listener stops first so no new leaf is added while the existing ones are closed.
            foreach (var leaf in _leaves.Values) leaf.Close();
        }

        [Fact]
        public void DualLeafEchoesRequestsAndReceivesPushes()
        {
            // The constructor connects at once: the leaf is online right away and the server has
            // stored its leaf under client.Id.
            var client = new ClientLeaf(new LeafIdContext(), LeafMode.Dual, Creator);
            Assert.True(client.Online);
            Assert.True(client.Echo());
            Assert.True(_leaves[client.Id].Online);

            // Waits up to 5000 ms for the reply, which the server leaf returns in capitals.
            var reply = client.Send(new Message(Ask, new StringElement("hello")), 5000);
            Assert.Equal("HELLO", ((StringElement)reply.Element).Value);

            var pushed = new BlockingCollection<string>();
            client.MessageArrived += (sender, e) => pushed.Add(((StringElement)e.Message.Element).Value);
            // The server pushes without a request; the client raises MessageArrived, and TryTake's
            // 5000 ms limit keeps a lost push from hanging the test.
            _leaves[client.Id].Push(new PushData("p1", new Message(Ask, new StringElement("news"))));
            Assert.True(pushed.TryTake(out var news, 5000));
            Assert.Equal("news", news);

            client.Close();
            Assert.False(client.Online);
        }

        [Fact]
        public void SingleLeafGetsSequenceRepliesInOrder()
        {
            var client = new ClientLeaf(new LeafIdContext(), LeafMode.Single, Creator);
            var parts = new List<string>();
            // The callback runs once per sequence part; checking the list right after Send shows
            // Send returns only after all three parts arrived, in order.
            client.Send(new Message(Ask, new StringElement("parts")),
                r => parts.Add($"{r.Index}/{r.Count}:{((IntegerElement)r.Result.Element).Value}"));
            Assert.Equal(new[] { "0/3:0", "1/3:10", "2/3:20" }, parts);

            // A plain request after the sequence shows the single channel is usable again.
            var reply = client.SendAsync(new Message(Ask, new StringElement("after"))).Result;
            Assert.Equal("AFTER", ((StringElement)reply.Element).Value);
            client.Close();
        }

        [Fact]
        public void LateReplyTimesOutAndClosesTheLeaf()
        {
            var client = new ClientLeaf(new LeafIdContext(), LeafMode.Single, Creator);
            // A 300 ms limit against the server's 1 s sleep: the timeout comes back as a
            // SendException wrapping ConnectionTmeoutException, and the client ends closed and
            // offline.
            var error = Assert.Throws<SendException>(() => client.Send(new Message(Ask, new StringElement("slow")), 300));
            Assert.IsType<ConnectionTmeoutException>(error.InnerException);
            Assert.False(client.Online);
            Assert.True(client.IsClosed);
        }

        [Fact]
        public void UnreachableServerLeavesTheLeafOffline()
        {
            var port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            // With the listener stopped the port refuses connections; the leaf is still built
            // without throwing but stays offline and Echo returns false.
            _listener.Stop();
            var client = new ClientLeaf(new LeafIdContext(), LeafMode.Dual, new TcpCreator("127.0.0.1", port));
            Assert.False(client.Online);
            Assert.False(client.Echo());
        }
    }
}
