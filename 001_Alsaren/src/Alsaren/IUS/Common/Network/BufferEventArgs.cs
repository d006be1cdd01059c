/*
 * Event arguments that wrap one IBuffer, fixed at construction and exposed read-only to handlers.
 */
using Alsaren.IUS.Common.IO;

namespace Alsaren.IUS.Common.Network
{
    public class BufferEventArgs : System.EventArgs
    {
        public IBuffer Buffer { get; }
        public BufferEventArgs(IBuffer buffer)
        {
            Buffer = buffer;
        }
    }
}
