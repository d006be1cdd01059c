/*
 * Holds the display state of one chat row: the chat table it stands for, the last message's
 * summary and time, and the unread count. The owning list fills and updates the three values, and
 * each setter notifies bindings only when the value really changes.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// One chat of the chat tab: its table, the last message's summary and time, and the count of
    /// unread messages.
    /// </summary>
    public class ChatTabCellViewModel : ViewModel
    {
        private string _summary;
        private DateTime _lastUpdateTime;
        private int _messageCount;

        public LocalChatTable ChatTable { get; }

        public string Summary
        {
            get { return _summary; }
            set
            {
                // A plain string comparison, so setting the same text again raises no
                // PropertyChanged.
                if (_summary != value)
                {
                    _summary = value;
                    OnPropertyChanged(() => Summary);
                }
            }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set
            {
                if (_lastUpdateTime != value)
                {
                    _lastUpdateTime = value;
                    OnPropertyChanged(() => LastUpdateTime);
                }
            }
        }

        public int MessageCount
        {
            get { return _messageCount; }
            set
            {
                if (_messageCount != value)
                {
                    _messageCount = value;
                    OnPropertyChanged(() => MessageCount);
                }
            }
        }

        public ChatTabCellViewModel(LocalChatTable chatTable)
        {
            ChatTable = chatTable;
            // The row's caption is the table's name as given at construction and is not updated if
            // the table is renamed later.
            Description = chatTable.Name;
        }
    }
}
