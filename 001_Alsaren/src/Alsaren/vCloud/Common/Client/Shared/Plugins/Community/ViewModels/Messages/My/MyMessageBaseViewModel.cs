/*
 * Base for chat messages sent by the local user. Each message is labelled "Myself" with the user's
 * own avatar. The current send status is tracked, and SendStatusImage is refreshed whenever the
 * status changes. MessageSended results are applied when their transfer id matches. Resending
 * sends the parameter built by the subclass's GetMessageParameter under a new transfer id. The
 * constructor subscribes to the message manager and Dispose unsubscribes.
 */
using System;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My
{
    internal abstract class MyMessageBaseViewModel : UserMessageBaseViewModel, IMyMessageViewModel
    {
        private readonly string _tableId;
        private readonly string _messageId;
        private readonly IMessageManager _messageManager;
        private readonly IUIManager _uiManager;

        /// <summary>
        /// Changed only through the Status setter, which refreshes the status image.
        /// </summary>
        private MessageStatus _status;

        protected readonly IPlatformManager PlatformManager;

        /// <summary>
        /// Create the instance of the message of chat table
        /// </summary>
        /// <param name="tableId">The id of chat table to which the message belongs</param>
        /// <param name="messageId">The id of my message</param>
        /// <param name="time">The message time</param>
        /// <param name="userId">Message sender's id</param>
        /// <param name="status"></param>
        /// <param name="transferId"></param>
        protected MyMessageBaseViewModel(string tableId, string messageId, DateTime time, string userId, MessageStatus status, string transferId)
                : base(
                    tableId, messageId, time, userId, TranslateHelper.Translate("Myself"), UserAvatarHelper.GetMyAvatar())
        {
            // A null or empty transferId leaves TransferId unset.
            if (!string.IsNullOrEmpty(transferId))
            {
                TransferId = new TransferId(transferId);
            }

            Status = status;
            // The setter returns early when status equals the field's default, so this explicit
            // call makes sure the image is set even then. It does not use the managers assigned
            // below.
            OnStatusChanged();

            _tableId = tableId;
            _messageId = messageId;

            _messageManager = AppManager.Instance.GetManager<IMessageManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            PlatformManager = AppManager.Instance.GetManager<IPlatformManager>();

            // The manager keeps this view model reachable through the handler until Dispose
            // removes it.
            _messageManager.MessageSended += OnMessageSended;
        }

        private void OnMessageSended(object sender, MessageData e)
        {
            // The transfer id is replaced on each resend, so only the latest send attempt's result
            // updates Status.
            if (e.TransferId == TransferId)
            {
                Status = e.Status;

                if (Status == MessageStatus.ChatTableNotExisting)
                {
                    // The hint is shown through the main dispatcher, while Status itself is set on
                    // whatever thread raised the event.
                    PlatformManager.MainDispatcher.Invoke(() => _uiManager.ShowHintMessage("ChatTableNotExisting"));
                }
            }
        }

        protected abstract IMessageContentParameter GetMessageParameter(string messageId, string chatTableId);

        /// <summary>
        /// Gets the status image
        /// </summary>
        public byte[] SendStatusImage { get; private set; }

        /// <summary>
        /// Gets the transfer id
        /// </summary>
        protected TransferId TransferId { get; set; }

        /// <summary>
        /// Gets or sets the current message status
        /// </summary>
        protected MessageStatus Status
        {
            get { return _status; }
            set
            {
                if (_status == value)
                {
                    return;
                }

                _status = value;
                OnStatusChanged();
            }
        }

        /// <summary>
        /// The method for treating message view model
        /// </summary>
        /// <param name="obj">The parameter for the method</param>
        protected override void OnTouch(object obj)
        {
            if (Status == MessageStatus.SendFail)
            {
                // By default a touch only resends failed messages. Subclasses override this method
                // to add their own actions.
                ResendMessage();
            }
        }

        /// <summary>
        /// Resend message
        /// </summary>
        protected void ResendMessage()
        {
            //置为发送中的状态
            Status = MessageStatus.Sending;

            // Status is set to Sending before sending, and the new transfer id replaces the old
            // one, so results for earlier attempts no longer match.
            TransferId = _messageManager.SendMessage(GetMessageParameter(_messageId, this._tableId));
        }

        private void OnStatusChanged()
        {
            // Statuses other than the three listed, such as ChatTableNotExisting, get an empty
            // array, not null.
            var image = new byte[] { };
            switch (Status)
            {
                case MessageStatus.Sending:
                    image = LoadImageHelper.LoadImageBytes("Sending", true);
                    break;

                case MessageStatus.SendSuccess:
                    image = LoadImageHelper.LoadImageBytes("SendSuccess", true);
                    break;

                case MessageStatus.SendFail:
                    image = LoadImageHelper.LoadImageBytes("SendFail", true);
                    break;
            }

            SendStatusImage = image;
            OnPropertyChanged(()=> SendStatusImage);
        }

        /// <summary>
        /// Perform application-defined tasks associated with freeing, releasing, or resetting unmanaged resources
        /// </summary>
        public override void Dispose()
        {
            _messageManager.MessageSended -= OnMessageSended;
        }
    }
}
