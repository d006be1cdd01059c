using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Builds work-order tags the same way: the enum value gives the id and the member name gives
    /// the name.
    /// </summary>
    internal class WorkOrderTag : MessageTag
    {
        public WorkOrderTag(WorkOrderTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
