/*
 * Tag whose Id is the SystemTagId's numeric value and whose Description is its name.
 */
namespace Alsaren.IUS.Common.Transfer
{
    internal class SystemTag : MessageTag
    {
        public SystemTag(SystemTagId tagId, TransferType type) : base((int)tagId,tagId.ToString(),type)
        {
        }
    }
}
