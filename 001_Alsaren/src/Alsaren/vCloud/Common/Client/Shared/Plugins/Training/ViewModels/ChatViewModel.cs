/*
 * Presents one chat table's messages as view models and keeps them current. The constructor loads
 * the latest messages, subscribes to the message manager's collection-changed event and registers
 * this table as the one being watched; Dispose undoes the registration and the subscription.
 * Incoming messages for this table are converted by CreateMessage and added on the main
 * dispatcher, while the refresh command inserts older ones at the top. Sending only hands text to
 * the message manager, so Messages changes only through the event handler or the refresh command.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.ObjectModel;
    using global::System.Linq;
    using global::System.Windows.Input;
    using Common.Commands;
    using Common.Interfaces;
    using Common.ViewModels;
    using Common.ViewModels.Albume;
    using Community.Interfaces;
    using Community.ViewModels;
    using Community.ViewModels.Messages;
    using Community.ViewModels.Messages.My;
    using Community.ViewModels.Messages.Other;
    using IUS.Common.Log;
    using IUS.Common.Utilities;
    using Managers;
    using Managers.Community;
    using Managers.Interfaces;
    using Managers.Interfaces.Data;
    using Managers.vCloudClient;
    using Protocol.Infrastructures;

    internal class ChatViewModel : BasePageViewModel, IChatTablePageViewModel
    {
        #region Fields

        private readonly string _chatTableId;                           // 该聊天的表ID
        private readonly IMessageManager _messageManager;               // 消息管理器
        private readonly IPlatformManager _platformManager;             // 平台管理器
        private string _title;
        private string _editingText;                                    // 待发送的文本消息内容
        private bool _isLoading;                                        // 控制在聊天界面刷新最新消息的loading动画

        #endregion

        #region Constructors

        public ChatViewModel(LocalChatTable chatTable)
        {
            // The detail panel starts hidden; ShowChatDetailCommand is the only code here that
            // makes it visible.
            ChatDetailViewModel = new ChatDetailViewModel(chatTable) { IsVisible = false };

            Title = chatTable.Name;
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _messageManager = AppManager.Instance.GetManager<IMessageManager>();
            _messageManager.ChatMessageCollectionChanged += OnChatMessageCollectionChanged;
            // _chatTableId must be set before the initial messages are built, because
            // CreateMessage looks up senders of other people's messages by this table id.
            _chatTableId = chatTable.Id;
            SendTextMessageCommand = new ButtonCommand(OnSendTextMessageCommandExecute, "Send");
            RefreshMessagesCommand = new ButtonCommand(OnRefreshMessageCommandExecute, "ShowMoreMessage");
            ShowChatDetailCommand = new RelayCommand(() => ChatDetailViewModel.IsVisible = true);
            var messages = _messageManager.GetLastMessages(chatTable.Id);
            Messages = new ObservableCollection<ChatMessageBaseViewModel>(messages.Select(CreateMessage));

            // Registers this table as the one on screen; Dispose resets both values to empty and
            // null. The read-status call below is not awaited, so construction does not wait for
            // it.
            _messageManager.CurrentTableId = _chatTableId;
            _messageManager.WatchingChatTable = chatTable;
            _messageManager.SetMessageToReadStatusAsync(chatTable.Id);
        }

        #endregion

        /// <summary>
        /// The argument is true when the added message is one of the user's own (a
        /// MyMessageBaseViewModel).
        /// </summary>
        public event EventHandler<bool> MessagesScrollToEnd;

        public ButtonCommand SendTextMessageCommand { get; private set; }

        public ICommand RefreshMessagesCommand { get; private set; }

        /// <summary>
        /// Like Title and EditingText, it raises PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }
        }

        public ObservableCollection<ChatMessageBaseViewModel> Messages { get; private set; }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public string EditingText
        {
            get { return _editingText; }
            set
            {
                if (_editingText != value)
                {
                    _editingText = value;
                    OnPropertyChanged("EditingText");
                }
            }
        }

        public string Id
        {
            get { return _chatTableId; }
        }

        public ChatDetailViewModel ChatDetailViewModel { get; private set; }

        public ICommand ShowChatDetailCommand { get; private set; }

        #region Methods

        /// <summary>
        /// The manager raises this for every table, so items for other tables are skipped, and an
        /// id already in Messages is not added a second time.
        /// </summary>
        private void OnChatMessageCollectionChanged(object sender, ChatMessageCollectionChangedArgs e)
        {
            foreach (LocalMessage item in e.AddedItems)
            {
                if (item.TableId == _chatTableId)
                {
                    // A new message counts as read unless the login source is PersonalComputer and
                    // this page is not visible; so on a PC only an open chat marks it read.
                    item.HasRead = _platformManager.LoginSource != LoginSource.PersonalComputer || IsVisible;
                    if (Messages.Any(m => m.MessageId == item.Id) == false)
                    {
                        var message = CreateMessage(item);
                        AddMessage(message);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a message to its view model by the category the manager derives from its content.
        /// Other people's messages also get the sender's id, name and small avatar from the table
        /// members. The three image kinds subscribe OnImageTapped so any of them can open the
        /// gallery. An unmatched category throws ArgumentException, which makes construction fail
        /// or ends a refresh early, where it is logged.
        /// </summary>
        private ChatMessageBaseViewModel CreateMessage(LocalMessage message)
        {
            var messageCategory = this._messageManager.GetMessageCategory(message.Content);
            switch (messageCategory)
            {
                // 我的语音
                case MessageCategory.MyAudio:
                    return new MyAudioMessageViewModel(message);
                // 需自己接收的语音
                case MessageCategory.SelfAudio:
                    return new SelfAudioMessageViewModel(message);
                // 我的检查记录
                case MessageCategory.MyExamRecord:
                    return new MyExamRecordMessageViewModel(message);
                // 我的文字
                case MessageCategory.MyText:
                    return new MyTextMessageViewModel(message);
                // 我的图片
                case MessageCategory.MyImage:
                    var mim = new MyImageMessageViewModel(message);
                    mim.ImageTapped += OnImageTapped;
                    return mim;
                // 需自己接收的图片
                case MessageCategory.SelfImage:
                    var sim = new SelfImageMessageViewModel(message);
                    sim.ImageTapped += OnImageTapped;
                    return sim;
                // 系统消息
                case MessageCategory.System:
                    return new SystemMessageViewModel(message.TableId, message.Id, message.UpdateTime, message.Content);
                // 他人的语音
                case MessageCategory.OtherAudio:
                    var otherLocalTableMemberInfoForOAM = GetLocalTableMember(message.SenderId);
                    return new OtherAudioMessageViewModel(message, otherLocalTableMemberInfoForOAM.MemberId, otherLocalTableMemberInfoForOAM.MemberName, otherLocalTableMemberInfoForOAM.DisplaySmallAvatar);
                // 他人的检查记录
                case MessageCategory.OtherExamRecord:
                    var otherLocalTableMemberInfoForOERM = GetLocalTableMember(message.SenderId);
                    return new OtherExamRecordMessageViewModel(message, otherLocalTableMemberInfoForOERM.MemberId, otherLocalTableMemberInfoForOERM.MemberName, otherLocalTableMemberInfoForOERM.DisplaySmallAvatar);
                // 他人的文字
                case MessageCategory.OtherText:
                    var otherLocalTableMemberInfoForOTM = GetLocalTableMember(message.SenderId);
                    return new OtherTextMessageViewModel(message, otherLocalTableMemberInfoForOTM.MemberId, otherLocalTableMemberInfoForOTM.MemberName, otherLocalTableMemberInfoForOTM.DisplaySmallAvatar);
                // 他人的图片
                case MessageCategory.OtherImage:
                    var otherLocalTableMemberInfoForOIM = GetLocalTableMember(message.SenderId);
                    var oim = new OtherImageMessageViewModel(message, otherLocalTableMemberInfoForOIM.MemberId, otherLocalTableMemberInfoForOIM.MemberName, otherLocalTableMemberInfoForOIM.DisplaySmallAvatar);
                    oim.ImageTapped += OnImageTapped;
                    return oim;
                default:
                    throw new ArgumentException("Message type not match.");
            }
        }

        /// <summary>
        /// 当消息列表中的图片被点击时触发
        /// </summary>
        /// <param name="sender">被点击的图片消息对象</param>
        /// <param name="e">预留</param>
        private async void OnImageTapped(object sender, EventArgs e)
        {
            // The gallery holds every image message in Messages, in list order, and starts at the
            // one that was tapped. If the sender is not a chat message view model the list stays
            // empty and the start image is null, yet the page is still shown.
            var imageDisplayList = new List<IFullImageViewModel>();
            IFullImageViewModel currentDisplayedImageViewModel = null;

            var tappedImageMessage = sender as ChatMessageBaseViewModel;
            if (tappedImageMessage != null)
                foreach (var tableMessage in Messages.Where(m => m is IImageMessageViewModel).Cast<IImageMessageViewModel>())
                {
                    var imageViewModel = tableMessage.CreateFullImage();
                    if (tappedImageMessage == tableMessage)
                        currentDisplayedImageViewModel = imageViewModel;
                    imageDisplayList.Add(imageViewModel);
                }

            var imageDisplayPageViewModel = new ImageDisplayPageViewModel(imageDisplayList, currentDisplayedImageViewModel);
            await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<IImageDisplayPageViewModel>(imageDisplayPageViewModel, false, false);
        }

        /// <summary>
        /// 获取表成员信息
        /// </summary>
        /// <param name="memberId"></param>
        /// <returns></returns>
        private LocalTableMember GetLocalTableMember(string memberId)
        {
            return _messageManager.GetTableMember(_chatTableId, memberId);
        }

        /// <summary>
        /// 鼠标左键单击刷新聊天历史消息的命令响应
        /// </summary>
        /// <param name="obj"></param>
        private void OnRefreshMessageCommandExecute(object obj)
        {
            // The try/finally ensures the loading animation is switched off even when loading or
            // creating a message throws.
            IsLoading = true;   // 开始动画展示
            try
            {
                // The first item is the topmost message; its Time is the reference passed to the
                // manager. With no messages loaded nothing is fetched.
                var message = Messages.FirstOrDefault();
                if (message != null)
                {
                    var messages = _messageManager.GetLastMessages(_chatTableId, message.Time).ToList();
                    // Inserting at index i keeps the returned order above the existing list: with
                    // three results they go to indices 0, 1 and 2, and the previous first message
                    // moves to index 3.
                    for (var i = 0; i < messages.Count; i++)
                    {
                        Messages.Insert(i, CreateMessage(messages.ElementAt(i)));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Refresh chat message failed {0}", ex));
            }
            finally
            {
                IsLoading = false;
            }
        }


        /// <summary>
        /// 按下“发送”按钮触发事件响应
        /// </summary>
        /// <param name="obj"></param>
        private void OnSendTextMessageCommandExecute(object obj)
        {
            // Null or empty text is ignored; whitespace-only text is still sent.
            if (string.IsNullOrEmpty(EditingText)) return;

            var txt = EditingText;
            // Each message gets a freshly generated id; it appears in Messages only if the manager
            // later reports it through ChatMessageCollectionChanged.
            _messageManager.SendMessage(new TextMessageParameter(IdHelper.Generate<string>(), _chatTableId, txt));
            EditingText = string.Empty;
        }

        /// <summary>
        /// 向消息队列添加一个新的消息体
        /// </summary>
        /// <param name="message"></param>
        private void AddMessage(ChatMessageBaseViewModel message)
        {
            // The collection-changed event may come from another thread, so adding and the scroll
            // request are both marshalled onto the main dispatcher.
            _platformManager.MainDispatcher.Invoke(() =>
            {
                Messages.Add(message);
                MessagesScrollToEnd?.Invoke(this, message is MyMessageBaseViewModel);
            });
        }

        #endregion

        /// <summary>
        /// Clears the watched table so the manager stops treating this chat as open, and
        /// unsubscribes so this instance no longer receives messages.
        /// </summary>
        public override void Dispose()
        {
            _messageManager.CurrentTableId = string.Empty;
            _messageManager.WatchingChatTable = null;
            _messageManager.ChatMessageCollectionChanged -= OnChatMessageCollectionChanged;
        }

        public event EventHandler ClosedRequest;
    }
}
