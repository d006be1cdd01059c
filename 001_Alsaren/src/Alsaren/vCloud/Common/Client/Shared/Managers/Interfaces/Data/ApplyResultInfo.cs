/*
 * Immutable pair of a request id and the ApplyResult reported for it, both fixed at construction.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class ApplyResultInfo
    {
        public string ApplyId { get; }

        public ApplyResult Result { get; }

        public ApplyResultInfo(string applyId, ApplyResult result)
        {
            ApplyId = applyId;
            Result = result;
        }
    }
}
