/*
 * Event arguments for an incoming friend request and, through a subclass, a request to join a
 * group. Each carries the request id, the sender's id, name and avatar, and the message.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class ApplyBeFriendEventArgs: EventArgs
    {
        public string AppllyId { get;}
        public string SenderId { get; }

        public string SenderName { get; }

        public byte[] SenderSmallAvatar { get; }

        public string ApplyMessage { get; }

        public ApplyBeFriendEventArgs(string appllyId, string senderId, string senderName, byte[] senderSmallAvatar, string applyMessage)
        {
            this.SenderId = senderId;
            this.SenderName = senderName;
            this.ApplyMessage = applyMessage;
            this.AppllyId = appllyId;
            // A null avatar is replaced by an empty array, so handlers can read SenderSmallAvatar
            // without a null check.
            this.SenderSmallAvatar = senderSmallAvatar?? new byte[0];
        }
    }

    /// <summary>
    /// Adds only the target group id; all sender fields and the null-avatar rule come from the
    /// base.
    /// </summary>
    public class ApplyJoinInGroupEventArgs : ApplyBeFriendEventArgs
    {
        public string GroupId { get; }

        public ApplyJoinInGroupEventArgs(string groupId, string appllyId, string senderId, string senderName, byte[] senderSmallAvatar, string applyMessage) : base(appllyId, senderId, senderName, senderSmallAvatar, applyMessage)
        {
            this.GroupId = groupId;
        }
    }
}
