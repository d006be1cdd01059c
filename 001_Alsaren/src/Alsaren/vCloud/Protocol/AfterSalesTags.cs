/*
 * Builds one MessageTag per after-sales message and field, so the protocol code can look each up
 * through a static property. Each tag pairs an AfterSalesTagId value, cast to int, with that enum
 * member's name and a TransferType that says how the tagged value is carried: Dictionary, String,
 * List, Integer, DateTime or Binary. InitializeTags must run before any property is read, and
 * later calls change nothing. AfterSalesTag is the small subclass that turns the enum id into the
 * number and name the MessageTag base constructor takes.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per after-sales field and message; the id comes from AfterSalesTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class AfterSalesTags
    {
        /// <summary>
        /// Set to true only after every property has been assigned, so a second InitializeTags call
        /// skips the body and keeps the instances that callers may already hold.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// The private setters let only InitializeTags assign these properties. The declared type
        /// is the base MessageTag, so callers never depend on the AfterSalesTag subclass.
        /// </summary>
        public static MessageTag GetStorageServer { get; private set; }
        public static MessageTag GetStorageServerResult { get; private set; }
        public static MessageTag StorageServerUrl { get; private set; }
        public static MessageTag FindTerminalsRequest { get; private set; }
        public static MessageTag FindTerminalsResult { get; private set; }
        public static MessageTag UserId { get; private set; }
        public static MessageTag Terminals { get; private set; }
        public static MessageTag TerminalInfo { get; private set; }
        public static MessageTag TerminalName { get; private set; }
        public static MessageTag OrganizationName { get; private set; }
        public static MessageTag GetTerminalsStatusRequest { get; private set; }
        public static MessageTag GetTerminalsStatusResult { get; private set; }
        public static MessageTag TerminalIds { get; private set; }
        public static MessageTag NewPatch { get; private set; }
        public static MessageTag RemovePatch { get; private set; }
        public static MessageTag PatchName { get; private set; }
        public static MessageTag MinVersion { get; private set; }
        public static MessageTag MaxVersion { get; private set; }
        public static MessageTag Description { get; private set; }
        public static MessageTag FileToken { get; private set; }
        public static MessageTag DuplicatedNameResult { get; private set; }
        public static MessageTag PatchIds { get; private set; }
        public static MessageTag TerminalId { get; private set; }
        public static MessageTag RemoteControlNotification { get; private set; }
        public static MessageTag RemoteControlRequest { get; private set; }
        public static MessageTag PatchId { get; private set; }
        public static MessageTag PushPatchRequest { get; private set; }
        public static MessageTag PushPatchNotification { get; private set; }
        public static MessageTag TerminalsStatus { get; private set; }
        public static MessageTag TerminalState { get; private set; }
        public static MessageTag TerminalStatusMessage { get; private set; }
        public static MessageTag CheckPatchNameRequest { get; private set; }
        public static MessageTag FindPatchesRequest { get; private set; }
        public static MessageTag FindPatchesResult { get; private set; }
        public static MessageTag Patches { get; private set; }
        public static MessageTag CreateTime { get; private set; }
        public static MessageTag Patch { get; private set; }
        public static MessageTag PageIndex { get; private set; }
        public static MessageTag PageSize { get; private set; }
        public static MessageTag Keyword { get; private set; }
        public static MessageTag SoftwareVersion { get; private set; }
        public static MessageTag TerminalModel { get; private set; }
        public static MessageTag Capability { get; private set; }
        public static MessageTag UpdateTerminalInfo { get; private set; }
        public static MessageTag TerminalNotFound { get; private set; }
        public static MessageTag Parameters { get; private set; }
        public static MessageTag FromTerminalNotification { get; private set; }
        public static MessageTag RemoteControlCompleteRequest { get; private set; }
        public static MessageTag FromTerminalRequest { get; private set; }
        public static MessageTag Size { get; private set; }
        public static MessageTag FindUserInfoRequest { get; private set; }
        public static MessageTag FindUserInfoResult { get; private set; }

        /// <summary>
        /// Creates all the tag instances in one pass. Because of the _initialized check, only the
        /// first call builds them and every later call returns at once.
        /// </summary>
        internal static void InitializeTags()
        {
            // Without this guard, a repeat call would replace each property with a new instance,
            // and tags fetched before and after that call would be different objects.
            if (!_initialized)
            {
                // Whole requests, results and notifications, such as GetStorageServer and its
                // result, are given TransferType.Dictionary. Single fields, such as
                // StorageServerUrl on the next line, get a scalar type instead.
                GetStorageServer = new AfterSalesTag(AfterSalesTagId.GetStorageServer, TransferType.Dictionary);
                GetStorageServerResult = new AfterSalesTag(AfterSalesTagId.GetStorageServerResult, TransferType.Dictionary);
                StorageServerUrl = new AfterSalesTag(AfterSalesTagId.StorageServerUrl, TransferType.String);
                FindTerminalsRequest = new AfterSalesTag(AfterSalesTagId.FindTerminalsRequest, TransferType.Dictionary);
                FindTerminalsResult = new AfterSalesTag(AfterSalesTagId.FindTerminalsResult, TransferType.Dictionary);
                UserId = new AfterSalesTag(AfterSalesTagId.UserId, TransferType.String);
                // Collection fields (Terminals, TerminalIds, PatchIds, TerminalsStatus, Patches)
                // are the ones built with TransferType.List, unlike the single-value fields next
                // to them.
                Terminals = new AfterSalesTag(AfterSalesTagId.Terminals, TransferType.List);
                TerminalInfo = new AfterSalesTag(AfterSalesTagId.TerminalInfo, TransferType.Dictionary);
                TerminalName = new AfterSalesTag(AfterSalesTagId.TerminalName, TransferType.String);
                OrganizationName = new AfterSalesTag(AfterSalesTagId.OrganizationName, TransferType.String);
                GetTerminalsStatusRequest = new AfterSalesTag(AfterSalesTagId.GetTerminalsStatusRequest, TransferType.Dictionary);
                GetTerminalsStatusResult = new AfterSalesTag(AfterSalesTagId.GetTerminalsStatusResult, TransferType.Dictionary);
                // TerminalIds is a List, while TerminalId further down is a String, so the plural
                // and singular forms of the same field go on the wire in different ways.
                TerminalIds = new AfterSalesTag(AfterSalesTagId.TerminalIds, TransferType.List);
                NewPatch = new AfterSalesTag(AfterSalesTagId.NewPatch, TransferType.Dictionary);
                RemovePatch = new AfterSalesTag(AfterSalesTagId.RemovePatch, TransferType.Dictionary);
                PatchName = new AfterSalesTag(AfterSalesTagId.PatchName, TransferType.String);
                MinVersion = new AfterSalesTag(AfterSalesTagId.MinVersion, TransferType.String);
                MaxVersion = new AfterSalesTag(AfterSalesTagId.MaxVersion, TransferType.String);
                Description = new AfterSalesTag(AfterSalesTagId.Description, TransferType.String);
                FileToken = new AfterSalesTag(AfterSalesTagId.FileToken, TransferType.String);
                DuplicatedNameResult = new AfterSalesTag(AfterSalesTagId.DuplicatedNameResult, TransferType.Dictionary);
                PatchIds = new AfterSalesTag(AfterSalesTagId.PatchIds, TransferType.List);
                TerminalId = new AfterSalesTag(AfterSalesTagId.TerminalId, TransferType.String);
                RemoteControlNotification = new AfterSalesTag(AfterSalesTagId.RemoteControlNotification, TransferType.Dictionary);
                RemoteControlRequest = new AfterSalesTag(AfterSalesTagId.RemoteControlRequest, TransferType.Dictionary);
                PatchId = new AfterSalesTag(AfterSalesTagId.PatchId, TransferType.String);
                PushPatchRequest = new AfterSalesTag(AfterSalesTagId.PushPatchRequest, TransferType.Dictionary);
                PushPatchNotification = new AfterSalesTag(AfterSalesTagId.PushPatchNotification, TransferType.Dictionary);
                TerminalsStatus = new AfterSalesTag(AfterSalesTagId.TerminalsStatus, TransferType.List);
                // TerminalState is the only terminal field here that uses TransferType.Integer.
                // The other Integer tags in this method are PageIndex, PageSize and Size.
                TerminalState = new AfterSalesTag(AfterSalesTagId.TerminalState, TransferType.Integer);
                // TerminalStatusMessage is a Dictionary, so it is a structured value rather than a
                // text field, even though its name ends in "Message".
                TerminalStatusMessage = new AfterSalesTag(AfterSalesTagId.TerminalStatusMessage, TransferType.Dictionary);
                CheckPatchNameRequest = new AfterSalesTag(AfterSalesTagId.CheckPatchNameRequest, TransferType.Dictionary);
                FindPatchesRequest = new AfterSalesTag(AfterSalesTagId.FindPatchesRequest, TransferType.Dictionary);
                FindPatchesResult = new AfterSalesTag(AfterSalesTagId.FindPatchesResult, TransferType.Dictionary);
                Patches = new AfterSalesTag(AfterSalesTagId.Patches, TransferType.List);
                // CreateTime is the only tag in the set built with TransferType.DateTime.
                CreateTime = new AfterSalesTag(AfterSalesTagId.CreateTime, TransferType.DateTime);
                Patch = new AfterSalesTag(AfterSalesTagId.Patch, TransferType.Dictionary);
                // PageIndex and PageSize are both Integer tags, and FindPatchesRequest is a
                // Dictionary, so paging values are numbers inside a structured request.
                PageIndex = new AfterSalesTag(AfterSalesTagId.PageIndex, TransferType.Integer);
                PageSize = new AfterSalesTag(AfterSalesTagId.PageSize, TransferType.Integer);
                Keyword = new AfterSalesTag(AfterSalesTagId.Keyword, TransferType.String);
                SoftwareVersion = new AfterSalesTag(AfterSalesTagId.SoftwareVersion, TransferType.String);
                TerminalModel = new AfterSalesTag(AfterSalesTagId.TerminalModel, TransferType.String);
                Capability = new AfterSalesTag(AfterSalesTagId.Capability, TransferType.String);
                UpdateTerminalInfo = new AfterSalesTag(AfterSalesTagId.UpdateTerminalInfo, TransferType.Dictionary);
                TerminalNotFound = new AfterSalesTag(AfterSalesTagId.TerminalNotFound, TransferType.Dictionary);
                // Parameters is the only tag built with TransferType.Binary, so its value is raw
                // bytes rather than one of the typed forms used by every other tag.
                Parameters = new AfterSalesTag(AfterSalesTagId.Parameters, TransferType.Binary);
                FromTerminalNotification = new AfterSalesTag(AfterSalesTagId.FromTerminalNotification, TransferType.Dictionary);
                RemoteControlCompleteRequest = new AfterSalesTag(AfterSalesTagId.RemoteControlCompleteRequest, TransferType.Dictionary);
                FromTerminalRequest = new AfterSalesTag(AfterSalesTagId.FromTerminalRequest, TransferType.Dictionary);
                // Size is an Integer tag, the fourth and last Integer tag in this method after
                // TerminalState, PageIndex and PageSize.
                Size = new AfterSalesTag(AfterSalesTagId.Size, TransferType.Integer);
                FindUserInfoRequest = new AfterSalesTag(AfterSalesTagId.FindUserInfoRequest, TransferType.Dictionary);
                FindUserInfoResult = new AfterSalesTag(AfterSalesTagId.FindUserInfoResult, TransferType.Dictionary);

                // This flag is set last, after every assignment above, so it becomes true only
                // once every property holds a tag.
                _initialized = true;
            }
        }
    }

    /// <summary>
    /// A MessageTag built from an AfterSalesTagId, which keeps the base type's number and name
    /// consistent with the enum.
    /// </summary>
    internal class AfterSalesTag : MessageTag
    {
        /// <summary>
        /// The number comes from the enum's integer value, and the name comes from id.ToString(),
        /// which for a defined member is its identifier. For example, AfterSalesTagId.PatchName
        /// produces the name "PatchName". Renaming an enum member therefore changes the tag name
        /// passed to the base, even if the number stays the same.
        /// </summary>
        public AfterSalesTag(AfterSalesTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
