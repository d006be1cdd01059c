/*
 * Builds the common MessageTag set. InitializeTags fills each static property once with a
 * CommonTag made from a CommonTagId member and a TransferType, and a static flag makes later calls
 * do nothing. Every property is null until that first call.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per common result field and message; the id comes from CommonTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class CommonTags
    {
        /// <summary>
        /// Turns true after the last tag is assigned, which lets InitializeTags be called more than
        /// once without replacing any tag.
        /// </summary>
        private static bool _initialized = false;

        public static MessageTag Description { get; private set; }
        /// <summary>
        /// OrganizationInfo and TerminalInfo are the Dictionary tags here, IsShared is the only
        /// Bool, and the rest are String.
        /// </summary>
        public static MessageTag OrganizationInfo { get; private set; }
        public static MessageTag OrganizationId { get; private set; }
        public static MessageTag OrganizationName { get; private set; }
        public static MessageTag OrganizationDescription { get; private set; }
        public static MessageTag TerminalInfo { get; private set; }
        public static MessageTag TerminalId { get; private set; }
        public static MessageTag TerminalName { get; private set; }
        public static MessageTag TerminalDescription { get; private set; }
        public static MessageTag IsShared { get; private set; }

        internal static void InitializeTags()
        {
            if (!_initialized)
            {
                Description = new CommonTag(CommonTagId.Description, TransferType.String);
                OrganizationInfo = new CommonTag(CommonTagId.OrganizationInfo, TransferType.Dictionary);
                OrganizationId = new CommonTag(CommonTagId.OrganizationId, TransferType.String);
                OrganizationName = new CommonTag(CommonTagId.OrganizationName, TransferType.String);
                OrganizationDescription = new CommonTag(CommonTagId.OrganizationDescription, TransferType.String);
                TerminalInfo = new CommonTag(CommonTagId.TerminalInfo, TransferType.Dictionary);
                TerminalId = new CommonTag(CommonTagId.TerminalId, TransferType.String);
                TerminalName = new CommonTag(CommonTagId.TerminalName, TransferType.String);
                TerminalDescription = new CommonTag(CommonTagId.TerminalDescription, TransferType.String);
                IsShared = new CommonTag(CommonTagId.IsShared, TransferType.Bool);

                _initialized = true;
            }
        }
    }

    internal class CommonTag : MessageTag
    {
        /// <summary>
        /// Uses the enum value as the integer id and the enum member's name as the tag name.
        /// </summary>
        public CommonTag(CommonTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
