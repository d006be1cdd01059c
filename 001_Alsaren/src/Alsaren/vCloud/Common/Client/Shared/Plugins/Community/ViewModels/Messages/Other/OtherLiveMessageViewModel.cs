/*
 * View model for a live-view message from another user. The content parses to a terminal id,
 * optionally followed by a colon and a display name. A touch asks the client manager whether that
 * terminal is online and raises PlayLive only when it is; otherwise it shows a hint.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Protocol.Messages.Client.Live;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other
{
    /// <summary>
    /// 对方发来的实况
    /// </summary>
    internal class OtherLiveMessageViewModel : UserMessageBaseViewModel, ILiveMessageViewModel
    {
        public string TerminalId { get; }

        public string TerminalDisplayName { get; }

        public event EventHandler PlayLive;

        public OtherLiveMessageViewModel(LocalMessage message, string userId, string userName,
                                         byte[] userAvatar)
            : base(message.TableId, message.Id, message.UpdateTime, userId, userName, userAvatar)
        {
            // The description is set before parsing, so it is present even when the content does
            // not parse.
            Description = TranslateHelper.Translate("ClickToLive");
            string pinfo;
            if (vCloudClient.LiveMessageParameter.TryParseContent(message.Content, out pinfo))
            {
                // "T1:Lobby" gives id T1 and name Lobby, and "T1" gives id T1 with no name.
                // "a:b:c" has three parts, so only the id a is kept.
                var sInfos = pinfo.Split(':');

                if (sInfos.Length == 2)
                {
                    TerminalId = sInfos[0];
                    TerminalDisplayName = sInfos[1];
                }
                else
                {
                    TerminalId = sInfos[0];
                }
            }
        }

        protected override void OnTouch(object obj)
        {
            OnPlayLive();
        }

        /// <summary>
        /// Nothing awaits this async void method, so every failure of the status check is caught
        /// here and turned into the LoadLiveFailed hint.
        /// </summary>
        private async void OnPlayLive()
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();

            // An empty id, which includes a failed parse, stops here without any status query.
            if (string.IsNullOrWhiteSpace(TerminalId))
            {
                uiManager.ShowHintMessage("LoadLiveFailed");
                return;
            }

            try
            {
                var clientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
                var terminalStatus = await clientManager.Live.CheckTerminalOnlineStatusAsync(TerminalId);

                if (terminalStatus == TerminalOnlineStatus.Online)
                {
                    PlayLive?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    uiManager.ShowHintMessage("TerminalOffLine");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Other Live Message Play Exception: {ex}");
                uiManager.ShowHintMessage("LoadLiveFailed");
            }
        }
    }
}
