/*
 * Base for every chat row view model. The protected constructor fixes the chat table id and sets
 * the message id and timestamp. Subclasses may later change MessageId and Time through protected
 * setters, which raise a property-change notification only when the new value differs, so
 * assigning the same value again causes no refresh.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages
{
    /// <summary>
    /// 消息基类
    /// </summary>
    internal class ChatMessageBaseViewModel : ViewModel
    {
        protected ChatMessageBaseViewModel(string tableId, string messageId, DateTime time)
        {
            MessageId = messageId;
            Time = time;
            TableId = tableId;
        }

        /// <summary>
        /// TableId has no setter, so it stays fixed for the life of the instance.
        /// </summary>
        public string TableId { get; }

        private string _messageId;

        public string MessageId
        {
            get { return _messageId; }
            protected set
            {
                if (_messageId != value)
                {
                    _messageId = value;
                    OnPropertyChanged(nameof(MessageId));
                }
            }
        }

        private DateTime _time;

        public DateTime Time
        {
            get { return _time; }
            protected set
            {
                if (_time != value)
                {
                    _time = value;
                    OnPropertyChanged(nameof(Time));
                }
            }
        }
    }
}
