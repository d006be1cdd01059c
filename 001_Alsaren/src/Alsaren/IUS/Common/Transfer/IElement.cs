/*
 * Element that reports its TransferType and exposes its content as an IBuffer.
 */
using Alsaren.IUS.Common.IO;

namespace Alsaren.IUS.Common.Transfer
{


    public interface IElement
    {
        TransferType TransferType { get; }
        IBuffer GetBuffer();
    }
}
