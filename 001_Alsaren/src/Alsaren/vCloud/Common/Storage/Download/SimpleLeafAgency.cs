using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Common.Storage.Download
{
    /// <summary>
    /// A one-off connection to the server at "host:port" (a client leaf), closed on Dispose.
    /// </summary>
    public class SimpleLeafAgency : ILeafAgency
    {
        private const int SendTimeout = 10 * 1000;
        private readonly ClientLeaf _clientLeaf;

        public SimpleLeafAgency(string url)
        {
            _clientLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.None, new TcpCreator(url));
        }

        public Message AgencySend(Message message)
        {
            return _clientLeaf.Send(message, SendTimeout);
        }

        public void Dispose()
        {
            _clientLeaf.Close();
        }
    }
}
