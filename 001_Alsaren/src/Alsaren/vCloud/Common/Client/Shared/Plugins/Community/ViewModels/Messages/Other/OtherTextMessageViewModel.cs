/*
 * View model for a text message from another user. The content is parsed once in the constructor
 * into Text, which otherwise stays null.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other
{
    /// <summary>
    /// 对方发来的文本
    /// </summary>
    internal class OtherTextMessageViewModel : UserMessageBaseViewModel, ITextMessageViewModel, IViewModel, IDisposable
    {
        private string _text;

        public string Text
        {
            get
            {
                return _text;
            }
            // The protected setter notifies only on change, so a derived type can update the text
            // and the bound view refreshes.
            protected set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        public OtherTextMessageViewModel(LocalMessage message, string userId, string userName,
                                         byte[] userAvatar) : base(message.TableId, message.Id, message.UpdateTime,
                                                                   userId, userName, userAvatar)
        {
            string text;
            // On a failed parse, Text stays null and no notification is raised.
            if (vCloudClient.TextMessageParameter.TryParseContent(message.Content, out text))
            {
                Text = text;
            }
        }
    }
}
