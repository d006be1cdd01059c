/*
 * Builds the live video tags. Each static property holds a LiveVideoTag made from a LiveVideoTagId
 * member and a TransferType. InitializeTags must run before any property is read, since all of
 * them are null until then. It assigns every one and sets a static flag, so later calls keep the
 * same instances. The setters are private, so these shared objects are only ever created in
 * InitializeTags. LiveVideoTag only maps the enum member to the integer id and the name that
 * MessageTag takes.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per live video field and message; the id comes from LiveVideoTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class LiveVideoTags
    {
        /// <summary>
        /// Becomes true only when InitializeTags reaches its end, so a constructor exception leaves
        /// every tag to be rebuilt on the next call.
        /// </summary>
        private static bool _initialized = false;

        public static MessageTag FindTerminalsRequest { get; private set; }
        public static MessageTag FindTerminalsResult { get; private set; }
        public static MessageTag TerminalInfoMessage { get; private set; }
        public static MessageTag ChannelInfoMessage { get; private set; }
        public static MessageTag OpenVideoRequest { get; private set; }
        public static MessageTag VideoInfoNotification { get; private set; }
        public static MessageTag CloseVideoRequest { get; private set; }
        public static MessageTag UserId { get; private set; }
        public static MessageTag FindString { get; private set; }
        public static MessageTag TerminalId { get; private set; }
        /// <summary>
        /// OpenVideoStatus, TerminalOnlineStatus, ChannelDescription and LoginSource are the
        /// Integer tags in this class.
        /// </summary>
        public static MessageTag OpenVideoStatus { get; private set; }
        /// <summary>
        /// Terminals and VideoStatusMessages are the only List tags here.
        /// </summary>
        public static MessageTag Terminals { get; private set; }
        public static MessageTag Id { get; private set; }
        /// <summary>
        /// CreateTime is the only DateTime tag, and IsDeleted, TerminalIsOnline and SupportLive are
        /// the Bool tags.
        /// </summary>
        public static MessageTag CreateTime { get; private set; }
        public static MessageTag IsDeleted { get; private set; }
        public static MessageTag Url { get; private set; }
        public static MessageTag Description { get; private set; }
        public static MessageTag TerminalIsOnline { get; private set; }
        public static MessageTag CheckTerminalOnlineStatusRequest { get; private set; }
        public static MessageTag CheckTerminalOnlineStatusResult { get; private set; }
        public static MessageTag TerminalOnlineStatus { get; private set; }
        public static MessageTag FindTerminalDetailRequest { get; private set; }
        public static MessageTag FindTerminalDetailResult { get; private set; }
        public static MessageTag FileToken { get; private set; }
        public static MessageTag CreatorUserId { get; private set; }
        public static MessageTag TerminalName { get; private set; }
        public static MessageTag TerminalModel { get; private set; }
        public static MessageTag TerminalDescription { get; private set; }
        public static MessageTag OrganizationDescription { get; private set; }
        public static MessageTag OrganizationName { get; private set; }
        /// <summary>
        /// OrganizationId, OrganizationName and the other organization and terminal fields repeat
        /// names found in AssignTerminalTags and CommonTags. Each is still a separate object built
        /// from LiveVideoTagId.
        /// </summary>
        public static MessageTag OrganizationId { get; private set; }
        public static MessageTag CityName { get; private set; }
        public static MessageTag ProvinceName { get; private set; }
        public static MessageTag SupportLive { get; private set; }
        /// <summary>
        /// ChannelDescription is built with TransferType.Integer, while Description,
        /// TerminalDescription and OrganizationDescription here are String.
        /// </summary>
        public static MessageTag ChannelDescription { get; private set; }
        public static MessageTag VideoStatusMessage { get; private set; }
        public static MessageTag VideoStatusMessages { get; private set; }
        public static MessageTag LoginSource { get; private set; }

        /// <summary>
        /// Creates every live video tag once, in declaration order. A second call sees the flag and
        /// returns without replacing anything.
        /// </summary>
        internal static void InitializeTags()
        {
            if (!_initialized)
            {
                FindTerminalsRequest = new LiveVideoTag(LiveVideoTagId.FindTerminalsRequest, TransferType.Dictionary);
                FindTerminalsResult = new LiveVideoTag(LiveVideoTagId.FindTerminalsResult, TransferType.Dictionary);
                TerminalInfoMessage = new LiveVideoTag(LiveVideoTagId.TerminalInfoMessage, TransferType.Dictionary);
                ChannelInfoMessage = new LiveVideoTag(LiveVideoTagId.ChannelInfoMessage, TransferType.Dictionary);
                // OpenVideoRequest is built from LiveVideoTagId.OpenVideo, so the name MessageTag
                // gets is "OpenVideo", not the property name.
                OpenVideoRequest = new LiveVideoTag(LiveVideoTagId.OpenVideo, TransferType.Dictionary);
                VideoInfoNotification = new LiveVideoTag(LiveVideoTagId.VideoInfoNotification, TransferType.Dictionary);
                // Likewise, this tag is named "CloseVideo" after its enum member, not
                // CloseVideoRequest.
                CloseVideoRequest = new LiveVideoTag(LiveVideoTagId.CloseVideo, TransferType.Dictionary);
                UserId = new LiveVideoTag(LiveVideoTagId.UserId, TransferType.String);
                FindString = new LiveVideoTag(LiveVideoTagId.FindString, TransferType.String);
                TerminalId = new LiveVideoTag(LiveVideoTagId.TerminalId, TransferType.String);
                OpenVideoStatus = new LiveVideoTag(LiveVideoTagId.OpenVideoStatus, TransferType.Integer);
                Terminals = new LiveVideoTag(LiveVideoTagId.Terminals, TransferType.List);
                Id = new LiveVideoTag(LiveVideoTagId.Id, TransferType.String);
                CreateTime = new LiveVideoTag(LiveVideoTagId.CreateTime, TransferType.DateTime);
                IsDeleted = new LiveVideoTag(LiveVideoTagId.IsDeleted, TransferType.Bool);
                Url = new LiveVideoTag(LiveVideoTagId.Url, TransferType.String);
                Description = new LiveVideoTag(LiveVideoTagId.Description, TransferType.String);
                TerminalIsOnline = new LiveVideoTag(LiveVideoTagId.TerminalIsOnline, TransferType.Bool);
                CheckTerminalOnlineStatusRequest = new LiveVideoTag(LiveVideoTagId.CheckTerminalOnlineStatusRequest, TransferType.Dictionary);
                CheckTerminalOnlineStatusResult = new LiveVideoTag(LiveVideoTagId.CheckTerminalOnlineStatusResult, TransferType.Dictionary);
                TerminalOnlineStatus = new LiveVideoTag(LiveVideoTagId.TerminalOnlineStatus, TransferType.Integer);
                FindTerminalDetailRequest = new LiveVideoTag(LiveVideoTagId.FindTerminalDetailRequest, TransferType.Dictionary);
                FindTerminalDetailResult = new LiveVideoTag(LiveVideoTagId.FindTerminalDetailResult, TransferType.Dictionary);
                FileToken = new LiveVideoTag(LiveVideoTagId.FileToken, TransferType.String);
                CreatorUserId = new LiveVideoTag(LiveVideoTagId.CreatorUserId, TransferType.String);
                TerminalName = new LiveVideoTag(LiveVideoTagId.TerminalName, TransferType.String);
                TerminalModel = new LiveVideoTag(LiveVideoTagId.TerminalModel, TransferType.String);
                TerminalDescription = new LiveVideoTag(LiveVideoTagId.TerminalDescription, TransferType.String);
                OrganizationDescription = new LiveVideoTag(LiveVideoTagId.OrganizationDescription, TransferType.String);
                OrganizationName = new LiveVideoTag(LiveVideoTagId.OrganizationName, TransferType.String);
                OrganizationId = new LiveVideoTag(LiveVideoTagId.OrganizationId, TransferType.String);
                CityName = new LiveVideoTag(LiveVideoTagId.CityName, TransferType.String);
                ProvinceName = new LiveVideoTag(LiveVideoTagId.ProvinceName, TransferType.String);
                SupportLive = new LiveVideoTag(LiveVideoTagId.SupportLive, TransferType.Bool);
                ChannelDescription = new LiveVideoTag(LiveVideoTagId.ChannelDescription, TransferType.Integer);
                VideoStatusMessage = new LiveVideoTag(LiveVideoTagId.VideoStatusMessage, TransferType.Dictionary);
                VideoStatusMessages = new LiveVideoTag(LiveVideoTagId.VideoStatusMessages, TransferType.List);
                LoginSource = new LiveVideoTag(LiveVideoTagId.LoginSource, TransferType.Integer);

                // Set last, so a true flag means every property above holds a tag.
                _initialized = true;
            }
        }
    }

    /// <summary>
    /// Keeps the id and name of each live video tag tied to a single LiveVideoTagId member.
    /// </summary>
    internal class LiveVideoTag : MessageTag
    {
        /// <summary>
        /// Casts the enum to int for the id and passes its ToString() name. As a result, TerminalId
        /// here is named "TerminalId" like the same-named tags of other classes, though it is built
        /// from a different enum.
        /// </summary>
        public LiveVideoTag(LiveVideoTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
