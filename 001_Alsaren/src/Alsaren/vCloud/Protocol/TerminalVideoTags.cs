/*
 * Creates, once, the tags for starting and stopping a terminal's push stream and for the
 * notifications about it. InitializeTags builds one TerminalVideoTag per property from a
 * TerminalVideoTagId member and a TransferType. Results, notifications and per-channel groups use
 * Dictionary, ids and the stream Url use String, and status, description and source values use
 * Integer. Channels and StartPushStreamStatusList are List tags.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per terminal push stream field and message; the id comes from TerminalVideoTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class TerminalVideoTags
    {
        /// <summary>
        /// Becomes true only after the last tag is assigned, so a throw partway through causes a
        /// full rebuild on the next call.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// These four are the Dictionary messages: start and stop results, and start and stop
        /// notifications.
        /// </summary>
        public static MessageTag StartPushStreamResult { get; private set; }
        public static MessageTag StopPushStreamResult { get; private set; }
        public static MessageTag StopPushStreamNotification { get; private set; }
        public static MessageTag StartPushStreamNotification { get; private set; }
        public static MessageTag UserId { get; private set; }
        public static MessageTag TerminalId { get; private set; }
        public static MessageTag ChannelId { get; private set; }
        /// <summary>
        /// StartPushStreamStatus is an Integer. StartPushStreamStatusList is a List, and
        /// PushStreamStatus is a Dictionary.
        /// </summary>
        public static MessageTag StartPushStreamStatus { get; private set; }
        public static MessageTag Url { get; private set; }
        /// <summary>
        /// ChannelInformationMessage is a Dictionary, and Channels is a List. ChannelDescription is
        /// carried as an Integer, not as text.
        /// </summary>
        public static MessageTag ChannelInformationMessage { get; private set; }
        public static MessageTag ChannelDescription { get; private set; }
        public static MessageTag Channels { get; private set; }
        public static MessageTag PushStreamStatus { get; private set; }
        public static MessageTag StartPushStreamStatusList { get; private set; }
        /// <summary>
        /// UserSource and TerminalSource are Integer values.
        /// </summary>
        public static MessageTag UserSource { get; private set; }
        public static MessageTag TerminalSource { get; private set; }

        internal static void InitializeTags()
        {
            // Repeat calls skip the block and keep the first objects.
            if (!_initialized)
            {
                StartPushStreamResult = new TerminalVideoTag(TerminalVideoTagId.StartPushStreamResult, TransferType.Dictionary);
                StopPushStreamResult = new TerminalVideoTag(TerminalVideoTagId.StopPushStreamResult, TransferType.Dictionary);
                StopPushStreamNotification = new TerminalVideoTag(TerminalVideoTagId.StopPushStreamNotification, TransferType.Dictionary);
                StartPushStreamNotification = new TerminalVideoTag(TerminalVideoTagId.StartPushStreamNotification, TransferType.Dictionary);
                UserId = new TerminalVideoTag(TerminalVideoTagId.UserId, TransferType.String);
                TerminalId = new TerminalVideoTag(TerminalVideoTagId.TerminalId, TransferType.String);
                ChannelId = new TerminalVideoTag(TerminalVideoTagId.ChannelId, TransferType.String);
                StartPushStreamStatus = new TerminalVideoTag(TerminalVideoTagId.StartPushStreamStatus, TransferType.Integer);
                Url = new TerminalVideoTag(TerminalVideoTagId.Url, TransferType.String);
                ChannelInformationMessage = new TerminalVideoTag(TerminalVideoTagId.ChannelInformationMessage, TransferType.Dictionary);
                ChannelDescription = new TerminalVideoTag(TerminalVideoTagId.ChannelDescription, TransferType.Integer);
                Channels = new TerminalVideoTag(TerminalVideoTagId.Channels, TransferType.List);
                PushStreamStatus = new TerminalVideoTag(TerminalVideoTagId.PushStreamStatus, TransferType.Dictionary);
                StartPushStreamStatusList = new TerminalVideoTag(TerminalVideoTagId.StartPushStreamStatusList, TransferType.List);
                UserSource = new TerminalVideoTag(TerminalVideoTagId.UserSource, TransferType.Integer);
                TerminalSource = new TerminalVideoTag(TerminalVideoTagId.TerminalSource, TransferType.Integer);

                // Set after every tag exists.
                _initialized = true;
            }
        }
    }

    internal class TerminalVideoTag : MessageTag
    {
        /// <summary>
        /// Uses the member's int value as the id and its name as the name, so
        /// TerminalVideoTagId.Url is named "Url".
        /// </summary>
        public TerminalVideoTag(TerminalVideoTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
