/*
 * Backs one chat table's page. It loads the table's latest messages into Messages as typed message
 * view models and adds the ones the message manager later reports for this table. It also sends
 * typed text, pages in older messages, and plays terminal and camera lives asked for from live
 * messages. The constructor registers the table with the message manager as the current and
 * watched one and subscribes to manager events; Initialize builds the list and, on a personal
 * computer, adds the detail pane and close-on-removal handlers. Every path that builds message
 * view models goes through CreateMessage, which also wires image and live events back to this
 * page, and Dispose undoes the subscriptions and the registration.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.Albume;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// Page model for one opened chat table. It subscribes to events of shared managers, so it
    /// keeps handlers attached until Dispose runs.
    /// </summary>
    class ChatTablePageViewModel : BasePageViewModel, IChatTablePageViewModel
    {
        /// <summary>
        /// Copied from the table in the constructor and compared with incoming message table ids
        /// and removed table ids.
        /// </summary>
        private readonly string _chatTableId;
        private readonly IMessageManager _messageManager;
        private readonly IPlatformManager _platformManager;
        private readonly IContactsManager _contactsManager;
        private readonly ILiveUSManager _liveUsManager;
        private readonly LocalChatTable _localChatTable;
        private bool _isExtendChatViewVisible;
        private bool _isExtentChatViewIndicatorVisible;
        private string _title;
        private string _editingText;
        private bool _isLoading;
        private bool _disposed;
        /// <summary>
        /// When true, the send button stays visible and the more-feature button stays hidden
        /// whatever the text; set once from the constructor.
        /// </summary>
        private bool _sendTextAlwaysShow;
        /// <summary>
        /// Starts true, so a freshly opened page follows new messages until its view clears the
        /// flag.
        /// </summary>
        private bool _messageAutoScrollToEnd = true;

        #region Properties

        /// <summary>
        /// Raised on the main dispatcher after each added message; the argument is true when the
        /// message is one of the user's own (a MyMessageBaseViewModel).
        /// </summary>
        public event EventHandler<bool> MessagesScrollToEnd;

        /// <summary>
        /// Raised once a typed text has been handed to the message manager (the course chat closes its emoticons).
        /// </summary>
        public event EventHandler<Training.ViewModels.SendMessageState> MessageSendEvent;

        /// <summary>
        /// Whether the message list follows new messages to its end: set by the course chat's view while its list
        /// stands at the end, cleared when the user scrolls away from it.
        /// </summary>
        public bool MessageAutoScrollToEnd
        {
            get => _messageAutoScrollToEnd;
            set
            {
                if (_messageAutoScrollToEnd != value)
                {
                    _messageAutoScrollToEnd = value;
                    OnPropertyChanged(nameof(MessageAutoScrollToEnd));
                }
            }
        }

        /// <summary>
        /// Raised when a terminal's live, asked for from a live message, has opened.
        /// </summary>
        public event EventHandler OpenRealTimeVideoSuccess;

        /// <summary>
        /// The live talk room, one for every chat table.
        /// </summary>
        public static ChatRoomViewModel ChatRoomViewModel { get; } = new ChatRoomViewModel();

        public ButtonCommand SendTextMessageCommand { get; }
        public ButtonCommand MoreFeatureCommand { get; }
        public ButtonCommand RefreshMessagesCommand { get; }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged(nameof(IsLoading));
                }
            }
        }

        public ObservableCollection<ChatMessageBaseViewModel> Messages { get; private set; }

        public ChatMoreFeatureViewModel ChatMoreFeatureViewModel { get; }

        public LiveVideoViewModel MainVideoViewModel { get; }

        public ICommand CloseVideoCommand { get; private set; }

        public LocalChatTable LocalChatTable => _localChatTable;

        public string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        /// <summary>
        /// Besides storing the text, toggles between the send and more-feature buttons: "hi" shows
        /// Send and hides more features, while null or "" does the reverse. The toggle runs on
        /// every set, even when the value is unchanged.
        /// </summary>
        public string EditingText
        {
            get => _editingText;
            set
            {
                if (_editingText != value)
                {
                    _editingText = value;
                    OnPropertyChanged(nameof(EditingText));
                }

                // With sendTextAlwaysShow the buttons keep their constructor state, so clearing
                // the text never hides Send.
                if (_sendTextAlwaysShow)
                {
                    return;
                }

                SendTextMessageCommand.IsVisible = !String.IsNullOrEmpty(value);
                MoreFeatureCommand.IsVisible = String.IsNullOrEmpty(value);
            }
        }

        public string Id => _chatTableId;

        /// <summary>
        /// The chat beside a full-screen course picture is shown (the full-screen window opens or reopens it).
        /// </summary>
        public bool IsExtendChatViewVisible
        {
            get => _isExtendChatViewVisible;
            set
            {
                if (_isExtendChatViewVisible != value)
                {
                    _isExtendChatViewVisible = value;
                    OnPropertyChanged(nameof(IsExtendChatViewVisible));
                }
            }
        }

        /// <summary>
        /// The small indicator that reopens the chat beside a full-screen course picture is shown.
        /// </summary>
        public bool IsExtentChatViewIndicatorVisible
        {
            get => _isExtentChatViewIndicatorVisible;
            set
            {
                if (_isExtentChatViewIndicatorVisible != value)
                {
                    _isExtentChatViewIndicatorVisible = value;
                    OnPropertyChanged(nameof(IsExtentChatViewIndicatorVisible));
                }
            }
        }

        public ChatDetailViewModel ChatDetailViewModel { get; private set; }
        public ICommand ShowChatDetailCommand { get; private set; }
        public LiveCameraViewModel DeputyVideoViewModel { get; private set; }

        private bool _isLiveOpen;
        /// <summary>
        /// Set true by a live message's play request before the stream is asked for, and reset by
        /// CloseTerminalVideo; it does not report whether the stream actually opened.
        /// </summary>
        public bool IsLiveOpen
        {
            get => _isLiveOpen;
            set
            {
                if (value != _isLiveOpen)
                {
                    _isLiveOpen = value;
                    OnPropertyChanged(() => IsLiveOpen);
                }
            }
        }

        /// <summary>
        /// Reset to false by CloseTerminalVideo; nothing in this class sets it true.
        /// </summary>
        private bool _isLiveFullScreen;

        public bool IsLiveFullScreen
        {
            get => _isLiveFullScreen;
            set
            {
                if (value != _isLiveFullScreen)
                {
                    _isLiveFullScreen = value;
                    OnPropertyChanged(() => IsLiveFullScreen);
                }
            }
        }

        /// <summary>
        /// Bound with the tapped player's view model as its parameter; see
        /// SwitchTerminalAndCameraLive.
        /// </summary>
        public ICommand SwitchTerminalAndCameraCommand { get; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Order matters here: the commands are created before Initialize, which sets
        /// RefreshMessagesCommand's visibility, and the table is registered with the message
        /// manager as current and watched before any messages are loaded. The LiveUrlActived
        /// subscription and the ones made in Initialize are removed only in Dispose.
        /// </summary>
        public ChatTablePageViewModel(LocalChatTable chatTable, bool sendTextAlwaysShow = false)
        {
            _localChatTable = chatTable;
            _sendTextAlwaysShow = sendTextAlwaysShow;
            // Hidden until the more-feature button toggles it.
            ChatMoreFeatureViewModel = new ChatMoreFeatureViewModel(chatTable.Id) { IsVisible = false };
            Title = chatTable.Name;

            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _messageManager = AppManager.Instance.GetManager<IMessageManager>();
            _contactsManager = AppManager.Instance.GetManager<IContactsManager>();
            _chatTableId = chatTable.Id;
            SendTextMessageCommand = new ButtonCommand(OnSendTextMessageCommandExecute, "Send") { IsVisible = sendTextAlwaysShow };
            MoreFeatureCommand = new ButtonCommand(OnMoreFeatureCommandExecute, "") { IsVisible = !sendTextAlwaysShow };
            CloseVideoCommand = new RelayCommand(CloseTerminalVideo);
            RefreshMessagesCommand = new ButtonCommand(OnRefreshMessageCommandExecute, "ShowMoreMessage");
            SwitchTerminalAndCameraCommand = new RelayCommand(SwitchTerminalAndCameraLive);
            // Marks this table as the one being viewed; Dispose resets both values to empty and
            // null.
            _messageManager.CurrentTableId = _chatTableId;
            _messageManager.WatchingChatTable = chatTable;
            // The terminal player stays hidden until a terminal URL arrives or a live message is
            // played.
            MainVideoViewModel = new LiveVideoViewModel(ChannelDescription.TerminalChannel)
            {
                IsVisible = false
            };
            if (_platformManager.LoginSource == LoginSource.MobileDevice)
            {
                MainVideoViewModel.IsFullScreen = false;
            }

            DeputyVideoViewModel = new LiveCameraViewModel();
            _liveUsManager = AppManager.Instance.GetManager<ILiveUSManager>();
            _liveUsManager.LiveUrlActived += OnLiveUrlActived;
            Initialize();
        }

        /// <summary>
        /// Gives full screen to whichever player was tapped and takes it from the other. Tapping
        /// the player that is already full screen, or passing any other object, changes nothing.
        /// Example: terminal full and camera not; tapping the camera makes the camera full and the
        /// terminal not.
        /// </summary>
        private void SwitchTerminalAndCameraLive(object args)
        {
            if (args is LiveVideoViewModel && !MainVideoViewModel.IsFullScreen)
            {
                MainVideoViewModel.IsFullScreen = true;
                DeputyVideoViewModel.IsFullScreen = false;
            }
            else if (args is LiveCameraViewModel && !DeputyVideoViewModel.IsFullScreen)
            {
                DeputyVideoViewModel.IsFullScreen = true;
                MainVideoViewModel.IsFullScreen = false;
            }
        }

        /// <summary>
        /// For each of the terminal and camera channels, only the first matching notification is
        /// used. The URL is set directly, while showing a hidden player goes through the main
        /// dispatcher.
        /// </summary>
        private void OnLiveUrlActived(object sender, IEnumerable<UrlNotification> e)
        {
            UrlNotification url = e.FirstOrDefault(c => c.Description == ChannelDescription.TerminalChannel);
            if (url != null)
            {
                Logger.WriteLineInfo($"terminal[{url.Id}] url[{url.LiveUrl}] arrived, status[{url.OpenStatus}]");
                MainVideoViewModel.LiveUrl = url.LiveUrl;
                if (!MainVideoViewModel.IsVisible)
                {
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        MainVideoViewModel.IsVisible = true;
                    });
                }
            }

            url = e.FirstOrDefault(c => c.Description == ChannelDescription.CameraChannel);
            if (url != null)
            {
                Logger.WriteLineInfo($"cammera[{url.Id}] url[{url.LiveUrl}] arrived, status[{url.OpenStatus}]");
                DeputyVideoViewModel.LiveUrl = url.LiveUrl;
                if (!DeputyVideoViewModel.IsVisible)
                {
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        DeputyVideoViewModel.IsVisible = true;
                    });
                }
            }
        }

        /// <summary>
        /// Resets the page's live flags and both players before asking the live manager to close
        /// the terminal video. Being async void, exceptions from the close call are not returned to
        /// the command that ran it.
        /// </summary>
        private async void CloseTerminalVideo()
        {
            IsLiveFullScreen = false;
            IsLiveOpen = false;
            MainVideoViewModel.CloseVideoPlayer();
            DeputyVideoViewModel.CloseVideoPlayer();
            await _liveUsManager.CloseTerminalVideoAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Called from the constructor without being awaited. Everything before the await runs
        /// synchronously, so Messages and the personal-computer members exist when the constructor
        /// returns, while the read-status update finishes later.
        /// </summary>
        private async void Initialize()
        {
            // Messages from senders who are no longer table members come back from CreateMessage
            // as null and are dropped. Messages with an unknown category are logged and dropped
            // as well.
            var lastMessages = _messageManager.GetLastMessages(_localChatTable.Id).ToList();
            var messages = lastMessages.Select(TryCreateMessage).Where(m => m != null);
            Messages = new ObservableCollection<ChatMessageBaseViewModel>(messages);
            // Subscribed once the list exists; the handler still returns early while Messages is
            // null.
            _messageManager.ChatMessageCollectionChanged += OnChatMessageCollectionChanged;
            // Only personal-computer logins get paging visibility, the detail pane, and close
            // requests when the table or the friend is removed.
            if (_platformManager.LoginSource == LoginSource.PersonalComputer)
            {
                // The size of the returned page is compared, so messages that are filtered out
                // do not hide the "show more" button.
                RefreshMessagesCommand.IsVisible = lastMessages.Count == _messageManager.DefaultMessageCount;
                ChatDetailViewModel = new ChatDetailViewModel(_localChatTable) { IsVisible = false };
                // Raised by hand because these members are assigned after construction through
                // private setters, and bound views need to see the change.
                OnPropertyChanged(() => ChatDetailViewModel);
                ShowChatDetailCommand = new RelayCommand(
                     () =>
                     {
                         ChatDetailViewModel.IsVisible = true;
                     });
                OnPropertyChanged(() => ShowChatDetailCommand);

                _messageManager.ChatTableRemoved += OnMessageManagerChatTableRemoved;
                _contactsManager.DeleteFriendReceived += OnContactsManagerDeleteFriendReceived;
            }
            // Marks the table's messages read once the list is built; nothing runs after it.
            await _messageManager.SetMessageToReadStatusAsync(_localChatTable.Id).ConfigureAwait(false);
        }

        /// <summary>
        /// Requests closing the page when the deleted friend's id equals this table's master id.
        /// </summary>
        private void OnContactsManagerDeleteFriendReceived(object sender, string e)
        {
            if (e == _localChatTable.MasterId)
            {
                OnClosedRequest();
            }
        }

        /// <summary>
        /// Requests closing the page when the message manager removes this table.
        /// </summary>
        private void OnMessageManagerChatTableRemoved(object sender, string chatTableId)
        {
            if (chatTableId == _chatTableId)
            {
                OnClosedRequest();
            }
        }

        public void HideChatMoreFeatureViewModel()
        {
            ChatMoreFeatureViewModel.IsVisible = false;
        }

        #endregion Constructors

        #region Event handlers

        /// <summary>
        /// Each press flips the more-feature panel between shown and hidden.
        /// </summary>
        private void OnMoreFeatureCommandExecute(object obj)
        {
            ChatMoreFeatureViewModel.IsVisible = !ChatMoreFeatureViewModel.IsVisible;
        }

        /// <summary>
        /// Adds messages the manager reports for this table. The whole batch is skipped when its
        /// first item is already shown, so a repeated batch adds nothing; within a batch, items for
        /// other tables and ids already in the list are skipped one at a time. Any exception is
        /// logged rather than passed back to the manager.
        /// </summary>
        private void OnChatMessageCollectionChanged(object sender, ChatMessageCollectionChangedArgs e)
        {
            try
            {
                if (Messages == null)
                {
                    return;
                }
                if (Messages.Any(m => m.MessageId == e.AddedItems.First().Id))
                {
                    return;
                }

                foreach (var item in e.AddedItems)
                {
                    if (item.TableId != _chatTableId)
                    {
                        continue;
                    }
                    // Marked read before the duplicate check: always on non-PC logins, and on a
                    // personal computer only while this page is visible.
                    item.HasRead = _platformManager.LoginSource != LoginSource.PersonalComputer || IsVisible;
                    if (Messages.Any(m => m.MessageId == item.Id))
                    {
                        continue;
                    }
                    // CreateMessage, not TryCreateMessage, is used here, so an unknown category
                    // throws into the catch below and the rest of the batch is not added.
                    var message = CreateMessage(item);
                    if (message != null)
                    {
                        AddMessage(message);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Get chat messages error: {ex}");
            }
        }

        /// <summary>
        /// Maps a message's category to its view model. Own and system messages need only the
        /// message; other senders' messages also need the sender's table member and return null
        /// when it is not found, which every caller drops. Live and image view models get their
        /// PlayLive or ImageTapped event wired to this page, and an unrecognized category throws
        /// ArgumentException.
        /// </summary>
        private ChatMessageBaseViewModel CreateMessage(LocalMessage message)
        {
            var type = _messageManager.GetMessageCategory(message.Content);
            switch (type)
            {
                case MessageCategory.MyAudio:
                    return new MyAudioMessageViewModel(message);

                case MessageCategory.SelfAudio:
                    return new SelfAudioMessageViewModel(message);

                case MessageCategory.MyExamRecord:
                    return new MyExamRecordMessageViewModel(message);

                case MessageCategory.MyLive:
                    var live = new MyLiveMessageViewModel(message);
                    live.PlayLive += OnPlayLive;
                    return live;

                case MessageCategory.MyText:
                    return new MyTextMessageViewModel(message);

                case MessageCategory.MyImage:
                    var imageViewModel = new MyImageMessageViewModel(message);
                    imageViewModel.ImageTapped += OnImageTapped;
                    return imageViewModel;

                case MessageCategory.SelfImage:
                    var selfImageViewModel = new SelfImageMessageViewModel(message);
                    selfImageViewModel.ImageTapped += OnImageTapped;
                    return selfImageViewModel;

                // System messages are built from the message's fields rather than from the message
                // object.
                case MessageCategory.System:
                    return new SystemMessageViewModel(message.TableId, message.Id, message.UpdateTime,
                        message.Content);

                case MessageCategory.OtherAudio:
                    var audioMemberInfo = GetLocalTableMember(message.SenderId);
                    if (audioMemberInfo == null)
                    {
                        return null;
                    }
                    return new OtherAudioMessageViewModel(message, audioMemberInfo.MemberId, audioMemberInfo.MemberName, audioMemberInfo.DisplaySmallAvatar);

                case MessageCategory.OtherExamRecord:
                    var recordMemberInfo = GetLocalTableMember(message.SenderId);
                    if (recordMemberInfo == null)
                    {
                        return null;
                    }
                    return new OtherExamRecordMessageViewModel(message, recordMemberInfo.MemberId, recordMemberInfo.MemberName, recordMemberInfo.DisplaySmallAvatar);

                case MessageCategory.OtherLive:
                    var liveMemberInfo = GetLocalTableMember(message.SenderId);
                    if (liveMemberInfo == null)
                    {
                        return null;
                    }
                    var otherLive = new OtherLiveMessageViewModel(message, liveMemberInfo.MemberId, liveMemberInfo.MemberName, liveMemberInfo.DisplaySmallAvatar);
                    otherLive.PlayLive += OnPlayLive;
                    return otherLive;

                case MessageCategory.OtherText:
                    var memberInfo = GetLocalTableMember(message.SenderId);
                    if (memberInfo == null)
                    {
                        return null;
                    }
                    return new OtherTextMessageViewModel(message, memberInfo.MemberId, memberInfo.MemberName, memberInfo.DisplaySmallAvatar);

                case MessageCategory.OtherImage:
                    var otherImageMemberInfo = GetLocalTableMember(message.SenderId);
                    if (otherImageMemberInfo == null)
                    {
                        return null;
                    }
                    var imageMessageViewModel = new OtherImageMessageViewModel(message, otherImageMemberInfo.MemberId, otherImageMemberInfo.MemberName, otherImageMemberInfo.DisplaySmallAvatar);
                    imageMessageViewModel.ImageTapped += OnImageTapped;
                    return imageMessageViewModel;

                default:
                    throw new ArgumentException("Message type not match.");
            }
        }

        /// <summary>
        /// Starts a live asked for from a live message. The terminal player is shown before
        /// awaiting the live manager, and the failure callback marks it Fail.
        /// OpenRealTimeVideoSuccess is raised only when the call reports success, while the
        /// player's description is set to the terminal's display name either way.
        /// </summary>
        private async void OnPlayLive(object sender, EventArgs e)
        {
            if (sender is ILiveMessageViewModel viewModel)
            {
                IsLiveOpen = true;
                MainVideoViewModel.IsVisible = true;
                var opened = await _liveUsManager.PlayTerminalVideoAsync(viewModel.TerminalId, () =>
                {
                    MainVideoViewModel.VideoStatus = ActivatorStatus.Fail;
                });
                if (opened)
                {
                    OpenRealTimeVideoSuccess?.Invoke(this, EventArgs.Empty);
                }
                MainVideoViewModel.Description = viewModel.TerminalDisplayName;
            }
        }

        /// <summary>
        /// Opens a full-image page over every image message currently listed, in list order, with
        /// the tapped one as the current image. If the sender is not a message view model, the page
        /// opens with an empty list and no current image.
        /// </summary>
        private async void OnImageTapped(object sender, EventArgs e)
        {
            var fullImages = new List<IFullImageViewModel>();
            IFullImageViewModel currentViewModle = null;
            if (sender is ChatMessageBaseViewModel message)
            {
                // Each image gets a new full-image view model on every tap; the tapped one is
                // matched by reference.
                var images = Messages?.Where(m => m is IImageMessageViewModel).Cast<IImageMessageViewModel>();
                if (images != null)
                {
                    foreach (var image in images)
                    {
                        var fullImage = image.CreateFullImage();
                        if (message == image)
                        {
                            currentViewModle = fullImage;
                        }
                        fullImages.Add(fullImage);
                    }
                }
            }
            var albumePageViewModel = new ImageDisplayPageViewModel(fullImages, currentViewModle);
            await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<IImageDisplayPageViewModel>(albumePageViewModel,
                false, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Used when loading the first page, so a message with an unknown category is logged and
        /// skipped instead of failing the whole list; other exception types still escape.
        /// </summary>
        private ChatMessageBaseViewModel TryCreateMessage(LocalMessage message)
        {
            try
            {
                return CreateMessage(message);
            }
            catch (ArgumentException ex)
            {
                Logger.WriteLineError($"Create chat message failed {ex}");
                return null;
            }
        }

        /// <summary>
        /// Looks the sender up among this table's members; a null result makes CreateMessage drop
        /// the message.
        /// </summary>
        private LocalTableMember GetLocalTableMember(string memberId)
        {
            return _messageManager.GetTableMember(_chatTableId, memberId);
        }

        /// <summary>
        /// Loads the page of messages before the oldest shown one (the first in Messages, by its
        /// Time) and inserts them at the top. Nothing loads when the list is empty. IsLoading is
        /// cleared in finally even when loading fails.
        /// </summary>
        private void OnRefreshMessageCommandExecute(object obj)
        {
            IsLoading = true;
            try
            {
                var message = Messages?.FirstOrDefault();
                if (message != null)
                {
                    var messages = _messageManager.GetLastMessages(_chatTableId, message.Time).ToList();
                    // The button stays while the page size is a multiple of the default: with a
                    // default of 20, pages of 20 or 40 keep it and 13 hides it, and 0 also keeps
                    // it because 0 % 20 is 0.
                    RefreshMessagesCommand.IsVisible = messages.Count % _messageManager.DefaultMessageCount == 0;
                    // The running index keeps loaded messages in the order GetLastMessages returns
                    // them, above the existing ones; dropped (null) messages do not advance it. An
                    // unknown category throws and leaves the messages inserted so far in place.
                    var insertIndex = 0;
                    for (int i = 0; i < messages.Count; i++)
                    {
                        var created = CreateMessage(messages.ElementAt(i));
                        if (created != null)
                        {
                            Messages.Insert(insertIndex++, created);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Refresh chat message failed {e}");
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Sends the typed text under a newly generated id, then clears the box, which flips the
        /// buttons back unless sendTextAlwaysShow, and raises MessageSendEvent with Sent. Null or
        /// empty text sends nothing and raises nothing.
        /// </summary>
        private void OnSendTextMessageCommandExecute(object obj)
        {
            if (String.IsNullOrEmpty(EditingText))
            {
                return;
            }

            var text = EditingText;
            _messageManager.SendMessage(new TextMessageParameter(IdHelper.Generate<string>(), _chatTableId, text));
            EditingText = String.Empty;
            MessageSendEvent?.Invoke(this, Training.ViewModels.SendMessageState.Sent);
        }

        /// <summary>
        /// Runs on the main dispatcher so the collection bound to the view changes there, and the
        /// scroll event follows each single add.
        /// </summary>
        private void AddMessage(ChatMessageBaseViewModel message)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                Messages.Add(message);
                MessagesScrollToEnd?.Invoke(this, message is MyMessageBaseViewModel);
            });
        }

        #endregion Event handlers

        #region IDisposable

        /// <summary>
        /// Runs once, guarded by _disposed. On a personal computer, a page whose table is still the
        /// message manager's current one first requests to be closed. It then disposes both
        /// players, removes the manager and contacts handlers this page added, disposes and clears
        /// the message view models, and unregisters the table from the message manager whatever
        /// table it holds at that point.
        /// </summary>
        public override void Dispose()
        {
            if (!_disposed)
            {
                if (_platformManager.LoginSource == LoginSource.PersonalComputer
                    && _messageManager.CurrentTableId == _chatTableId)
                {
                    OnClosedRequest();
                }
                MainVideoViewModel.Dispose();
                DeputyVideoViewModel.Dispose();
                _liveUsManager.LiveUrlActived -= OnLiveUrlActived;
                IsVisible = false;
                _messageManager.ChatMessageCollectionChanged -= OnChatMessageCollectionChanged;
                _messageManager.ChatTableRemoved -= OnMessageManagerChatTableRemoved;
                _contactsManager.DeleteFriendReceived -= OnContactsManagerDeleteFriendReceived;
                // Each message view model is disposed before the list is cleared.
                foreach (ChatMessageBaseViewModel chatMessageBaseViewModel in Messages)
                {
                    chatMessageBaseViewModel.Dispose();
                }

                Messages.Clear();
                _messageManager.CurrentTableId = String.Empty;
                _messageManager.WatchingChatTable = null;
                _disposed = true;
            }
        }

        #endregion IDisposable
    }
}
