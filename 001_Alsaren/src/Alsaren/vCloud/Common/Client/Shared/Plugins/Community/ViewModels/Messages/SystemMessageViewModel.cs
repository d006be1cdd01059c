/*
 * View model for a system notice with no sender. It takes table, id and time from its caller,
 * parses the raw content into Text once, and leaves Text null when parsing fails.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages
{
    /// <summary>
    /// 系统消息
    /// </summary>
    internal class SystemMessageViewModel : ChatMessageBaseViewModel
    {
        public SystemMessageViewModel(string tableId, string messageId, DateTime time, string content) : base(
            tableId, messageId, time)
        {
            string text;
            if (vCloudClient.SystemMessageParameter.TryParseContent(content, out text))
            {
                Text = text;
            }
        }

        public string Text { get; }
    }
}
