/*
 * Builds the message tags for terminal assignment. Each static property holds one MessageTag made
 * by AssignTerminalTag from an AssignTerminalTagId member and a TransferType. InitializeTags must
 * run before any property is read, because every property is null until then. It fills them all in
 * one pass and then sets a static flag, so later calls return at once. The setters are private and
 * only InitializeTags assigns them, so each tag object is shared by all callers for the life of
 * the process. The AssignTerminalTag subclass only turns the enum member into the numeric id and
 * the name that MessageTag takes.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per terminal assignment field and message; the id comes from AssignTerminalTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class AssignTerminalTags
    {
        /// <summary>
        /// Guards InitializeTags so the tags are built once. It turns true only after the last
        /// property is assigned, so a constructor that throws partway leaves it false and the next
        /// call rebuilds every tag.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// Each tag named as a request, result, notification or message is built with
        /// TransferType.Dictionary. The field tags use the type given in InitializeTags, for
        /// example String for TerminalName and DateTime for CreateTime.
        /// </summary>
        public static MessageTag FindTerminalByNameRequest { get; private set; }
        public static MessageTag FindTerminalByNameResult { get; private set; }
        public static MessageTag AddTerminalWithNewOrganizationRequest { get; private set; }
        public static MessageTag AddTerminalResult { get; private set; }
        public static MessageTag AssignUserTerminalByNameRequest { get; private set; }
        public static MessageTag DeleteUserTerminalRequest { get; private set; }
        public static MessageTag TerminalMessage { get; private set; }
        public static MessageTag FindOrganizationInfosRequest { get; private set; }
        public static MessageTag FindOrganizationInfosResult { get; private set; }
        public static MessageTag GetStorageURLRequest { get; private set; }
        public static MessageTag GetStorageURLResult { get; private set; }
        public static MessageTag ChangeTerminalCoverRequest { get; private set; }
        /// <summary>
        /// TerminalId, OrganizationId, Description and several others share names with properties
        /// of CommonTags and LiveVideoTags. Each class builds its own object from its own enum, so
        /// a tag from one class is not the same instance as the like-named tag of another.
        /// </summary>
        public static MessageTag TerminalId { get; private set; }
        public static MessageTag AccountId { get; private set; }
        public static MessageTag Description { get; private set; }
        public static MessageTag TerminalName { get; private set; }
        public static MessageTag TerminalPassword { get; private set; }
        public static MessageTag SerialNumber { get; private set; }
        public static MessageTag TerminalModel { get; private set; }
        public static MessageTag OrganizationId { get; private set; }
        /// <summary>
        /// CreateTime is the only DateTime tag in this class, and SupportLive, IsLive and IsAdd are
        /// its only Bool tags.
        /// </summary>
        public static MessageTag CreateTime { get; private set; }
        public static MessageTag SupportLive { get; private set; }
        public static MessageTag OrganizationName { get; private set; }
        public static MessageTag ProvinceName { get; private set; }
        public static MessageTag CityName { get; private set; }
        public static MessageTag FileToken { get; private set; }
        public static MessageTag ErrorMessage { get; private set; }
        public static MessageTag StorageURL { get; private set; }
        public static MessageTag OrganizationDescription { get; private set; }
        /// <summary>
        /// PasswordError is built with TransferType.Dictionary, the same type as the message tags,
        /// and not String like ErrorMessage.
        /// </summary>
        public static MessageTag PasswordError { get; private set; }
        public static MessageTag CreatorUserId { get; private set; }
        public static MessageTag AssignUserTerminalsNotification { get; private set; }
        /// <summary>
        /// Terminals and OrganizationInfos are the only two List tags in this class.
        /// </summary>
        public static MessageTag Terminals { get; private set; }
        public static MessageTag OrganizationInfos { get; private set; }
        public static MessageTag AddTerminalWithOrganizationIdRequest { get; private set; }
        public static MessageTag IsLive { get; private set; }
        public static MessageTag TerminalChangeNotification { get; private set; }
        public static MessageTag IsAdd { get; private set; }
        public static MessageTag DuplicatedOrganizationNameResult { get; private set; }
        public static MessageTag CountryName { get; private set; }
        public static MessageTag AssignUserTerminalByUniqueIdRequest { get; private set; }
        public static MessageTag UniqueId { get; private set; }

        /// <summary>
        /// Assigns every tag property in declaration order and does nothing once the flag is set. A
        /// second call leaves the existing objects in place, so references already handed out still
        /// point at the live tags.
        /// </summary>
        internal static void InitializeTags()
        {
            if (!_initialized)
            {
                // Each line passes an enum member and a transfer type. For example,
                // AssignTerminalTagId.TerminalName with TransferType.String yields a tag named
                // "TerminalName" whose id is that member's integer value.
                FindTerminalByNameRequest = new AssignTerminalTag(AssignTerminalTagId.FindTerminalByNameRequest, TransferType.Dictionary);
                FindTerminalByNameResult = new AssignTerminalTag(AssignTerminalTagId.FindTerminalByNameResult, TransferType.Dictionary);
                AddTerminalWithNewOrganizationRequest = new AssignTerminalTag(AssignTerminalTagId.AddTerminalWithNewOrganizationRequest, TransferType.Dictionary);
                AddTerminalResult = new AssignTerminalTag(AssignTerminalTagId.AddTerminalResult, TransferType.Dictionary);
                AssignUserTerminalByNameRequest = new AssignTerminalTag(AssignTerminalTagId.AssignUserTerminalByNameRequest, TransferType.Dictionary);
                DeleteUserTerminalRequest = new AssignTerminalTag(AssignTerminalTagId.DeleteUserTerminalRequest, TransferType.Dictionary);
                TerminalMessage = new AssignTerminalTag(AssignTerminalTagId.TerminalMessage, TransferType.Dictionary);
                FindOrganizationInfosRequest = new AssignTerminalTag(AssignTerminalTagId.FindOrganizationInfosRequest, TransferType.Dictionary);
                FindOrganizationInfosResult = new AssignTerminalTag(AssignTerminalTagId.FindOrganizationInfosResult, TransferType.Dictionary);
                GetStorageURLRequest = new AssignTerminalTag(AssignTerminalTagId.GetStorageURLRequest, TransferType.Dictionary);
                GetStorageURLResult = new AssignTerminalTag(AssignTerminalTagId.GetStorageURLResult, TransferType.Dictionary);
                ChangeTerminalCoverRequest = new AssignTerminalTag(AssignTerminalTagId.ChangeTerminalCoverRequest, TransferType.Dictionary);
                TerminalId = new AssignTerminalTag(AssignTerminalTagId.TerminalId, TransferType.String);
                AccountId = new AssignTerminalTag(AssignTerminalTagId.AccountId, TransferType.String);
                Description = new AssignTerminalTag(AssignTerminalTagId.Description, TransferType.String);
                TerminalName = new AssignTerminalTag(AssignTerminalTagId.TerminalName, TransferType.String);
                TerminalPassword = new AssignTerminalTag(AssignTerminalTagId.TerminalPassword, TransferType.String);
                SerialNumber = new AssignTerminalTag(AssignTerminalTagId.SerialNumber, TransferType.String);
                TerminalModel = new AssignTerminalTag(AssignTerminalTagId.TerminalModel, TransferType.String);
                OrganizationId = new AssignTerminalTag(AssignTerminalTagId.OrganizationId, TransferType.String);
                CreateTime = new AssignTerminalTag(AssignTerminalTagId.CreateTime, TransferType.DateTime);
                SupportLive = new AssignTerminalTag(AssignTerminalTagId.SupportLive, TransferType.Bool);
                OrganizationName = new AssignTerminalTag(AssignTerminalTagId.OrganizationName, TransferType.String);
                ProvinceName = new AssignTerminalTag(AssignTerminalTagId.ProvinceName, TransferType.String);
                CityName = new AssignTerminalTag(AssignTerminalTagId.CityName, TransferType.String);
                FileToken = new AssignTerminalTag(AssignTerminalTagId.FileToken, TransferType.String);
                ErrorMessage = new AssignTerminalTag(AssignTerminalTagId.ErrorMessage, TransferType.String);
                StorageURL = new AssignTerminalTag(AssignTerminalTagId.StorageURL, TransferType.String);
                OrganizationDescription = new AssignTerminalTag(AssignTerminalTagId.OrganizationDescription, TransferType.String);
                PasswordError = new AssignTerminalTag(AssignTerminalTagId.PasswordError, TransferType.Dictionary);
                CreatorUserId = new AssignTerminalTag(AssignTerminalTagId.CreatorUserId, TransferType.String);
                AssignUserTerminalsNotification = new AssignTerminalTag(AssignTerminalTagId.AssignUserTerminalsNotification, TransferType.Dictionary);
                Terminals = new AssignTerminalTag(AssignTerminalTagId.Terminals, TransferType.List);
                OrganizationInfos = new AssignTerminalTag(AssignTerminalTagId.OrganizationInfos, TransferType.List);
                AddTerminalWithOrganizationIdRequest = new AssignTerminalTag(AssignTerminalTagId.AddTerminalWithOrganizationIdRequest, TransferType.Dictionary);
                IsLive = new AssignTerminalTag(AssignTerminalTagId.IsLive, TransferType.Bool);
                TerminalChangeNotification = new AssignTerminalTag(AssignTerminalTagId.TerminalChangeNotification, TransferType.Dictionary);
                IsAdd = new AssignTerminalTag(AssignTerminalTagId.IsAdd, TransferType.Bool);
                DuplicatedOrganizationNameResult = new AssignTerminalTag(AssignTerminalTagId.DuplicatedOrganizationNameResult, TransferType.Dictionary);
                CountryName = new AssignTerminalTag(AssignTerminalTagId.CountryName, TransferType.String);
                AssignUserTerminalByUniqueIdRequest = new AssignTerminalTag(AssignTerminalTagId.AssignUserTerminalByUniqueIdRequest, TransferType.Dictionary);
                UniqueId = new AssignTerminalTag(AssignTerminalTagId.UniqueId, TransferType.String);

                // Set last, so the flag is true only when every property above holds a tag.
                _initialized = true;
            }
        }
    }

    /// <summary>
    /// Adapts AssignTerminalTagId to MessageTag, so the id and the name of a tag both come from one
    /// enum member and cannot drift apart.
    /// </summary>
    internal class AssignTerminalTag : MessageTag
    {
        /// <summary>
        /// Casts the enum to its integer value for the numeric id and uses ToString() for the name.
        /// Renaming an enum member therefore changes the name passed to MessageTag, while the id
        /// stays the same unless the member's value changes.
        /// </summary>
        public AssignTerminalTag(AssignTerminalTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
