/*
 * Builds the shared MessageTag objects for the administration messages named in AdminTagId. The
 * areas are admins, users, terminals, organizations and regions, shares, diagnosis packages and
 * items, storage servers, poster configuration and report history, features, user groups,
 * ownership changes, courses, countries, user records and visitors. Each property gets one
 * AdminTag made from an AdminTagId member and a TransferType that gives the kind of value it
 * carries. InitializeTags must run before any property is read, because all of them are null until
 * it does; after one complete run, the flag makes further calls return without replacing anything.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per administration field and message; the id comes from AdminTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class AdminTags
    {
        /// <summary>
        /// Written true only after the final assignment. A run that throws midway therefore leaves
        /// it false, and the whole set is rebuilt on the next call. While it is true,
        /// InitializeTags returns immediately and every reader keeps the same instances.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// ID is the only property here whose name differs from the AdminTagId member it is built
        /// from: it comes from AdminTagId.Id. Its tag name therefore comes from that member and not
        /// from the property name. The common fields after it are CreateTime (DateTime) and Name,
        /// Password, LastName, FirstName, Phone and Email (all String).
        /// </summary>
        public static MessageTag ID { get; private set; }
        public static MessageTag CreateTime { get; private set; }
        public static MessageTag Name { get; private set; }
        public static MessageTag Password { get; private set; }
        public static MessageTag LastName { get; private set; }
        public static MessageTag FirstName { get; private set; }
        public static MessageTag Phone { get; private set; }
        public static MessageTag Email { get; private set; }
        /// <summary>
        /// PageIndex, PageSize and TotalCount are Integer tags and Keyword is String. They are
        /// declared with the common fields rather than with any single request. The tag itself only
        /// fixes the kind, so any range or default for them is not set here.
        /// </summary>
        public static MessageTag PageIndex { get; private set; }
        public static MessageTag PageSize { get; private set; }
        public static MessageTag Keyword { get; private set; }
        public static MessageTag TotalCount { get; private set; }
        /// <summary>
        /// AdminInfo, NewAdmin, FindAdmin, FindAdmins, FindAdminsResult, RemoveAdmin, ModifyAdmin
        /// and ChangeAdminPassword are all Dictionary tags. AdminInfoes is the List tag for several
        /// AdminInfo records, and AdminType is an Integer.
        /// </summary>
        public static MessageTag AdminInfo { get; private set; }
        public static MessageTag NewAdmin { get; private set; }
        public static MessageTag FindAdmin { get; private set; }
        public static MessageTag FindAdmins { get; private set; }
        public static MessageTag FindAdminsResult { get; private set; }
        public static MessageTag RemoveAdmin { get; private set; }
        public static MessageTag ModifyAdmin { get; private set; }
        public static MessageTag ChangeAdminPassword { get; private set; }
        public static MessageTag AdminInfoes { get; private set; }
        public static MessageTag AdminType { get; private set; }
        /// <summary>
        /// The user tags split the same way: UserInfo and the user messages here are Dictionary,
        /// while UserInfoes and UserIds are List. DuplicatedRegistName is a Dictionary message
        /// rather than a String value. ModifyUser is declared further down among the terminal tags.
        /// </summary>
        public static MessageTag UserInfo { get; private set; }
        public static MessageTag UserInfoes { get; private set; }
        public static MessageTag UserIds { get; private set; }
        public static MessageTag NewUser { get; private set; }
        public static MessageTag RemoveUser { get; private set; }
        public static MessageTag FindUserInfo { get; private set; }
        public static MessageTag FindUserInfoResult { get; private set; }
        public static MessageTag FindUserInfoes { get; private set; }
        public static MessageTag FindUserInfoesResult { get; private set; }
        public static MessageTag ChangeUserPassword { get; private set; }
        public static MessageTag DuplicatedRegistName { get; private set; }
        /// <summary>
        /// In the terminal tags, TerminalIds and Terminals are List, and TerminalId and
        /// TerminalDescription are String. Every terminal request, terminal result and
        /// TerminalMessage is Dictionary. UserId is a String declared among them, next to
        /// AssignUserTerminalRequest.
        /// </summary>
        public static MessageTag TerminalIds { get; private set; }
        public static MessageTag TerminalId { get; private set; }
        public static MessageTag RemoveTerminalRequest { get; private set; }
        public static MessageTag TerminalDescription { get; private set; }
        public static MessageTag NewTerminalRequest { get; private set; }
        public static MessageTag NewTerminalResult { get; private set; }
        public static MessageTag AssignUserTerminalRequest { get; private set; }
        public static MessageTag UserId { get; private set; }
        public static MessageTag FindTerminalsByAdminRequest { get; private set; }
        public static MessageTag Terminals { get; private set; }
        public static MessageTag FindTerminalsByAdminResult { get; private set; }
        public static MessageTag TerminalMessage { get; private set; }
        public static MessageTag FindTerminalRequest { get; private set; }
        public static MessageTag FindTerminalResult { get; private set; }
        public static MessageTag ModifyTerminal { get; private set; }
        public static MessageTag ChangeTerminalPassword { get; private set; }
        public static MessageTag ModifyUser { get; private set; }
        public static MessageTag FindUserTerminalsResult { get; private set; }
        public static MessageTag FindAllTerminalsRequest { get; private set; }
        public static MessageTag FindAllTerminalsResult { get; private set; }
        /// <summary>
        /// This Application is a Dictionary record built from AdminTagId, while APITags.Application
        /// is a String built from APITagId. They are separate tags, so the class has to match the
        /// message. Applications, ApplicationIds and AdminIds are List, and ApplicationId and
        /// ApplyDescription are String.
        /// </summary>
        public static MessageTag ApplyDescription { get; private set; }
        public static MessageTag FindApplications { get; private set; }
        public static MessageTag Applications { get; private set; }
        public static MessageTag Application { get; private set; }
        public static MessageTag ApplicationIds { get; private set; }
        public static MessageTag ApplicationId { get; private set; }
        public static MessageTag FindUserTerminals { get; private set; }
        public static MessageTag FindUserApplications { get; private set; }
        public static MessageTag AssignUserApplicationsRequest { get; private set; }
        public static MessageTag AdminIds { get; private set; }
        /// <summary>
        /// In the organization and region tags, OrganizationIds, Organizations, Provinces and
        /// Cities are List. OrganizationId, ProvinceId and CityId are String. ProvinceMessage,
        /// CityMessage and Organization are Dictionary records, and the organization and region
        /// request and result tags are Dictionary as well.
        /// </summary>
        public static MessageTag FindOrganizations { get; private set; }
        public static MessageTag NewOrganization { get; private set; }
        public static MessageTag ModifyOrganization { get; private set; }
        public static MessageTag RemoveOrganization { get; private set; }
        public static MessageTag OrganizationId { get; private set; }
        public static MessageTag Organization { get; private set; }
        public static MessageTag OrganizationIds { get; private set; }
        public static MessageTag Organizations { get; private set; }
        public static MessageTag FindOrganizationsResult { get; private set; }
        public static MessageTag ProvinceMessage { get; private set; }
        public static MessageTag CityMessage { get; private set; }
        public static MessageTag FindProvinces { get; private set; }
        public static MessageTag FindCitiesByProvince { get; private set; }
        public static MessageTag Provinces { get; private set; }
        public static MessageTag Cities { get; private set; }
        public static MessageTag ProvinceId { get; private set; }
        public static MessageTag CityId { get; private set; }
        public static MessageTag NewOrganizationResult { get; private set; }
        public static MessageTag FindOrganization { get; private set; }
        public static MessageTag FindOrganizationResult { get; private set; }
        /// <summary>
        /// AccountName, SerialNumber, Model and OrganizationName are String fields. The FindAll
        /// request and result pairs, ChangeOrganizationCreateAdmin, the FindUserWithExtend pair and
        /// UserInfoWithExtend are all Dictionary.
        /// </summary>
        public static MessageTag AccountName { get; private set; }
        public static MessageTag SerialNumber { get; private set; }
        public static MessageTag Model { get; private set; }
        public static MessageTag FindAllOrganizationsRequest { get; private set; }
        public static MessageTag FindAllOrganizationsResult { get; private set; }
        public static MessageTag OrganizationName { get; private set; }
        public static MessageTag FindAllAdminsRequest { get; private set; }
        public static MessageTag FindAllAdminsResult { get; private set; }
        public static MessageTag ChangeOrganizationCreateAdmin { get; private set; }
        public static MessageTag FindUserWithExtendRequest { get; private set; }
        public static MessageTag FindUserWithExtendResult { get; private set; }
        public static MessageTag UserInfoWithExtend { get; private set; }
        /// <summary>
        /// SupportLive and IsFindActiveUser are Bool tags. DuplicatedNameType is an Integer.
        /// DuplicatedNameResult and DuplicatedPhoneNumber are Dictionary messages, so a duplicate
        /// phone number is reported as a message rather than as a flag.
        /// </summary>
        public static MessageTag SupportLive { get; private set; }
        public static MessageTag IsFindActiveUser { get; private set; }
        public static MessageTag DuplicatedNameResult { get; private set; }
        public static MessageTag DuplicatedNameType { get; private set; }
        public static MessageTag DuplicatedPhoneNumber { get; private set; }
        /// <summary>
        /// In the share-mapping tags, AdminShareMapping is the Dictionary record and
        /// AdminShareMappings and AdminShareMappingIds are the List tags. ShareAdminId,
        /// ReceiveAdminId, ShareAdminName and ReceiveAdminName are String. The find, new and remove
        /// mapping messages are Dictionary.
        /// </summary>
        public static MessageTag AdminShareMapping { get; private set; }
        public static MessageTag ShareAdminId { get; private set; }
        public static MessageTag ReceiveAdminId { get; private set; }
        public static MessageTag ShareAdminName { get; private set; }
        public static MessageTag ReceiveAdminName { get; private set; }
        public static MessageTag AdminShareMappings { get; private set; }
        public static MessageTag FindAdminShareMappingsRequest { get; private set; }
        public static MessageTag FindAdminShareMappingsResult { get; private set; }
        public static MessageTag NewAdminShareMapping { get; private set; }
        public static MessageTag RemoveAdminShareMappings { get; private set; }
        public static MessageTag AdminShareMappingIds { get; private set; }
        /// <summary>
        /// The AdminShare tags follow the same pattern as the mapping tags. AdminShare is a
        /// Dictionary record, AdminShares and AdminShareIds are List, and AdminShareId is String.
        /// FindAdminSharesRequest, its result, FindAdminShare, its result, NewAdminShare,
        /// ModifyAdminShare and RemoveAdminShares are all Dictionary.
        /// </summary>
        public static MessageTag FindAdminSharesRequest { get; private set; }
        public static MessageTag AdminShare { get; private set; }
        public static MessageTag AdminShares { get; private set; }
        public static MessageTag FindAdminSharesResult { get; private set; }
        public static MessageTag NewAdminShare { get; private set; }
        public static MessageTag ModifyAdminShare { get; private set; }
        public static MessageTag RemoveAdminShares { get; private set; }
        public static MessageTag AdminShareIds { get; private set; }
        public static MessageTag AdminShareId { get; private set; }
        public static MessageTag FindAdminShare { get; private set; }
        public static MessageTag FindAdminShareResult { get; private set; }
        /// <summary>
        /// UserType and UserPermission are Integer tags and AdminId is String. Any meaning of their
        /// integer values is not defined here.
        /// </summary>
        public static MessageTag UserType { get; private set; }
        public static MessageTag UserPermission { get; private set; }
        public static MessageTag AdminId { get; private set; }
        /// <summary>
        /// Diagnosis packages and items each have a Dictionary record, a List of records, a List of
        /// ids, a String id, and Dictionary new, modify, remove and find messages. The Success and
        /// Result tags, ChangeDiagnosisPackageCreateAdmin, ChangeDiagnosisItemCreateAdmin and
        /// ModifyOrganizationPackages are Dictionary as well.
        /// </summary>
        public static MessageTag NewDiagnosisPackage { get; private set; }
        public static MessageTag ModifyDiagnosisPackage { get; private set; }
        public static MessageTag RemoveDiagnosisPackages { get; private set; }
        public static MessageTag DiagnosisPackage { get; private set; }
        public static MessageTag DiagnosisPackages { get; private set; }
        public static MessageTag DiagnosisPackageIds { get; private set; }
        public static MessageTag DiagnosisPackageId { get; private set; }
        public static MessageTag FindDiagnosisPackages { get; private set; }
        public static MessageTag FindDiagnosisPackage { get; private set; }
        public static MessageTag FindDiagnosisItems { get; private set; }
        public static MessageTag FindDiagnosisItem { get; private set; }
        public static MessageTag NewDiagnosisItem { get; private set; }
        public static MessageTag ModifyDiagnosisItem { get; private set; }
        public static MessageTag RemoveDiagnosisItems { get; private set; }
        public static MessageTag DiagnosisItem { get; private set; }
        public static MessageTag DiagnosisItems { get; private set; }
        public static MessageTag DiagnosisItemIds { get; private set; }
        public static MessageTag DiagnosisItemId { get; private set; }
        public static MessageTag FindDiagnosisItemSuccess { get; private set; }
        public static MessageTag FindDiagnosisItemsSuccess { get; private set; }
        public static MessageTag FindDiagnosisPackagesSuccess { get; private set; }
        public static MessageTag NewDiagnosisPackageResult { get; private set; }
        public static MessageTag NewDiagnosisItemResult { get; private set; }
        public static MessageTag ChangeDiagnosisPackageCreateAdmin { get; private set; }
        public static MessageTag ChangeDiagnosisItemCreateAdmin { get; private set; }
        public static MessageTag ModifyOrganizationPackages { get; private set; }
        /// <summary>
        /// FindAdminReceivesRequest and FindAdminReceivesResult are Dictionary messages and
        /// AdminReceives is a List. IsShare is a Bool flag.
        /// </summary>
        public static MessageTag FindAdminReceivesRequest { get; private set; }
        public static MessageTag AdminReceives { get; private set; }
        public static MessageTag FindAdminReceivesResult { get; private set; }
        public static MessageTag IsShare { get; private set; }
        /// <summary>
        /// A storage server's address and port are separate fields of different kinds:
        /// StorageServerAddress is String and StorageServerPort is Integer. StorageServers and
        /// StorageServerIds are List. StorageServer and every storage-server request and result are
        /// Dictionary.
        /// </summary>
        public static MessageTag FindStorageServer { get; private set; }
        public static MessageTag FindStorageServerResult { get; private set; }
        public static MessageTag StorageServer { get; private set; }
        public static MessageTag FindStorageServers { get; private set; }
        public static MessageTag FindStorageServersResult { get; private set; }
        public static MessageTag StorageServers { get; private set; }
        public static MessageTag ModifyStorageServer { get; private set; }
        public static MessageTag NewStorageServer { get; private set; }
        public static MessageTag StorageServerAddress { get; private set; }
        public static MessageTag StorageServerPort { get; private set; }
        public static MessageTag RemoveStorageServers { get; private set; }
        public static MessageTag StorageServerIds { get; private set; }
        public static MessageTag NewStorageServerResult { get; private set; }
        /// <summary>
        /// PatientInfo and AdminShareTerminalRecord are Dictionary records. IdentityCardId, ExamId
        /// and AccessionNumber are String, and ShareRecords is a List. ExamId here is built from
        /// AdminTagId and is a separate tag from APITags.ExamId, although both are String. The
        /// share-record, assign-record and ChangeUserCreateAdmin messages are Dictionary.
        /// </summary>
        public static MessageTag PatientInfo { get; private set; }
        public static MessageTag IdentityCardId { get; private set; }
        public static MessageTag AdminShareTerminalRecord { get; private set; }
        public static MessageTag ExamId { get; private set; }
        public static MessageTag AccessionNumber { get; private set; }
        public static MessageTag FindShareRecords { get; private set; }
        public static MessageTag FindShareRecordsSuccess { get; private set; }
        public static MessageTag ShareRecords { get; private set; }
        public static MessageTag FindRecordsByReceiveAdmin { get; private set; }
        public static MessageTag NewShareRecord { get; private set; }
        public static MessageTag FindAssignedTerminalRecords { get; private set; }
        public static MessageTag FindAssignedRecordsSuccess { get; private set; }
        public static MessageTag NewAssignRecord { get; private set; }
        public static MessageTag ChangeUserCreateAdmin { get; private set; }
        public static MessageTag NickName { get; private set; }
        public static MessageTag FindExpertUserInfo { get; private set; }
        public static MessageTag FindExpertUserInfoResult { get; private set; }
        public static MessageTag ExpertUserInfo { get; private set; }
        public static MessageTag LorvizoUser { get; private set; }
        public static MessageTag MaxWorkOrderNumber { get; private set; }
        public static MessageTag NewAssignTerminal { get; private set; }
        public static MessageTag FindPosterConfigs { get; private set; }
        public static MessageTag FindPosterConfigsResult { get; private set; }
        public static MessageTag FindPosterConfig { get; private set; }
        public static MessageTag FindPosterConfigResult { get; private set; }
        public static MessageTag NewPosterConfig { get; private set; }
        public static MessageTag DeletePosterConfig { get; private set; }
        public static MessageTag ModifyPosterConfig { get; private set; }
        public static MessageTag PosterConfig { get; private set; }
        public static MessageTag PosterConfigs { get; private set; }
        public static MessageTag AssignTerminalsToPosterConfig { get; private set; }
        public static MessageTag ServiceUrl { get; private set; }
        public static MessageTag PosterTimeOut { get; private set; }
        public static MessageTag PosterWebInterfaceType { get; private set; }
        public static MessageTag PosterConfigIds { get; private set; }
        public static MessageTag TemplateName { get; private set; }
        public static MessageTag FindPosterReportInfoes { get; private set; }
        public static MessageTag FindPosterReportInfo { get; private set; }
        public static MessageTag FindPosterReportInfoResult { get; private set; }
        public static MessageTag StartDate { get; private set; }
        public static MessageTag EndDate { get; private set; }
        public static MessageTag PosterReportInfo { get; private set; }
        public static MessageTag PatientId { get; private set; }
        public static MessageTag PosterReportInfoes { get; private set; }
        public static MessageTag PatientFirstName { get; private set; }
        public static MessageTag PatientLastName { get; private set; }
        public static MessageTag ReportPosterState { get; private set; }
        public static MessageTag PosterHistoyIds { get; private set; }
        public static MessageTag ResendReports { get; private set; }
        public static MessageTag RemoveReportHistories { get; private set; }
        public static MessageTag PosterHistoyId { get; private set; }
        public static MessageTag ReportCreateTime { get; private set; }
        public static MessageTag AssignedToUser { get; private set; }
        public static MessageTag ModifyResendPosterHistory { get; private set; }
        public static MessageTag FindFeatureInfoes { get; private set; }
        public static MessageTag FindFeatureInfoesResult { get; private set; }
        public static MessageTag FeatureInfoes { get; private set; }
        public static MessageTag IsDefault { get; private set; }
        public static MessageTag FeatureInfo { get; private set; }
        public static MessageTag NewFeatureRequest { get; private set; }
        public static MessageTag ModifyFeatureRequest { get; private set; }
        public static MessageTag RemoveFeatureRequest { get; private set; }
        public static MessageTag FeatureIds { get; private set; }
        public static MessageTag FindFeatureInfoRequest { get; private set; }
        public static MessageTag FindFeatureInfoResult { get; private set; }
        public static MessageTag UserNames { get; private set; }
        public static MessageTag UserGroupInfo { get; private set; }
        public static MessageTag NewUserGroupRequest { get; private set; }
        public static MessageTag ModifyUserGroupRequest { get; private set; }
        public static MessageTag RemoveUserGroupRequest { get; private set; }
        public static MessageTag FindUserGroupRequest { get; private set; }
        public static MessageTag FindUserGroupsRequest { get; private set; }
        public static MessageTag FindUserGroupResult { get; private set; }
        public static MessageTag FindUserGroupsResult { get; private set; }
        public static MessageTag UserGroupInfoes { get; private set; }
        public static MessageTag UserGroupIds { get; private set; }
        public static MessageTag FindAdminFeaturesRequest { get; private set; }
        public static MessageTag FindAdminFeaturesResult { get; private set; }
        public static MessageTag ChangeUserOwnersRequest { get; private set; }
        public static MessageTag ChangeOrganizationOwnersRequest { get; private set; }
        public static MessageTag ChangeTerminalOwnersRequest { get; private set; }
        public static MessageTag ChangeDiagnosisPackageOwnersRequest { get; private set; }
        public static MessageTag ChangeDiagnosisItemOwnersRequest { get; private set; }
        public static MessageTag ChangeUserGroupOwnersRequest { get; private set; }
        public static MessageTag FindUserOwnersRequest { get; private set; }
        public static MessageTag FindUserOwnersResult { get; private set; }
        public static MessageTag FindOrganizationOwnersRequest { get; private set; }
        public static MessageTag FindTerminalOwnersRequest { get; private set; }
        public static MessageTag OwnerInfo { get; private set; }
        public static MessageTag OwnerInfoes { get; private set; }
        public static MessageTag FindDiagnosisPackageOwnersRequest { get; private set; }
        public static MessageTag FindDiagnosisItemOwnersRequest { get; private set; }
        public static MessageTag FindUserGroupOwnersRequest { get; private set; }
        public static MessageTag ModifyUserGroupUsersRequest { get; private set; }
        public static MessageTag UserGroupId { get; private set; }
        public static MessageTag FindAllUserGroupsRequest { get; private set; }
        public static MessageTag FindAllUserGroupsResult { get; private set; }
        public static MessageTag FindGroupsByUserRequest { get; private set; }
        public static MessageTag FindAllUsersRequest { get; private set; }
        public static MessageTag FindAllUsersResult { get; private set; }
        public static MessageTag FindGroupUsersRequest { get; private set; }
        public static MessageTag FindGroupUsersResult { get; private set; }
        public static MessageTag ChangeGroupUsersRequest { get; private set; }
        public static MessageTag AssignToAllUsers { get; private set; }
        public static MessageTag AdminTeacherMessage { get; private set; }
        public static MessageTag AdminCourseMessage { get; private set; }
        public static MessageTag CourseId { get; private set; }
        public static MessageTag Information { get; private set; }
        public static MessageTag Price { get; private set; }
        public static MessageTag State { get; private set; }
        public static MessageTag StarTime { get; private set; }
        public static MessageTag Duration { get; private set; }
        public static MessageTag Deadline { get; private set; }
        public static MessageTag ApplyState { get; private set; }
        public static MessageTag TeacherId { get; private set; }
        public static MessageTag TeacherName { get; private set; }
        public static MessageTag Introduction { get; private set; }
        public static MessageTag SmallAvatar { get; private set; }
        public static MessageTag CourseIds { get; private set; }
        public static MessageTag Courses { get; private set; }
        public static MessageTag Poster { get; private set; }
        public static MessageTag AdminApplyCourseRequest { get; private set; }
        public static MessageTag AdminApplyCourseSuccess { get; private set; }
        public static MessageTag AdminChangeApplyStateRequest { get; private set; }
        public static MessageTag AdminChangeCourseInfoRequest { get; private set; }
        public static MessageTag AdminDeleteCourseRequest { get; private set; }
        public static MessageTag AdminFindCoursesRequest { get; private set; }
        public static MessageTag AdminGetCoursesSuccess { get; private set; }
        public static MessageTag AdminChangeCourseOwnersRequest { get; private set; }
        public static MessageTag AssignFeatureToAllUsersRequest { get; private set; }
        public static MessageTag FindFeatureUsersRequest { get; private set; }
        public static MessageTag FindFeatureUsersResult { get; private set; }
        public static MessageTag FeatureSource { get; private set; }
        public static MessageTag AdminFindCourse { get; private set; }
        public static MessageTag AdminFindCourseResult { get; private set; }
        public static MessageTag FindCourseOwnersRequest { get; private set; }
        public static MessageTag GetStorageServer { get; private set; }
        public static MessageTag GetStorageServerResult { get; private set; }
        public static MessageTag StorageServerUrl { get; private set; }
        public static MessageTag FindAllCountries { get; private set; }
        public static MessageTag FindAllCountriesResult { get; private set; }
        public static MessageTag CountryMessage { get; private set; }
        public static MessageTag Countries { get; private set; }
        public static MessageTag FindCitiesByCountry { get; private set; }
        public static MessageTag FindCitiesByCountryResult { get; private set; }
        public static MessageTag CountryId { get; private set; }
        public static MessageTag FindUserRecords { get; private set; }
        public static MessageTag FindUserRecordsResult { get; private set; }
        public static MessageTag UserRecord { get; private set; }
        public static MessageTag TerminalRecordId { get; private set; }
        public static MessageTag UserRecords { get; private set; }
        public static MessageTag ExccedMaxLimit { get; private set; }
        public static MessageTag MaxLimitValue { get; private set; }
        public static MessageTag ReportContent { get; private set; }
        public static MessageTag GetReportStorageServer { get; private set; }
        public static MessageTag GetReportStorageServerResult { get; private set; }
        public static MessageTag AddVisitorsRequest { get; private set; }
        public static MessageTag AssignTerminalsToVistorsRequest { get; private set; }
        public static MessageTag AssignCoursesToVistorsRequest { get; private set; }
        public static MessageTag VistorName { get; private set; }
        public static MessageTag FriendCount { get; private set; }
        public static MessageTag FindVisitorInfosRequest { get; private set; }
        public static MessageTag FindAllVisitorInfoRequest { get; private set; }
        public static MessageTag FindAvailableCoursesRequest { get; private set; }

        /// <summary>
        /// Assigns every property from its AdminTagId member in declaration order, then sets the
        /// flag. A new tag needs a member in AdminTagId, a property above and a line here; leaving
        /// out the line keeps the property null even after this call.
        /// </summary>
        internal static void InitializeTags()
        {
            if (!_initialized)
            {
                // ID is paired with AdminTagId.Id, so the tag name is taken from that member
                // rather than from "ID". Every other line in this method uses the member with the
                // same name as its property.
                ID = new AdminTag(AdminTagId.Id, TransferType.String);
                // Worked example: AdminTag(AdminTagId.CreateTime, TransferType.DateTime) yields a
                // tag named "CreateTime". Its id is that member's integer value and its kind is
                // DateTime.
                CreateTime = new AdminTag(AdminTagId.CreateTime, TransferType.DateTime);
                Name = new AdminTag(AdminTagId.Name, TransferType.String);
                Password = new AdminTag(AdminTagId.Password, TransferType.String);
                LastName = new AdminTag(AdminTagId.LastName, TransferType.String);
                FirstName = new AdminTag(AdminTagId.FirstName, TransferType.String);
                Phone = new AdminTag(AdminTagId.Phone, TransferType.String);
                Email = new AdminTag(AdminTagId.Email, TransferType.String);
                // PageIndex, PageSize and TotalCount are built as Integer.
                PageIndex = new AdminTag(AdminTagId.PageIndex, TransferType.Integer);
                PageSize = new AdminTag(AdminTagId.PageSize, TransferType.Integer);
                Keyword = new AdminTag(AdminTagId.Keyword, TransferType.String);
                TotalCount = new AdminTag(AdminTagId.TotalCount, TransferType.Integer);
                // Each line creates a new AdminTag. Because the flag keeps these lines from
                // running twice after a complete run, a tag's instance stays the same once it has
                // been read.
                AdminInfo = new AdminTag(AdminTagId.AdminInfo, TransferType.Dictionary);
                NewAdmin = new AdminTag(AdminTagId.NewAdmin, TransferType.Dictionary);
                FindAdmin = new AdminTag(AdminTagId.FindAdmin, TransferType.Dictionary);
                FindAdmins = new AdminTag(AdminTagId.FindAdmins, TransferType.Dictionary);
                FindAdminsResult = new AdminTag(AdminTagId.FindAdminsResult, TransferType.Dictionary);
                RemoveAdmin = new AdminTag(AdminTagId.RemoveAdmin, TransferType.Dictionary);
                ModifyAdmin = new AdminTag(AdminTagId.ModifyAdmin, TransferType.Dictionary);
                ChangeAdminPassword = new AdminTag(AdminTagId.ChangeAdminPassword, TransferType.Dictionary);
                AdminInfoes = new AdminTag(AdminTagId.AdminInfoes, TransferType.List);
                AdminType = new AdminTag(AdminTagId.AdminType, TransferType.Integer);
                UserInfo = new AdminTag(AdminTagId.UserInfo, TransferType.Dictionary);
                UserInfoes = new AdminTag(AdminTagId.UserInfoes, TransferType.List);
                UserIds = new AdminTag(AdminTagId.UserIds, TransferType.List);
                NewUser = new AdminTag(AdminTagId.NewUser, TransferType.Dictionary);
                RemoveUser = new AdminTag(AdminTagId.RemoveUser, TransferType.Dictionary);
                FindUserInfo = new AdminTag(AdminTagId.FindUserInfo, TransferType.Dictionary);
                FindUserInfoResult = new AdminTag(AdminTagId.FindUserInfoResult, TransferType.Dictionary);
                FindUserInfoes = new AdminTag(AdminTagId.FindUserInfoes, TransferType.Dictionary);
                FindUserInfoesResult = new AdminTag(AdminTagId.FindUserInfoesResult, TransferType.Dictionary);
                ChangeUserPassword = new AdminTag(AdminTagId.ChangeUserPassword, TransferType.Dictionary);
                DuplicatedRegistName = new AdminTag(AdminTagId.DuplicatedRegistName, TransferType.Dictionary);
                TerminalIds = new AdminTag(AdminTagId.TerminalIds, TransferType.List);
                TerminalId = new AdminTag(AdminTagId.TerminalId, TransferType.String);
                RemoveTerminalRequest = new AdminTag(AdminTagId.RemoveTerminalRequest, TransferType.Dictionary);
                TerminalDescription = new AdminTag(AdminTagId.TerminalDescription, TransferType.String);
                NewTerminalRequest = new AdminTag(AdminTagId.NewTerminalRequest, TransferType.Dictionary);
                NewTerminalResult = new AdminTag(AdminTagId.NewTerminalResult, TransferType.Dictionary);
                AssignUserTerminalRequest = new AdminTag(AdminTagId.AssignUserTerminalRequest, TransferType.Dictionary);
                UserId = new AdminTag(AdminTagId.UserId, TransferType.String);
                FindTerminalsByAdminRequest = new AdminTag(AdminTagId.FindTerminalsByAdminRequest, TransferType.Dictionary);
                Terminals = new AdminTag(AdminTagId.Terminals, TransferType.List);
                FindTerminalsByAdminResult = new AdminTag(AdminTagId.FindTerminalsByAdminResult, TransferType.Dictionary);
                TerminalMessage = new AdminTag(AdminTagId.TerminalMessage, TransferType.Dictionary);
                FindTerminalRequest = new AdminTag(AdminTagId.FindTerminalRequest, TransferType.Dictionary);
                FindTerminalResult = new AdminTag(AdminTagId.FindTerminalResult, TransferType.Dictionary);
                ModifyTerminal = new AdminTag(AdminTagId.ModifyTerminal, TransferType.Dictionary);
                ChangeTerminalPassword = new AdminTag(AdminTagId.ChangeTerminalPassword, TransferType.Dictionary);
                ModifyUser = new AdminTag(AdminTagId.ModifyUser, TransferType.Dictionary);
                FindUserTerminalsResult = new AdminTag(AdminTagId.FindUserTerminalsResult, TransferType.Dictionary);
                FindAllTerminalsRequest = new AdminTag(AdminTagId.FindAllTerminalsRequest, TransferType.Dictionary);
                FindAllTerminalsResult = new AdminTag(AdminTagId.FindAllTerminalsResult, TransferType.Dictionary);
                ApplyDescription = new AdminTag(AdminTagId.ApplyDescription, TransferType.String);
                FindApplications = new AdminTag(AdminTagId.FindApplications, TransferType.Dictionary);
                Applications = new AdminTag(AdminTagId.Applications, TransferType.List);
                Application = new AdminTag(AdminTagId.Application, TransferType.Dictionary);
                ApplicationIds = new AdminTag(AdminTagId.ApplicationIds, TransferType.List);
                ApplicationId = new AdminTag(AdminTagId.ApplicationId, TransferType.String);
                FindUserTerminals = new AdminTag(AdminTagId.FindUserTerminals, TransferType.Dictionary);
                FindUserApplications = new AdminTag(AdminTagId.FindUserApplications, TransferType.Dictionary);
                AssignUserApplicationsRequest = new AdminTag(AdminTagId.AssignUserApplicationsRequest, TransferType.Dictionary);
                AdminIds = new AdminTag(AdminTagId.AdminIds, TransferType.List);
                FindOrganizations = new AdminTag(AdminTagId.FindOrganizations, TransferType.Dictionary);
                NewOrganization = new AdminTag(AdminTagId.NewOrganization, TransferType.Dictionary);
                ModifyOrganization = new AdminTag(AdminTagId.ModifyOrganization, TransferType.Dictionary);
                RemoveOrganization = new AdminTag(AdminTagId.RemoveOrganization, TransferType.Dictionary);
                OrganizationId = new AdminTag(AdminTagId.OrganizationId, TransferType.String);
                Organization = new AdminTag(AdminTagId.Organization, TransferType.Dictionary);
                OrganizationIds = new AdminTag(AdminTagId.OrganizationIds, TransferType.List);
                Organizations = new AdminTag(AdminTagId.Organizations, TransferType.List);
                FindOrganizationsResult = new AdminTag(AdminTagId.FindOrganizationsResult, TransferType.Dictionary);
                ProvinceMessage = new AdminTag(AdminTagId.ProvinceMessage, TransferType.Dictionary);
                CityMessage = new AdminTag(AdminTagId.CityMessage, TransferType.Dictionary);
                FindProvinces = new AdminTag(AdminTagId.FindProvinces, TransferType.Dictionary);
                FindCitiesByProvince = new AdminTag(AdminTagId.FindCitiesByProvince, TransferType.Dictionary);
                Provinces = new AdminTag(AdminTagId.Provinces, TransferType.List);
                Cities = new AdminTag(AdminTagId.Cities, TransferType.List);
                ProvinceId = new AdminTag(AdminTagId.ProvinceId, TransferType.String);
                CityId = new AdminTag(AdminTagId.CityId, TransferType.String);
                NewOrganizationResult = new AdminTag(AdminTagId.NewOrganizationResult, TransferType.Dictionary);
                FindOrganization = new AdminTag(AdminTagId.FindOrganization, TransferType.Dictionary);
                FindOrganizationResult = new AdminTag(AdminTagId.FindOrganizationResult, TransferType.Dictionary);
                AccountName = new AdminTag(AdminTagId.AccountName, TransferType.String);
                SerialNumber = new AdminTag(AdminTagId.SerialNumber, TransferType.String);
                Model = new AdminTag(AdminTagId.Model, TransferType.String);
                FindAllOrganizationsRequest = new AdminTag(AdminTagId.FindAllOrganizationsRequest, TransferType.Dictionary);
                FindAllOrganizationsResult = new AdminTag(AdminTagId.FindAllOrganizationsResult, TransferType.Dictionary);
                OrganizationName = new AdminTag(AdminTagId.OrganizationName, TransferType.String);
                FindAllAdminsRequest = new AdminTag(AdminTagId.FindAllAdminsRequest, TransferType.Dictionary);
                FindAllAdminsResult = new AdminTag(AdminTagId.FindAllAdminsResult, TransferType.Dictionary);
                ChangeOrganizationCreateAdmin = new AdminTag(AdminTagId.ChangeOrganizationCreateAdmin, TransferType.Dictionary);
                FindUserWithExtendRequest = new AdminTag(AdminTagId.FindUserWithExtendRequest, TransferType.Dictionary);
                FindUserWithExtendResult = new AdminTag(AdminTagId.FindUserWithExtendResult, TransferType.Dictionary);
                UserInfoWithExtend = new AdminTag(AdminTagId.UserInfoWithExtend, TransferType.Dictionary);
                SupportLive = new AdminTag(AdminTagId.SupportLive, TransferType.Bool);
                IsFindActiveUser = new AdminTag(AdminTagId.IsFindActiveUser, TransferType.Bool);
                DuplicatedNameResult = new AdminTag(AdminTagId.DuplicatedNameResult, TransferType.Dictionary);
                DuplicatedNameType = new AdminTag(AdminTagId.DuplicatedNameType, TransferType.Integer);
                DuplicatedPhoneNumber = new AdminTag(AdminTagId.DuplicatedPhoneNumber, TransferType.Dictionary);
                AdminShareMapping = new AdminTag(AdminTagId.AdminShareMapping, TransferType.Dictionary);
                ShareAdminId = new AdminTag(AdminTagId.ShareAdminId, TransferType.String);
                ReceiveAdminId = new AdminTag(AdminTagId.ReceiveAdminId, TransferType.String);
                ShareAdminName = new AdminTag(AdminTagId.ShareAdminName, TransferType.String);
                ReceiveAdminName = new AdminTag(AdminTagId.ReceiveAdminName, TransferType.String);
                AdminShareMappings = new AdminTag(AdminTagId.AdminShareMappings, TransferType.List);
                FindAdminShareMappingsRequest = new AdminTag(AdminTagId.FindAdminShareMappingsRequest, TransferType.Dictionary);
                FindAdminShareMappingsResult = new AdminTag(AdminTagId.FindAdminShareMappingsResult, TransferType.Dictionary);
                NewAdminShareMapping = new AdminTag(AdminTagId.NewAdminShareMapping, TransferType.Dictionary);
                RemoveAdminShareMappings = new AdminTag(AdminTagId.RemoveAdminShareMappings, TransferType.Dictionary);
                AdminShareMappingIds = new AdminTag(AdminTagId.AdminShareMappingIds, TransferType.List);
                FindAdminSharesRequest = new AdminTag(AdminTagId.FindAdminSharesRequest, TransferType.Dictionary);
                AdminShare = new AdminTag(AdminTagId.AdminShare, TransferType.Dictionary);
                AdminShares = new AdminTag(AdminTagId.AdminShares, TransferType.List);
                FindAdminSharesResult = new AdminTag(AdminTagId.FindAdminSharesResult, TransferType.Dictionary);
                NewAdminShare = new AdminTag(AdminTagId.NewAdminShare, TransferType.Dictionary);
                ModifyAdminShare = new AdminTag(AdminTagId.ModifyAdminShare, TransferType.Dictionary);
                RemoveAdminShares = new AdminTag(AdminTagId.RemoveAdminShares, TransferType.Dictionary);
                AdminShareIds = new AdminTag(AdminTagId.AdminShareIds, TransferType.List);
                AdminShareId = new AdminTag(AdminTagId.AdminShareId, TransferType.String);
                FindAdminShare = new AdminTag(AdminTagId.FindAdminShare, TransferType.Dictionary);
                FindAdminShareResult = new AdminTag(AdminTagId.FindAdminShareResult, TransferType.Dictionary);
                UserType = new AdminTag(AdminTagId.UserType, TransferType.Integer);
                UserPermission = new AdminTag(AdminTagId.UserPermission, TransferType.Integer);
                AdminId = new AdminTag(AdminTagId.AdminId, TransferType.String);
                NewDiagnosisPackage = new AdminTag(AdminTagId.NewDiagnosisPackage, TransferType.Dictionary);
                ModifyDiagnosisPackage = new AdminTag(AdminTagId.ModifyDiagnosisPackage, TransferType.Dictionary);
                RemoveDiagnosisPackages = new AdminTag(AdminTagId.RemoveDiagnosisPackages, TransferType.Dictionary);
                DiagnosisPackage = new AdminTag(AdminTagId.DiagnosisPackage, TransferType.Dictionary);
                DiagnosisPackages = new AdminTag(AdminTagId.DiagnosisPackages, TransferType.List);
                DiagnosisPackageIds = new AdminTag(AdminTagId.DiagnosisPackageIds, TransferType.List);
                DiagnosisPackageId = new AdminTag(AdminTagId.DiagnosisPackageId, TransferType.String);
                FindDiagnosisPackages = new AdminTag(AdminTagId.FindDiagnosisPackages, TransferType.Dictionary);
                FindDiagnosisPackage = new AdminTag(AdminTagId.FindDiagnosisPackage, TransferType.Dictionary);
                FindDiagnosisItems = new AdminTag(AdminTagId.FindDiagnosisItems, TransferType.Dictionary);
                FindDiagnosisItem = new AdminTag(AdminTagId.FindDiagnosisItem, TransferType.Dictionary);
                NewDiagnosisItem = new AdminTag(AdminTagId.NewDiagnosisItem, TransferType.Dictionary);
                ModifyDiagnosisItem = new AdminTag(AdminTagId.ModifyDiagnosisItem, TransferType.Dictionary);
                RemoveDiagnosisItems = new AdminTag(AdminTagId.RemoveDiagnosisItems, TransferType.Dictionary);
                DiagnosisItem = new AdminTag(AdminTagId.DiagnosisItem, TransferType.Dictionary);
                DiagnosisItems = new AdminTag(AdminTagId.DiagnosisItems, TransferType.List);
                DiagnosisItemIds = new AdminTag(AdminTagId.DiagnosisItemIds, TransferType.List);
                DiagnosisItemId = new AdminTag(AdminTagId.DiagnosisItemId, TransferType.String);
                FindDiagnosisItemSuccess = new AdminTag(AdminTagId.FindDiagnosisItemSuccess, TransferType.Dictionary);
                FindDiagnosisItemsSuccess = new AdminTag(AdminTagId.FindDiagnosisItemsSuccess, TransferType.Dictionary);
                FindDiagnosisPackagesSuccess = new AdminTag(AdminTagId.FindDiagnosisPackagesSuccess, TransferType.Dictionary);
                NewDiagnosisPackageResult = new AdminTag(AdminTagId.NewDiagnosisPackageResult, TransferType.Dictionary);
                NewDiagnosisItemResult = new AdminTag(AdminTagId.NewDiagnosisItemResult, TransferType.Dictionary);
                ChangeDiagnosisPackageCreateAdmin = new AdminTag(AdminTagId.ChangeDiagnosisPackageCreateAdmin, TransferType.Dictionary);
                ChangeDiagnosisItemCreateAdmin = new AdminTag(AdminTagId.ChangeDiagnosisItemCreateAdmin, TransferType.Dictionary);
                ModifyOrganizationPackages = new AdminTag(AdminTagId.ModifyOrganizationPackages, TransferType.Dictionary);
                FindAdminReceivesRequest = new AdminTag(AdminTagId.FindAdminReceivesRequest, TransferType.Dictionary);
                AdminReceives = new AdminTag(AdminTagId.AdminReceives, TransferType.List);
                FindAdminReceivesResult = new AdminTag(AdminTagId.FindAdminReceivesResult, TransferType.Dictionary);
                IsShare = new AdminTag(AdminTagId.IsShare, TransferType.Bool);
                FindStorageServer = new AdminTag(AdminTagId.FindStorageServer, TransferType.Dictionary);
                FindStorageServerResult = new AdminTag(AdminTagId.FindStorageServerResult, TransferType.Dictionary);
                StorageServer = new AdminTag(AdminTagId.StorageServer, TransferType.Dictionary);
                FindStorageServers = new AdminTag(AdminTagId.FindStorageServers, TransferType.Dictionary);
                FindStorageServersResult = new AdminTag(AdminTagId.FindStorageServersResult, TransferType.Dictionary);
                StorageServers = new AdminTag(AdminTagId.StorageServers, TransferType.List);
                ModifyStorageServer = new AdminTag(AdminTagId.ModifyStorageServer, TransferType.Dictionary);
                NewStorageServer = new AdminTag(AdminTagId.NewStorageServer, TransferType.Dictionary);
                StorageServerAddress = new AdminTag(AdminTagId.StorageServerAddress, TransferType.String);
                StorageServerPort = new AdminTag(AdminTagId.StorageServerPort, TransferType.Integer);
                RemoveStorageServers = new AdminTag(AdminTagId.RemoveStorageServers, TransferType.Dictionary);
                StorageServerIds = new AdminTag(AdminTagId.StorageServerIds, TransferType.List);
                NewStorageServerResult = new AdminTag(AdminTagId.NewStorageServerResult, TransferType.Dictionary);
                PatientInfo = new AdminTag(AdminTagId.PatientInfo, TransferType.Dictionary);
                IdentityCardId = new AdminTag(AdminTagId.IdentityCardId, TransferType.String);
                AdminShareTerminalRecord = new AdminTag(AdminTagId.AdminShareTerminalRecord, TransferType.Dictionary);
                ExamId = new AdminTag(AdminTagId.ExamId, TransferType.String);
                AccessionNumber = new AdminTag(AdminTagId.AccessionNumber, TransferType.String);
                FindShareRecords = new AdminTag(AdminTagId.FindShareRecords, TransferType.Dictionary);
                FindShareRecordsSuccess = new AdminTag(AdminTagId.FindShareRecordsSuccess, TransferType.Dictionary);
                ShareRecords = new AdminTag(AdminTagId.ShareRecords, TransferType.List);
                FindRecordsByReceiveAdmin = new AdminTag(AdminTagId.FindRecordsByReceiveAdmin, TransferType.Dictionary);
                NewShareRecord = new AdminTag(AdminTagId.NewShareRecord, TransferType.Dictionary);
                FindAssignedTerminalRecords = new AdminTag(AdminTagId.FindAssignedTerminalRecords, TransferType.Dictionary);
                FindAssignedRecordsSuccess = new AdminTag(AdminTagId.FindAssignedRecordsSuccess, TransferType.Dictionary);
                NewAssignRecord = new AdminTag(AdminTagId.NewAssignRecord, TransferType.Dictionary);
                ChangeUserCreateAdmin = new AdminTag(AdminTagId.ChangeUserCreateAdmin, TransferType.Dictionary);
                // This NickName is built from AdminTagId.NickName. AddressBookTags builds its own
                // NickName from AddressBookTagId, and the two are String tags with separate ids.
                NickName = new AdminTag(AdminTagId.NickName, TransferType.String);
                // The expert tags FindExpertUserInfo, FindExpertUserInfoResult and ExpertUserInfo,
                // along with LorvizoUser, are Dictionary. MaxWorkOrderNumber is Integer, and
                // NewAssignTerminal is a Dictionary message.
                FindExpertUserInfo = new AdminTag(AdminTagId.FindExpertUserInfo, TransferType.Dictionary);
                FindExpertUserInfoResult = new AdminTag(AdminTagId.FindExpertUserInfoResult, TransferType.Dictionary);
                ExpertUserInfo = new AdminTag(AdminTagId.ExpertUserInfo, TransferType.Dictionary);
                LorvizoUser = new AdminTag(AdminTagId.LorvizoUser, TransferType.Dictionary);
                MaxWorkOrderNumber = new AdminTag(AdminTagId.MaxWorkOrderNumber, TransferType.Integer);
                NewAssignTerminal = new AdminTag(AdminTagId.NewAssignTerminal, TransferType.Dictionary);
                // In poster configuration, the config record and its find, new, delete, modify and
                // assign messages are Dictionary. PosterConfigs and PosterConfigIds are List.
                FindPosterConfigs = new AdminTag(AdminTagId.FindPosterConfigs, TransferType.Dictionary);
                FindPosterConfigsResult = new AdminTag(AdminTagId.FindPosterConfigsResult, TransferType.Dictionary);
                FindPosterConfig = new AdminTag(AdminTagId.FindPosterConfig, TransferType.Dictionary);
                FindPosterConfigResult = new AdminTag(AdminTagId.FindPosterConfigResult, TransferType.Dictionary);
                NewPosterConfig = new AdminTag(AdminTagId.NewPosterConfig, TransferType.Dictionary);
                DeletePosterConfig = new AdminTag(AdminTagId.DeletePosterConfig, TransferType.Dictionary);
                ModifyPosterConfig = new AdminTag(AdminTagId.ModifyPosterConfig, TransferType.Dictionary);
                PosterConfig = new AdminTag(AdminTagId.PosterConfig, TransferType.Dictionary);
                PosterConfigs = new AdminTag(AdminTagId.PosterConfigs, TransferType.List);
                AssignTerminalsToPosterConfig = new AdminTag(AdminTagId.AssignTerminalsToPosterConfig, TransferType.Dictionary);
                // ServiceUrl and TemplateName are String, while PosterTimeOut and
                // PosterWebInterfaceType are Integer. The timeout therefore travels as a whole
                // number, and the tag carries no unit.
                ServiceUrl = new AdminTag(AdminTagId.ServiceUrl, TransferType.String);
                PosterTimeOut = new AdminTag(AdminTagId.PosterTimeOut, TransferType.Integer);
                PosterWebInterfaceType = new AdminTag(AdminTagId.PosterWebInterfaceType, TransferType.Integer);
                PosterConfigIds = new AdminTag(AdminTagId.PosterConfigIds, TransferType.List);
                TemplateName = new AdminTag(AdminTagId.TemplateName, TransferType.String);
                // In poster report history, StartDate, EndDate and ReportCreateTime are DateTime,
                // and ReportPosterState is Integer. PatientId and the patient names are String,
                // and PosterReportInfoes and PosterHistoyIds are List. The find, resend, remove
                // and modify messages are Dictionary.
                FindPosterReportInfoes = new AdminTag(AdminTagId.FindPosterReportInfoes, TransferType.Dictionary);
                FindPosterReportInfo = new AdminTag(AdminTagId.FindPosterReportInfo, TransferType.Dictionary);
                FindPosterReportInfoResult = new AdminTag(AdminTagId.FindPosterReportInfoResult, TransferType.Dictionary);
                StartDate = new AdminTag(AdminTagId.StartDate, TransferType.DateTime);
                EndDate = new AdminTag(AdminTagId.EndDate, TransferType.DateTime);
                PosterReportInfo = new AdminTag(AdminTagId.PosterReportInfo, TransferType.Dictionary);
                PatientId = new AdminTag(AdminTagId.PatientId, TransferType.String);
                PosterReportInfoes = new AdminTag(AdminTagId.PosterReportInfoes, TransferType.List);
                PatientFirstName = new AdminTag(AdminTagId.PatientFirstName, TransferType.String);
                PatientLastName = new AdminTag(AdminTagId.PatientLastName, TransferType.String);
                ReportPosterState = new AdminTag(AdminTagId.ReportPosterState, TransferType.Integer);
                PosterHistoyIds = new AdminTag(AdminTagId.PosterHistoyIds, TransferType.List);
                ResendReports = new AdminTag(AdminTagId.ResendReports, TransferType.Dictionary);
                RemoveReportHistories = new AdminTag(AdminTagId.RemoveReportHistories, TransferType.Dictionary);
                PosterHistoyId = new AdminTag(AdminTagId.PosterHistoyId, TransferType.String);
                ReportCreateTime = new AdminTag(AdminTagId.ReportCreateTime, TransferType.DateTime);
                // AssignedToUser is built as Bool, sitting among the history tags.
                AssignedToUser = new AdminTag(AdminTagId.AssignedToUser, TransferType.Bool);
                ModifyResendPosterHistory = new AdminTag(AdminTagId.ModifyResendPosterHistory, TransferType.Dictionary);
                // In the feature tags, FeatureInfo and the new, modify, remove and find messages
                // are Dictionary. FeatureInfoes and FeatureIds are List, and IsDefault is Bool.
                FindFeatureInfoes = new AdminTag(AdminTagId.FindFeatureInfoes, TransferType.Dictionary);
                FindFeatureInfoesResult = new AdminTag(AdminTagId.FindFeatureInfoesResult, TransferType.Dictionary);
                FeatureInfoes = new AdminTag(AdminTagId.FeatureInfoes, TransferType.List);
                IsDefault = new AdminTag(AdminTagId.IsDefault, TransferType.Bool);
                FeatureInfo = new AdminTag(AdminTagId.FeatureInfo, TransferType.Dictionary);
                NewFeatureRequest = new AdminTag(AdminTagId.NewFeatureRequest, TransferType.Dictionary);
                ModifyFeatureRequest = new AdminTag(AdminTagId.ModifyFeatureRequest, TransferType.Dictionary);
                RemoveFeatureRequest = new AdminTag(AdminTagId.RemoveFeatureRequest, TransferType.Dictionary);
                FeatureIds = new AdminTag(AdminTagId.FeatureIds, TransferType.List);
                FindFeatureInfoRequest = new AdminTag(AdminTagId.FindFeatureInfoRequest, TransferType.Dictionary);
                FindFeatureInfoResult = new AdminTag(AdminTagId.FindFeatureInfoResult, TransferType.Dictionary);
                // UserNames is a List tag. In the user-group tags, UserGroupInfo and the group
                // requests and results are Dictionary, and UserGroupInfoes and UserGroupIds are
                // List. FindAdminFeaturesRequest and FindAdminFeaturesResult are Dictionary as
                // well.
                UserNames = new AdminTag(AdminTagId.UserNames, TransferType.List);
                UserGroupInfo = new AdminTag(AdminTagId.UserGroupInfo, TransferType.Dictionary);
                NewUserGroupRequest = new AdminTag(AdminTagId.NewUserGroupRequest, TransferType.Dictionary);
                ModifyUserGroupRequest = new AdminTag(AdminTagId.ModifyUserGroupRequest, TransferType.Dictionary);
                RemoveUserGroupRequest = new AdminTag(AdminTagId.RemoveUserGroupRequest, TransferType.Dictionary);
                FindUserGroupRequest = new AdminTag(AdminTagId.FindUserGroupRequest, TransferType.Dictionary);
                FindUserGroupsRequest = new AdminTag(AdminTagId.FindUserGroupsRequest, TransferType.Dictionary);
                FindUserGroupResult = new AdminTag(AdminTagId.FindUserGroupResult, TransferType.Dictionary);
                FindUserGroupsResult = new AdminTag(AdminTagId.FindUserGroupsResult, TransferType.Dictionary);
                UserGroupInfoes = new AdminTag(AdminTagId.UserGroupInfoes, TransferType.List);
                UserGroupIds = new AdminTag(AdminTagId.UserGroupIds, TransferType.List);
                FindAdminFeaturesRequest = new AdminTag(AdminTagId.FindAdminFeaturesRequest, TransferType.Dictionary);
                FindAdminFeaturesResult = new AdminTag(AdminTagId.FindAdminFeaturesResult, TransferType.Dictionary);
                // Ownership requests come one per owned item kind: user, organization, terminal,
                // diagnosis package, diagnosis item and user group. All of them are Dictionary.
                // FindUserOwnersResult is the only owners result tag built here. OwnerInfo is a
                // Dictionary record and OwnerInfoes is its List.
                ChangeUserOwnersRequest = new AdminTag(AdminTagId.ChangeUserOwnersRequest, TransferType.Dictionary);
                ChangeOrganizationOwnersRequest = new AdminTag(AdminTagId.ChangeOrganizationOwnersRequest, TransferType.Dictionary);
                ChangeTerminalOwnersRequest = new AdminTag(AdminTagId.ChangeTerminalOwnersRequest, TransferType.Dictionary);
                ChangeDiagnosisPackageOwnersRequest = new AdminTag(AdminTagId.ChangeDiagnosisPackageOwnersRequest, TransferType.Dictionary);
                ChangeDiagnosisItemOwnersRequest = new AdminTag(AdminTagId.ChangeDiagnosisItemOwnersRequest, TransferType.Dictionary);
                ChangeUserGroupOwnersRequest = new AdminTag(AdminTagId.ChangeUserGroupOwnersRequest, TransferType.Dictionary);
                FindUserOwnersRequest = new AdminTag(AdminTagId.FindUserOwnersRequest, TransferType.Dictionary);
                FindUserOwnersResult = new AdminTag(AdminTagId.FindUserOwnersResult, TransferType.Dictionary);
                FindOrganizationOwnersRequest = new AdminTag(AdminTagId.FindOrganizationOwnersRequest, TransferType.Dictionary);
                FindTerminalOwnersRequest = new AdminTag(AdminTagId.FindTerminalOwnersRequest, TransferType.Dictionary);
                OwnerInfo = new AdminTag(AdminTagId.OwnerInfo, TransferType.Dictionary);
                OwnerInfoes = new AdminTag(AdminTagId.OwnerInfoes, TransferType.List);
                FindDiagnosisPackageOwnersRequest = new AdminTag(AdminTagId.FindDiagnosisPackageOwnersRequest, TransferType.Dictionary);
                FindDiagnosisItemOwnersRequest = new AdminTag(AdminTagId.FindDiagnosisItemOwnersRequest, TransferType.Dictionary);
                FindUserGroupOwnersRequest = new AdminTag(AdminTagId.FindUserGroupOwnersRequest, TransferType.Dictionary);
                // In the group membership tags, ModifyUserGroupUsersRequest, the FindAll and
                // FindGroup request and result pairs, and ChangeGroupUsersRequest are Dictionary.
                // UserGroupId is String, and AssignToAllUsers is Bool.
                ModifyUserGroupUsersRequest = new AdminTag(AdminTagId.ModifyUserGroupUsersRequest, TransferType.Dictionary);
                UserGroupId = new AdminTag(AdminTagId.UserGroupId, TransferType.String);
                FindAllUserGroupsRequest = new AdminTag(AdminTagId.FindAllUserGroupsRequest, TransferType.Dictionary);
                FindAllUserGroupsResult = new AdminTag(AdminTagId.FindAllUserGroupsResult, TransferType.Dictionary);
                FindGroupsByUserRequest = new AdminTag(AdminTagId.FindGroupsByUserRequest, TransferType.Dictionary);
                FindAllUsersRequest = new AdminTag(AdminTagId.FindAllUsersRequest, TransferType.Dictionary);
                FindAllUsersResult = new AdminTag(AdminTagId.FindAllUsersResult, TransferType.Dictionary);
                FindGroupUsersRequest = new AdminTag(AdminTagId.FindGroupUsersRequest, TransferType.Dictionary);
                FindGroupUsersResult = new AdminTag(AdminTagId.FindGroupUsersResult, TransferType.Dictionary);
                ChangeGroupUsersRequest = new AdminTag(AdminTagId.ChangeGroupUsersRequest, TransferType.Dictionary);
                AssignToAllUsers = new AdminTag(AdminTagId.AssignToAllUsers, TransferType.Bool);
                // AdminTeacherMessage and AdminCourseMessage are Dictionary records. CourseId,
                // Information, TeacherId, TeacherName and Introduction are String. State, Duration
                // and ApplyState are Integer. StarTime and Deadline are DateTime.
                AdminTeacherMessage = new AdminTag(AdminTagId.AdminTeacherMessage, TransferType.Dictionary);
                AdminCourseMessage = new AdminTag(AdminTagId.AdminCourseMessage, TransferType.Dictionary);
                CourseId = new AdminTag(AdminTagId.CourseId, TransferType.String);
                Information = new AdminTag(AdminTagId.Information, TransferType.String);
                // Price is the only Float tag across APITags, AddressBookTags and AdminTags. Every
                // other numeric field in these classes is built as Integer.
                Price = new AdminTag(AdminTagId.Price, TransferType.Float);
                State = new AdminTag(AdminTagId.State, TransferType.Integer);
                StarTime = new AdminTag(AdminTagId.StarTime, TransferType.DateTime);
                Duration = new AdminTag(AdminTagId.Duration, TransferType.Integer);
                Deadline = new AdminTag(AdminTagId.Deadline, TransferType.DateTime);
                ApplyState = new AdminTag(AdminTagId.ApplyState, TransferType.Integer);
                TeacherId = new AdminTag(AdminTagId.TeacherId, TransferType.String);
                TeacherName = new AdminTag(AdminTagId.TeacherName, TransferType.String);
                Introduction = new AdminTag(AdminTagId.Introduction, TransferType.String);
                // SmallAvatar is the only Binary tag in this class. Poster, built two lines below,
                // is String. CourseIds and Courses are List, and the course request and success
                // tags that follow are Dictionary.
                SmallAvatar = new AdminTag(AdminTagId.SmallAvatar, TransferType.Binary);
                CourseIds = new AdminTag(AdminTagId.CourseIds, TransferType.List);
                Courses = new AdminTag(AdminTagId.Courses, TransferType.List);
                Poster = new AdminTag(AdminTagId.Poster, TransferType.String);
                AdminApplyCourseRequest = new AdminTag(AdminTagId.AdminApplyCourseRequest, TransferType.Dictionary);
                AdminApplyCourseSuccess = new AdminTag(AdminTagId.AdminApplyCourseSuccess, TransferType.Dictionary);
                AdminChangeApplyStateRequest = new AdminTag(AdminTagId.AdminChangeApplyStateRequest, TransferType.Dictionary);
                AdminChangeCourseInfoRequest = new AdminTag(AdminTagId.AdminChangeCourseInfoRequest, TransferType.Dictionary);
                AdminDeleteCourseRequest = new AdminTag(AdminTagId.AdminDeleteCourseRequest, TransferType.Dictionary);
                AdminFindCoursesRequest = new AdminTag(AdminTagId.AdminFindCoursesRequest, TransferType.Dictionary);
                AdminGetCoursesSuccess = new AdminTag(AdminTagId.AdminGetCoursesSuccess, TransferType.Dictionary);
                AdminChangeCourseOwnersRequest = new AdminTag(AdminTagId.AdminChangeCourseOwnersRequest, TransferType.Dictionary);
                // AssignFeatureToAllUsersRequest and the FindFeatureUsers request and result are
                // Dictionary, and FeatureSource is Integer. AdminFindCourse, AdminFindCourseResult
                // and FindCourseOwnersRequest, built after it, are Dictionary too.
                AssignFeatureToAllUsersRequest = new AdminTag(AdminTagId.AssignFeatureToAllUsersRequest, TransferType.Dictionary);
                FindFeatureUsersRequest = new AdminTag(AdminTagId.FindFeatureUsersRequest, TransferType.Dictionary);
                FindFeatureUsersResult = new AdminTag(AdminTagId.FindFeatureUsersResult, TransferType.Dictionary);
                FeatureSource = new AdminTag(AdminTagId.FeatureSource, TransferType.Integer);
                AdminFindCourse = new AdminTag(AdminTagId.AdminFindCourse, TransferType.Dictionary);
                AdminFindCourseResult = new AdminTag(AdminTagId.AdminFindCourseResult, TransferType.Dictionary);
                FindCourseOwnersRequest = new AdminTag(AdminTagId.FindCourseOwnersRequest, TransferType.Dictionary);
                // GetStorageServer and GetStorageServerResult are Dictionary. StorageServerUrl is
                // a single String, which differs from the separate StorageServerAddress and
                // StorageServerPort fields built earlier.
                GetStorageServer = new AdminTag(AdminTagId.GetStorageServer, TransferType.Dictionary);
                GetStorageServerResult = new AdminTag(AdminTagId.GetStorageServerResult, TransferType.Dictionary);
                StorageServerUrl = new AdminTag(AdminTagId.StorageServerUrl, TransferType.String);
                // In the country tags, FindAllCountries, its result and CountryMessage are
                // Dictionary. Countries is List and CountryId is String. FindCitiesByCountry and
                // its result are separate tags from FindCitiesByProvince.
                FindAllCountries = new AdminTag(AdminTagId.FindAllCountries, TransferType.Dictionary);
                FindAllCountriesResult = new AdminTag(AdminTagId.FindAllCountriesResult, TransferType.Dictionary);
                CountryMessage = new AdminTag(AdminTagId.CountryMessage, TransferType.Dictionary);
                Countries = new AdminTag(AdminTagId.Countries, TransferType.List);
                FindCitiesByCountry = new AdminTag(AdminTagId.FindCitiesByCountry, TransferType.Dictionary);
                FindCitiesByCountryResult = new AdminTag(AdminTagId.FindCitiesByCountryResult, TransferType.Dictionary);
                CountryId = new AdminTag(AdminTagId.CountryId, TransferType.String);
                // In the user-record tags, FindUserRecords, its result and UserRecord are
                // Dictionary, and UserRecords is List. TerminalRecordId is String and is separate
                // from APITags.TerminalRecordId.
                FindUserRecords = new AdminTag(AdminTagId.FindUserRecords, TransferType.Dictionary);
                FindUserRecordsResult = new AdminTag(AdminTagId.FindUserRecordsResult, TransferType.Dictionary);
                UserRecord = new AdminTag(AdminTagId.UserRecord, TransferType.Dictionary);
                TerminalRecordId = new AdminTag(AdminTagId.TerminalRecordId, TransferType.String);
                UserRecords = new AdminTag(AdminTagId.UserRecords, TransferType.List);
                // ExccedMaxLimit is a Dictionary message. MaxLimitValue is built as String rather
                // than Integer, so the limit value is carried as text under this tag.
                ExccedMaxLimit = new AdminTag(AdminTagId.ExccedMaxLimit, TransferType.Dictionary);
                MaxLimitValue = new AdminTag(AdminTagId.MaxLimitValue, TransferType.String);
                // ReportContent is String. GetReportStorageServer and GetReportStorageServerResult
                // are Dictionary and are separate tags from GetStorageServer and
                // GetStorageServerResult.
                ReportContent = new AdminTag(AdminTagId.ReportContent, TransferType.String);
                GetReportStorageServer = new AdminTag(AdminTagId.GetReportStorageServer, TransferType.Dictionary);
                GetReportStorageServerResult = new AdminTag(AdminTagId.GetReportStorageServerResult, TransferType.Dictionary);
                // The visitor requests, including FindVisitorInfosRequest and
                // FindAllVisitorInfoRequest, are Dictionary. VistorName is String and FriendCount
                // is Integer.
                AddVisitorsRequest = new AdminTag(AdminTagId.AddVisitorsRequest, TransferType.Dictionary);
                AssignTerminalsToVistorsRequest = new AdminTag(AdminTagId.AssignTerminalsToVistorsRequest, TransferType.Dictionary);
                AssignCoursesToVistorsRequest = new AdminTag(AdminTagId.AssignCoursesToVistorsRequest, TransferType.Dictionary);
                VistorName = new AdminTag(AdminTagId.VistorName, TransferType.String);
                FriendCount = new AdminTag(AdminTagId.FriendCount, TransferType.Integer);
                FindVisitorInfosRequest = new AdminTag(AdminTagId.FindVisitorInfosRequest, TransferType.Dictionary);
                FindAllVisitorInfoRequest = new AdminTag(AdminTagId.FindAllVisitorInfoRequest, TransferType.Dictionary);
                // FindAvailableCoursesRequest is the last tag built, and the flag is set right
                // after it.
                FindAvailableCoursesRequest = new AdminTag(AdminTagId.FindAvailableCoursesRequest, TransferType.Dictionary);

                // The flag is set only after every assignment above has run, so no property is
                // left null once it is true.
                _initialized = true;
            }
        }
    }

    /// <summary>
    /// The subclass used for every tag in AdminTags. It adds nothing to MessageTag except the
    /// conversion from AdminTagId.
    /// </summary>
    internal class AdminTag : MessageTag
    {
        /// <summary>
        /// The enum member becomes both the integer id and the name passed to MessageTag. For
        /// example, AdminTagId.StorageServerPort gives the name "StorageServerPort". Renaming a
        /// member changes the name the tag carries.
        /// </summary>
        public AdminTag(AdminTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
