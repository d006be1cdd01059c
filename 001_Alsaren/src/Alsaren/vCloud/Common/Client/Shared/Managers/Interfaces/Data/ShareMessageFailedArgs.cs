/*
 * Event arguments for a failed share, carrying the share type and a display name, both read-only.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class ShareMessageFailedArgs : EventArgs
    {
        public ShareMessageFailedArgs(ShareType shareType, string displayName)
        {
            ShareType = shareType;
            DisplayName = displayName;
        }

        public ShareType ShareType { get; }

        public string DisplayName { get; }
    }
}
