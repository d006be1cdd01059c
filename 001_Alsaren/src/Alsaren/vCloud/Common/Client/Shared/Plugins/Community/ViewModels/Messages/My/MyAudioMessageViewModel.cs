/*
 * View model for a voice message the current account sent, built from a LocalMessage whose content
 * is parsed into a relative audio token and a duration. The token is combined with the account
 * folder to form the playable path. A touch either hands a failed send to ResendMessage or raises
 * Play with that path. GetMessageParameter packages the same token, duration and path whenever a
 * send parameter is requested.
 */
using System;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My
{
    /// <summary>
    /// 自己发出去的声音
    /// </summary>
    internal class MyAudioMessageViewModel : MyMessageBaseViewModel, IAudioMessageViewModel
    {
        private readonly string _relativeAudioPath;

        public string AbsoluteAudioPath { get; private set; }

        public int DurationInSeconds { get; }

        public event EventHandler<string> Play;

        public MyAudioMessageViewModel(LocalMessage message)
            : base(message.TableId, message.Id, message.UpdateTime, message.SenderId, message.Status, message.TransferId)
        {
            string audioToken;
            int durationInSeconds;
            // If the content does not parse, the relative token and absolute path stay null and
            // DurationInSeconds stays 0.
            if (vCloudClient.AudioMessageParameter.TryParseMySendContent(message.Content, out audioToken, out durationInSeconds))
            {
                _relativeAudioPath = audioToken;
                AbsoluteAudioPath = Path.Combine(PlatformManager.AccountIdFolder, _relativeAudioPath);
                DurationInSeconds = durationInSeconds;
            }
        }

        protected override void OnTouch(object obj)
        {
            // Any running auto-play sequence is cancelled before either branch runs.
            AutoPlayAudioQueue.Instance.Cancel();

            if (Status == MessageStatus.SendFail)
            {
                ResendMessage();
            }
            else
            {
                Play?.Invoke(this, AbsoluteAudioPath);
            }
        }

        protected override vCloudClient.IMessageContentParameter GetMessageParameter(string messageId,
                                                                                     string chatTableId)
        {
            return new vCloudClient.AudioMessageParameter(messageId, chatTableId, _relativeAudioPath,
                                                          DurationInSeconds, AbsoluteAudioPath);
        }

        public override void Dispose()
        {
            base.Dispose();

            // The path is cleared after base disposal and announced, so bindings observe null.
            AbsoluteAudioPath = null;
            OnPropertyChanged(() => AbsoluteAudioPath);
        }
    }
}
