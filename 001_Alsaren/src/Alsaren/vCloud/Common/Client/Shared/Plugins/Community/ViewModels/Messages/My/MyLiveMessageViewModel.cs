/*
 * A sent live-stream message that names a terminal. The terminal id and display name are parsed
 * from "id:name" content. On touch, a failed send is resent; otherwise the terminal's online
 * status is checked and PlayLive is raised only if it is online. GetMessageParameter writes the
 * same "id:name" form back for resends.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client.Live;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My
{
    /// <summary>
    /// Represents the message with the source of local client
    /// </summary>
    internal class MyLiveMessageViewModel : MyMessageBaseViewModel, ILiveMessageViewModel
    {
        /// <summary>
        /// Gets the IUS terminal id
        /// </summary>
        public string TerminalId { get; }

        /// <summary>
        /// Gets the IUS terminal display name
        /// </summary>
        public string TerminalDisplayName { get; }

        /// <summary>
        /// Occurs while the message is tapped.
        /// </summary>
        public event EventHandler PlayLive;

        /// <summary>
        /// Initializes a new instance of the <see cref="MyLiveMessageViewModel"/> class.
        /// </summary>
        /// <param name="message">The source message data</param>
        public MyLiveMessageViewModel(LocalMessage message)
            : base(message.TableId, message.Id, message.UpdateTime, message.SenderId, message.Status, message.TransferId)
        {
            Description = TranslateHelper.Translate("ClickToLive");

            string content;
            if (LiveMessageParameter.TryParseContent(message.Content, out content))
            {
                // For example, "T1:Room A" gives id "T1" and name "Room A". Both "T1" and "T1:a:b"
                // fall to the else branch, which keeps id "T1" and leaves the name null.
                var splits = content.Split(':');
                if (splits.Length == 2)
                {
                    TerminalId = splits[0];
                    TerminalDisplayName = splits[1];
                }
                else
                {
                    TerminalId = splits[0];
                }
            }
        }

        protected override void OnTouch(object obj)
        {
            if (Status == MessageStatus.SendFail)
            {
                ResendMessage();
                return;
            }

            // Every status except SendFail, including Sending, tries to play.
            OnPlayLive();
        }

        /// <summary>
        /// This is async void and is called without await. Its errors are caught inside and shown
        /// as a hint.
        /// </summary>
        private async void OnPlayLive()
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            // A null, empty or whitespace-only id is rejected before any network call is made.
            if (string.IsNullOrWhiteSpace(this.TerminalId))
            {
                uiManager.ShowHintMessage("LoadLiveFailed");
                return;
            }

            try
            {
                var status =
                    await
                        AppManager.Instance.GetManager<IvCloudClientManager>()
                            .Live.CheckTerminalOnlineStatusAsync(TerminalId);
                // Any status other than Online is reported as offline.
                if (status == TerminalOnlineStatus.Online)
                {
                    PlayLive?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    uiManager.ShowHintMessage("TerminalOffLine");
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"My Live Message Play Exception: {e}");
                uiManager.ShowHintMessage("LoadLiveFailed");
            }
        }

        protected override IMessageContentParameter GetMessageParameter(string messageId, string chatTableId)
        {
            // A null display name interpolates as empty, so "T1" is resent as "T1:". Parsing "T1:"
            // again gives an empty name, not null.
            return new LiveMessageParameter(messageId, chatTableId, $"{TerminalId}:{TerminalDisplayName}");
        }
    }
}
