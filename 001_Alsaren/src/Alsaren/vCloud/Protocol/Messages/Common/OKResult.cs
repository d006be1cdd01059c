/*
 * Success result: a ResultMessage whose code is always zero.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Common
{
    internal class OKResult : ResultMessage
    {
        public const int Code = 0;

        public OKResult() : base(Code)
        {
        }
    }
}
