// Stand-in for the #SNMP library's messaging (SharpSnmpLib): SNMPv1 get, get-next walk and
// broadcast discovery of agents over UDP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Alsaren.Services.SystemServices.NetworkPrinter.SNMP.Messaging
{
    public enum WalkMode
    {
        Default,
        WithinSubtree,
    }

    /// <summary>
    /// No answer came in time.
    /// </summary>
    public class TimeoutException : Exception
    {
        public TimeoutException(string message)
            : base(message)
        {
        }
    }

    public class AgentFoundEventArgs : EventArgs
    {
        public AgentFoundEventArgs(IPEndPoint agent, Variable variable)
        {
            Agent = agent;
            Variable = variable;
        }

        public IPEndPoint Agent { get; private set; }

        public Variable Variable { get; private set; }
    }

    public static class Messenger
    {
        private const byte GetRequest = 0xA0;
        private const byte GetNextRequest = 0xA1;
        private const byte GetResponse = 0xA2;
        private const int NoSuchName = 2;

        private static int _requestId = Environment.TickCount & 0x7FFFFFFF;

        public static IList<Variable> Get(VersionCode version, IPEndPoint endpoint, OctetString community, IList<Variable> variables, int timeout)
        {
            return Request(GetRequest, version, endpoint, community, variables, timeout);
        }

        /// <summary>
        /// Collects the variables under table with get-next requests until an answer leaves the
        /// subtree or the agent has no next variable; returns how many were collected.
        /// </summary>
        public static int Walk(VersionCode version, IPEndPoint endpoint, OctetString community, ObjectIdentifier table, IList<Variable> list, int timeout, WalkMode mode)
        {
            var current = table;
            int count = 0;
            while (true)
            {
                IList<Variable> answer;
                try
                {
                    answer = Request(GetNextRequest, version, endpoint, community, new List<Variable> { new Variable(current) }, timeout);
                }
                catch (SnmpErrorException ex)
                {
                    if (ex.ErrorStatus == NoSuchName)
                    {
                        return count;
                    }
                    throw;
                }
                var next = answer.FirstOrDefault();
                if (next == null || next.Data.TypeCode == SnmpType.EndOfMibView || !next.Id.IsIn(table) || next.Id.Equals(current))
                {
                    return count;
                }
                list.Add(next);
                count++;
                current = next.Id;
            }
        }

        internal static byte[] Encode(byte pduType, int requestId, VersionCode version, OctetString community, IEnumerable<Variable> variables)
        {
            var bindings = Ber.Encode(0x30, variables.Select(v => Ber.Encode(0x30, Ber.Data(v.Id), Ber.Data(v.Data))).ToArray());
            var pdu = Ber.Encode(pduType, Ber.Integer(requestId), Ber.Integer(0), Ber.Integer(0), bindings);
            return Ber.Encode(0x30, Ber.Integer((int)version), Ber.Data(community), pdu);
        }

        /// <summary>
        /// Reads a response message: its request id, error status and variables.
        /// </summary>
        internal static IList<Variable> Decode(byte[] message, out int requestId, out int errorStatus)
        {
            using (var reader = new BinaryReader(new MemoryStream(message)))
            {
                var sequence = Ber.Read(reader);
                using (var body = new BinaryReader(new MemoryStream(sequence.Value)))
                {
                    Ber.Read(body);
                    Ber.Read(body);
                    var pdu = Ber.Read(body);
                    if (pdu.Key != GetResponse)
                    {
                        throw new InvalidDataException("Not an SNMP response.");
                    }
                    using (var fields = new BinaryReader(new MemoryStream(pdu.Value)))
                    {
                        requestId = (int)Ber.ToInteger(Ber.Read(fields).Value);
                        errorStatus = (int)Ber.ToInteger(Ber.Read(fields).Value);
                        Ber.Read(fields);
                        var variables = new List<Variable>();
                        using (var bindings = new BinaryReader(new MemoryStream(Ber.Read(fields).Value)))
                        {
                            while (bindings.BaseStream.Position < bindings.BaseStream.Length)
                            {
                                using (var binding = new BinaryReader(new MemoryStream(Ber.Read(bindings).Value)))
                                {
                                    var id = Ber.Read(binding);
                                    var value = Ber.Read(binding);
                                    variables.Add(new Variable((ObjectIdentifier)Ber.ToData(id.Key, id.Value), Ber.ToData(value.Key, value.Value)));
                                }
                            }
                        }
                        return variables;
                    }
                }
            }
        }

        internal static int NextRequestId()
        {
            return Interlocked.Increment(ref _requestId) & 0x7FFFFFFF;
        }

        private static IList<Variable> Request(byte pduType, VersionCode version, IPEndPoint endpoint, OctetString community, IList<Variable> variables, int timeout)
        {
            int requestId = NextRequestId();
            var message = Encode(pduType, requestId, version, community, variables);
            using (var socket = new Socket(endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.ReceiveTimeout = timeout;
                socket.SendTo(message, endpoint);
                var buffer = new byte[65535];
                var deadline = DateTime.UtcNow.AddMilliseconds(timeout);
                while (true)
                {
                    int received;
                    try
                    {
                        received = socket.Receive(buffer);
                    }
                    catch (SocketException ex)
                    {
                        if (ex.SocketErrorCode == SocketError.TimedOut)
                        {
                            throw new TimeoutException(string.Format("No answer from {0} in {1} ms.", endpoint, timeout));
                        }
                        throw;
                    }
                    int answerId, errorStatus;
                    var answer = Decode(buffer.Take(received).ToArray(), out answerId, out errorStatus);
                    if (answerId == requestId)
                    {
                        if (errorStatus != 0)
                        {
                            throw new SnmpErrorException(errorStatus);
                        }
                        return answer;
                    }
                    if (DateTime.UtcNow > deadline)
                    {
                        throw new TimeoutException(string.Format("No answer from {0} in {1} ms.", endpoint, timeout));
                    }
                }
            }
        }
    }

    /// <summary>
    /// The agent answered with an error status.
    /// </summary>
    public class SnmpErrorException : Exception
    {
        public SnmpErrorException(int errorStatus)
            : base(string.Format("SNMP error status {0}.", errorStatus))
        {
            ErrorStatus = errorStatus;
        }

        public int ErrorStatus { get; private set; }
    }

    /// <summary>
    /// Finds agents by broadcasting a get request for the system description and raising
    /// AgentFound for every agent that answers within the interval.
    /// </summary>
    public class Discoverer
    {
        private static readonly ObjectIdentifier SystemDescription = new ObjectIdentifier("1.3.6.1.2.1.1.1.0");

        public event EventHandler<AgentFoundEventArgs> AgentFound;

        public void Discover(VersionCode version, IPEndPoint broadcastAddress, OctetString community, int interval)
        {
            int requestId = Messenger.NextRequestId();
            var message = Messenger.Encode(0xA0, requestId, version, community, new[] { new Variable(SystemDescription) });
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.EnableBroadcast = true;
                socket.Bind(new IPEndPoint(IPAddress.Any, 0));
                socket.SendTo(message, broadcastAddress);
                var buffer = new byte[65535];
                var deadline = DateTime.UtcNow.AddMilliseconds(interval);
                while (true)
                {
                    var left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0 || !socket.Poll(left * 1000, SelectMode.SelectRead))
                    {
                        return;
                    }
                    EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                    int received = socket.ReceiveFrom(buffer, ref remote);
                    int answerId, errorStatus;
                    IList<Variable> answer;
                    try
                    {
                        answer = Messenger.Decode(buffer.Take(received).ToArray(), out answerId, out errorStatus);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    var handler = AgentFound;
                    if (answerId == requestId && handler != null)
                    {
                        handler(this, new AgentFoundEventArgs((IPEndPoint)remote, answer.FirstOrDefault()));
                    }
                }
            }
        }
    }
}
