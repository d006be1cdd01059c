/*
 * Sends live-video requests for terminals over the ClientLeaf and turns the server's video
 * notifications into lists of stream URLs. Initialize must come first: it stores the account id
 * and the leaf and subscribes to MessageArrived. The async methods send one request each and map a
 * missing or unexpected reply to Offline or false. OnMessageArrived acknowledges each
 * VideoInfoNotification with OK and raises VideoOpend with the terminal and camera channel URLs it
 * carries. Dispose unsubscribes and drops the leaf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Transfer;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client.Live;
using CCR = Alsaren.vCloud.Protocol.Messages.Client.CCR;


namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    public class Live : ILive
    {
        public event EventHandler<IEnumerable<UrlNotification>> VideoOpend;
        private string _accountId;
        private ClientLeaf _clientLeaf;

        public string AccountId
        {
            get { return _accountId; }
        }

        public void Initialize(string accountId, ClientLeaf clientLeaf)
        {
            _accountId = accountId;
            _clientLeaf = clientLeaf;
            // Every message arriving on the leaf reaches OnMessageArrived, which ignores those
            // that don't convert to a VideoInfoNotification.
            _clientLeaf.MessageArrived += OnMessageArrived;
        }

        /// <summary>
        /// 检查设备是否在线异步调用
        /// </summary>
        public async Task<TerminalOnlineStatus> CheckTerminalOnlineStatusAsync(string terminalId)
        {
            // Waits for the reply to the status check with a timeout of 10000.
            var message = await _clientLeaf?.SendAsync(new CheckTerminalOnlineStatusRequest(terminalId), 10000);
            if (message != null)
            {
                // A reply that doesn't convert to a status result falls through to Offline, the
                // same answer as no reply, so callers cannot tell an offline terminal from a
                // failed check.
                var response = CheckTerminalOnlineStatusResult.Convert(message);
                if (response != null)
                {
                    return response.Status;
                }
            }
            return TerminalOnlineStatus.Offline;
        }

        /// <summary>
        /// 云端播放直播异步调用
        /// </summary>
        public async Task<bool> PlayLiveVideoAsync(string terminalId, LoginSource source)
        {
            // The request carries the account id from Initialize together with the terminal id and
            // login source.
            var response = await _clientLeaf?.SendAsync(new OpenVideoRequest(_accountId, terminalId, source), 10000);
            // Success only means the server answered with the OK result; an error result is a failure.
            if (response != null && ResultMessage.Convert(response) == CCR.OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 云端关闭直播异步调用
        /// </summary>
        public async Task<bool> CloseLiveVideoAsync(string terminalId, LoginSource loginSource)
        {
            var response = await _clientLeaf.SendAsync(new CloseVideoRequest(_accountId, terminalId, loginSource), 10000);
            if (response != null && ResultMessage.Convert(response) == CCR.OK)
            {
                return true;
            }
            return false;
        }

        void OnMessageArrived(object sender, MessageArrivedEventArgs e)
        {
            var notification = VideoInfoNotification.Convert(e.Message);
            if (notification != null)
            {
                // The notification is acknowledged before the URLs are checked, so the server gets
                // OK even when no URL is usable.
                e.Reply(CCR.OK);

                var terminalId = notification.TerminalId;
                var statusMessages = notification.VideoStatusMessages.ToList();
                // Only the first status message of each channel kind is used; further terminal or
                // camera messages are ignored.
                var terminalMessage = statusMessages.FirstOrDefault(c => c.Channel.ChannelDescription == ChannelDescription.TerminalChannel);
                var cameraMessage = statusMessages.FirstOrDefault(c => c.Channel.ChannelDescription == ChannelDescription.CameraChannel);
                var livingUrlList = new List<UrlNotification>();
                if (terminalMessage != null)
                {
                    var terminalInfo = terminalMessage.Channel;
                    // A channel without a URL adds nothing. For example, a notification with a
                    // terminal URL and an empty camera URL yields a list of one entry.
                    if (!string.IsNullOrEmpty(terminalInfo?.Url))
                    {
                        var urlModel = new UrlNotification()
                        {
                            Id = terminalId,
                            LiveUrl = terminalInfo.Url,
                            OpenStatus = terminalMessage.Status,
                            Description = ChannelDescription.TerminalChannel,
                            TerminalSource = terminalMessage.TerminalSource
                        };
                        livingUrlList.Add(urlModel);
                    }
                }
                if (cameraMessage != null)
                {
                    var cameraInfo = cameraMessage.Channel;
                    if (!string.IsNullOrEmpty(cameraInfo?.Url))
                    {
                        var urlModel = new UrlNotification()
                        {
                            Id = terminalId,
                            LiveUrl = cameraInfo.Url,
                            OpenStatus = cameraMessage.Status,
                            Description = ChannelDescription.CameraChannel,
                            TerminalSource = cameraMessage.TerminalSource
                        };
                        livingUrlList.Add(urlModel);
                    }
                }
                // VideoOpend fires only when there is at least one URL; a notification with none
                // is logged as a failed play.
                if (livingUrlList.Any())
                {
                    VideoOpend?.Invoke(this, livingUrlList);
                }
                else
                {
                    Logger.WriteLineError(string.Format("{0} Play Video Failed", notification.TerminalId));
                }
            }
        }

        /// <summary>
        /// 释放内部事件和引用
        /// </summary>
        public void Dispose()
        {
            _accountId = string.Empty;
            // Unsubscribing stops notifications from reaching this instance before the leaf
            // reference is cleared.
            if (_clientLeaf != null)
            {
                _clientLeaf.MessageArrived -= OnMessageArrived;
            }
            _clientLeaf = null;
        }
    }
}
