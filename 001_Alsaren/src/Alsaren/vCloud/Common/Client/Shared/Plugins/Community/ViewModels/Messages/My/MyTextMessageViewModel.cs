/*
 * A sent text message. The text is extracted from the content at construction and exposed with
 * change notification. On resend it is sent back as a TextMessageParameter. Touch behaviour is
 * inherited: only a failed send reacts, by resending.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My
{
    internal class MyTextMessageViewModel : MyMessageBaseViewModel, ITextMessageViewModel
    {
        private string _text;
        /// <summary>
        /// Gets the text
        /// </summary>
        public string Text
        {
            get {return _text;}
            protected set
            {
                if (_text == value)
                {
                    return;
                }

                _text = value;
                OnPropertyChanged(()=> Text);
            }
        }

        public MyTextMessageViewModel(LocalMessage message)
            : base(message.TableId, message.Id, message.UpdateTime, message.SenderId, message.Status,message.TransferId)
        {
            string content;
            // If parsing fails, Text stays null, and a later resend sends null text.
            if (TextMessageParameter.TryParseContent(message.Content, out content))
            {
                Text = content;
            }
        }

        protected override IMessageContentParameter GetMessageParameter(string messageId, string chatTableId)
        {
            // The current Text is used, so a resend carries what is displayed.
            return new TextMessageParameter(messageId, chatTableId, Text);
        }
    }
}
