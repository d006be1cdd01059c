/*
 * Bundles a share target with the message parameter to send to it; both are fixed at construction
 * and cannot be replaced.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class ShareContext: IShareContext
    {
        public ShareContext(ISharedTarget sharedTarget, IShareMessageParameter shareMessageParameter)
        {
            SharedTarget = sharedTarget;
            ShareMessageParameter = shareMessageParameter;
        }

        public ISharedTarget SharedTarget { get; }
        public IShareMessageParameter ShareMessageParameter { get; }
    }
}
