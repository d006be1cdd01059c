/*
 * Keeps an observable list of chat rows in step with the message manager. The list is first built
 * from every chat table the manager returns, and rebuilt whenever the search text changes. After
 * that, manager events insert, remove, refresh or reorder rows in place. Each row's summary and
 * time come from the manager's message info, and its unread count comes from the message count
 * center. Choosing a row opens that chat's page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// The chat tab: the account's chats, most recent first, each with its last message and unread
    /// count, kept in step with the message manager. Selecting a chat opens it.
    /// </summary>
    public class ChatTabViewModel : CommunityViewModelBase
    {
        private readonly IMessageManager _messageManager;
        private readonly IPlatformManager _platformManager;
        private ChatTabCellViewModel _selectedTable;

        public ObservableCollection<ChatTabCellViewModel> Tables { get; private set; }

        public ChatTabCellViewModel SelectedTable
        {
            get { return _selectedTable; }
            set
            {
                // There is no equality check, so setting the same row again opens its chat again;
                // setting null only clears the selection.
                _selectedTable = value;
                OnPropertyChanged(() => SelectedTable);
                if (value != null)
                {
                    OpenChatTable(value.ChatTable);
                }
            }
        }

        public ChatTabViewModel()
        {
            _messageManager = AppManager.Instance.GetManager<IMessageManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // The list is built before any handler is attached, so every handler finds Tables
            // already set.
            LoadTables();
            _messageManager.ChatTablesCreated += OnChatTablesCreated;
            _messageManager.ChatTableRemoved += OnChatTableRemoved;
            _messageManager.ChatMessageCollectionChanged += OnChatMessageCollectionChanged;
            _messageManager.MessageCountCenter.MessageCountChanged += OnMessageCountChanged;
        }

        public override void Dispose()
        {
            _messageManager.ChatTablesCreated -= OnChatTablesCreated;
            _messageManager.ChatTableRemoved -= OnChatTableRemoved;
            _messageManager.ChatMessageCollectionChanged -= OnChatMessageCollectionChanged;
            _messageManager.MessageCountCenter.MessageCountChanged -= OnMessageCountChanged;
            // Detaches every handler attached in the constructor, so the manager no longer calls
            // into this instance after disposal.
            base.Dispose();
        }

        /// <summary>
        /// An empty search shows every chat; otherwise the chats whose name holds the text, in any case.
        /// </summary>
        protected override void FilterData()
        {
            // Each search starts again from the manager's full list, so widening the search brings
            // back rows that an earlier search hid.
            LoadTables();
            var text = SearchViewModel.SearchBarText;
            if (!string.IsNullOrEmpty(text))
            {
                // The match ignores case and treats a null name as empty. For example, the text
                // "ab" matches a chat named "Lab".
                Tables = new ObservableCollection<ChatTabCellViewModel>(Tables.Where(t =>
                    (t.ChatTable.Name ?? string.Empty).ToUpperInvariant().Contains(text.ToUpperInvariant())));
            }
            // Tables is replaced rather than changed in place, and its setter raises no
            // notification, so this call is what makes the view see the new list.
            OnPropertyChanged(() => Tables);
        }

        private void LoadTables()
        {
            Tables = new ObservableCollection<ChatTabCellViewModel>(_messageManager.GetAllChatTables().Select(CreateCell));
        }

        private ChatTabCellViewModel CreateCell(LocalChatTable chatTable)
        {
            var info = _messageManager.GetMessageInfo(chatTable.Id);
            return new ChatTabCellViewModel(chatTable)
            {
                Summary = info.Summary,
                LastUpdateTime = info.LastUpdateTime,
                MessageCount = _messageManager.MessageCountCenter.GetMessageCount(chatTable.Id)
            };
        }

        private async void OpenChatTable(LocalChatTable chatTable)
        {
            await ChatTablePageCreator.ShowChatTablePage(chatTable);
        }

        private void OnChatTablesCreated(object sender, IEnumerable<LocalChatTable> chatTables)
        {
            // Invoke runs the update on the main dispatcher, where the bound collection lives, and
            // waits until it is done.
            _platformManager.MainDispatcher.Invoke(() =>
            {
                foreach (var chatTable in chatTables)
                {
                    // A table whose Id is already listed is skipped. Each new table goes to the
                    // top, so for a batch [A, B], B ends up above A. A table created during a
                    // search is inserted whether or not it matches the search text.
                    if (Tables.All(t => t.ChatTable.Id != chatTable.Id))
                    {
                        Tables.Insert(0, CreateCell(chatTable));
                    }
                }
            });
        }

        private void OnChatTableRemoved(object sender, string chatTableId)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                // Only the first row with that Id is removed, and an unknown Id is ignored.
                var cell = Tables.FirstOrDefault(t => t.ChatTable.Id == chatTableId);
                if (cell != null)
                {
                    Tables.Remove(cell);
                }
            });
        }

        /// <summary>
        /// A chat with a new message moves to the top with that message's summary.
        /// </summary>
        private void OnChatMessageCollectionChanged(object sender, ChatMessageCollectionChangedArgs e)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                // Distinct moves a chat once, however many of its messages arrived. For the tables
                // X, X, Y, X moves to the top and then Y moves above it. Chats not in the current
                // list, such as those hidden by a search, are skipped.
                foreach (var tableId in e.AddedItems.Select(m => m.TableId).Distinct().ToList())
                {
                    var cell = Tables.FirstOrDefault(t => t.ChatTable.Id == tableId);
                    if (cell == null)
                    {
                        continue;
                    }
                    var info = _messageManager.GetMessageInfo(tableId);
                    cell.Summary = info.Summary;
                    cell.LastUpdateTime = info.LastUpdateTime;
                    Tables.Move(Tables.IndexOf(cell), 0);
                }
            });
        }

        private void OnMessageCountChanged(object sender, string chatTableId)
        {
            // The event carries only the table Id, so the count is read again from the count
            // center.
            var cell = Tables.FirstOrDefault(t => t.ChatTable.Id == chatTableId);
            if (cell != null)
            {
                cell.MessageCount = _messageManager.MessageCountCenter.GetMessageCount(chatTableId);
            }
        }
    }
}
