/*
 * Base record for a stored request from another user. It starts with status Unhandle and is
 * stamped with the local creation time.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    /// <summary>
    /// 申请信息
    /// </summary>
    public class ApplyInfoBase : LocalDbModelBase
    {
        public string SenderId { get; set; }
        public string SenderName { get; set; }
        public byte[] SmallAvatar { get; set; }
        public string RequestMessage { get; set; }
        public ApplyStatus ApplyStatus { get; set; }
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Properties set after construction, for example by an object initializer, replace these
        /// defaults.
        /// </summary>
        public ApplyInfoBase()
        {
            ApplyStatus = ApplyStatus.Unhandle;
            CreateTime = DateTime.Now;
        }
    }
}
