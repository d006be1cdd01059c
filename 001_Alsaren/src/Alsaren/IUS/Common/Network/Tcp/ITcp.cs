/*
 * Abstracts a TCP connection as separate read and write streams with timeouts, endpoint info and
 * connection state; ITcpCreator makes new instances.
 */
using System.IO;
using Alsaren.IUS.Common.Network.Channels;

namespace Alsaren.IUS.Common.Network.Tcp
{
    public interface ITcp
    {
        int SendTimeout { get; set; }
        int ReadTimeout { get; set; }
        HostInfo Remote { get; }
        HostInfo Local { get; }
        Stream ReadStream { get; }
        Stream WriteStream { get; }
        bool Connected { get; }
        void Disconnect();
    }

    public interface ITcpCreator
    {
        ITcp CreateTcp();
    }
}
