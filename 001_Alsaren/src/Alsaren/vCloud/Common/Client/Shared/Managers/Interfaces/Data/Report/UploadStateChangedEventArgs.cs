/*
 * Event arguments carrying the UploadInfo involved in a state change. The reference is fixed at
 * construction, but the object it points to can still be changed.
 */
using System;

using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report
{
    public class UploadStateChangedEventArgs : EventArgs
    {
        public UploadInfo UploadInfo { get; }

        public UploadStateChangedEventArgs(UploadInfo uploadInfo)
        {
            UploadInfo = uploadInfo;
        }
    }
}
