/*
 * Gives each administration member of the enum below a fixed number from 130001 to 130335. The
 * values rise by exactly one per member in declaration order, with no gaps, so the enum has 335
 * members and no two share a number. Every value is written out, so reordering or inserting
 * members never shifts an existing number, and a new member needs 130336 set by hand. None of the
 * other enums in this document uses the 130000 block, so an int from here cast to one of them
 * matches no named member there and Enum.IsDefined returns false.
 */
namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Being internal, the enum is visible only inside its own assembly. It needs the default int
    /// underlying type, because even its smallest value, 130001, is above the 65535 limit of a
    /// 16-bit type.
    /// </summary>
    internal enum AdminTagId
    {
        /// <summary>
        /// The same member name can stand for different numbers in different enums: Id is 130001
        /// here but 150017 in LiveVideoTagId. The enum type, not the name, decides the number.
        /// </summary>
        Id = 130001,
        CreateTime = 130002,
        Name = 130003,
        Password = 130004,
        /// <summary>
        /// LastName takes 130005 and FirstName 130006, the reverse of LorvizoTagId, where FirstName
        /// is 230051 and LastName 230052. Mapping between these enums must go by name, never by
        /// position.
        /// </summary>
        LastName = 130005,
        FirstName = 130006,
        Phone = 130007,
        Email = 130008,
        /// <summary>
        /// PageIndex, PageSize, Keyword and TotalCount hold 130009 to 130012. AfterSalesTagId and
        /// LorvizoTagId have members with the same names at 260038 to 260041 and 230019 to 230022.
        /// </summary>
        PageIndex = 130009,
        PageSize = 130010,
        Keyword = 130011,
        TotalCount = 130012,
        AdminInfo = 130013,
        NewAdmin = 130014,
        FindAdmin = 130015,
        FindAdmins = 130016,
        FindAdminsResult = 130017,
        RemoveAdmin = 130018,
        ModifyAdmin = 130019,
        ChangeAdminPassword = 130020,
        AdminInfoes = 130021,
        AdminType = 130022,
        UserInfo = 130023,
        UserInfoes = 130024,
        UserIds = 130025,
        NewUser = 130026,
        RemoveUser = 130027,
        FindUserInfo = 130028,
        FindUserInfoResult = 130029,
        FindUserInfoes = 130030,
        FindUserInfoesResult = 130031,
        ChangeUserPassword = 130032,
        DuplicatedRegistName = 130033,

        /// <summary>
        /// The blank line above does not reset or skip a number. TerminalIds follows
        /// DuplicatedRegistName's 130033 with 130034, and the blank lines between the later groups
        /// behave the same way.
        /// </summary>
        TerminalIds = 130034,
        /// <summary>
        /// TerminalId is 130035 here, 100007 in CommonTagId, 210011 in TerminalTagId, 150011 in
        /// LiveVideoTagId and 260023 in AfterSalesTagId.
        /// </summary>
        TerminalId = 130035,
        RemoveTerminalRequest = 130036,
        TerminalDescription = 130037,
        NewTerminalRequest = 130038,
        NewTerminalResult = 130039,

        AssignUserTerminalRequest = 130040,
        /// <summary>
        /// UserId is 130041 here, while AfterSalesTagId, LiveVideoTagId and TerminalVideoTagId give
        /// it 260006, 150009 and 180005.
        /// </summary>
        UserId = 130041,

        FindTerminalsByAdminRequest = 130042,
        Terminals = 130043,
        FindTerminalsByAdminResult = 130044,
        TerminalMessage = 130045,
        FindTerminalRequest = 130046,
        FindTerminalResult = 130047,
        ModifyTerminal = 130048,

        ChangeTerminalPassword = 130049,
        ModifyUser = 130050,

        FindUserTerminalsResult = 130051,

        FindAllTerminalsRequest = 130052,
        FindAllTerminalsResult = 130053,
        ApplyDescription = 130054,

        FindApplications = 130055,
        Applications = 130056,
        Application = 130057,

        ApplicationIds = 130058,
        ApplicationId = 130059,

        FindUserTerminals = 130060,
        FindUserApplications = 130061,

        AssignUserApplicationsRequest = 130062,
        AdminIds = 130063,

        FindOrganizations = 130064,

        NewOrganization = 130065,
        ModifyOrganization = 130066,
        RemoveOrganization = 130067,

        /// <summary>
        /// OrganizationId, Organization and OrganizationIds take 130068 to 130070. CommonTagId has
        /// its own OrganizationId at 100003.
        /// </summary>
        OrganizationId = 130068,
        Organization = 130069,
        OrganizationIds = 130070,

        Organizations = 130071,
        FindOrganizationsResult = 130072,

        /// <summary>
        /// The province and city members fill 130073 to 130080, while the country members sit far
        /// away at 130311 to 130317. Related members are not always in one numeric range, so search
        /// by name rather than by range.
        /// </summary>
        ProvinceMessage = 130073,
        CityMessage = 130074,
        FindProvinces = 130075,
        FindCitiesByProvince = 130076,
        Provinces = 130077,
        Cities = 130078,
        ProvinceId = 130079,
        CityId = 130080,

        NewOrganizationResult = 130081,

        FindOrganization = 130082,
        FindOrganizationResult = 130083,
        AccountName = 130084,
        SerialNumber = 130085,
        Model = 130086,
        FindAllOrganizationsRequest = 130087,
        FindAllOrganizationsResult = 130088,
        /// <summary>
        /// OrganizationName is 130089 here and 100004 in CommonTagId.
        /// </summary>
        OrganizationName = 130089,

        FindAllAdminsRequest = 130090,
        FindAllAdminsResult = 130091,

        ChangeOrganizationCreateAdmin = 130092,

        FindUserWithExtendRequest = 130093,
        FindUserWithExtendResult = 130094,
        UserInfoWithExtend = 130095,
        /// <summary>
        /// SupportLive is 130096 here, 280025 in AssignTerminalTagId and 150040 in LiveVideoTagId.
        /// </summary>
        SupportLive = 130096,

        IsFindActiveUser = 130097,

        /// <summary>
        /// DuplicatedNameResult is 130098 here and 260021 in AfterSalesTagId. DuplicatedRegistName
        /// at 130033 is a separate member with its own number.
        /// </summary>
        DuplicatedNameResult = 130098,
        DuplicatedNameType = 130099,
        DuplicatedPhoneNumber = 130100,

        /// <summary>
        /// The share-mapping and share members run from 130101 to 130122 without a break across the
        /// blank lines.
        /// </summary>
        AdminShareMapping = 130101,
        ShareAdminId = 130102,
        ReceiveAdminId = 130103,
        ShareAdminName = 130104,
        ReceiveAdminName = 130105,
        AdminShareMappings = 130106,

        FindAdminShareMappingsRequest = 130107,
        FindAdminShareMappingsResult = 130108,

        NewAdminShareMapping = 130109,
        RemoveAdminShareMappings = 130110,
        AdminShareMappingIds = 130111,

        FindAdminSharesRequest = 130112,
        AdminShare = 130113,
        AdminShares = 130114,
        FindAdminSharesResult = 130115,

        NewAdminShare = 130116,
        ModifyAdminShare = 130117,
        RemoveAdminShares = 130118,
        AdminShareIds = 130119,
        AdminShareId = 130120,
        FindAdminShare = 130121,
        FindAdminShareResult = 130122,

        /// <summary>
        /// UserType and UserPermission are 130123 and 130124 here, and 230061 and 230062 in
        /// LorvizoTagId.
        /// </summary>
        UserType = 130123,
        UserPermission = 130124,
        AdminId = 130125,

        /// <summary>
        /// The diagnosis package and item members fill 130126 to 130150 in one unbroken run, with
        /// the package members before the item members.
        /// </summary>
        NewDiagnosisPackage = 130126,
        ModifyDiagnosisPackage = 130127,
        RemoveDiagnosisPackages = 130128,
        DiagnosisPackage = 130129,
        DiagnosisPackages = 130130,
        DiagnosisPackageIds = 130131,
        DiagnosisPackageId = 130132,

        FindDiagnosisPackages = 130133,
        FindDiagnosisPackage = 130134,
        FindDiagnosisItems = 130135,
        FindDiagnosisItem = 130136,

        NewDiagnosisItem = 130137,
        ModifyDiagnosisItem = 130138,

        RemoveDiagnosisItems = 130139,
        DiagnosisItem = 130140,
        DiagnosisItems = 130141,
        DiagnosisItemIds = 130142,
        DiagnosisItemId = 130143,

        FindDiagnosisItemSuccess = 130144,
        FindDiagnosisItemsSuccess = 130145,
        FindDiagnosisPackagesSuccess = 130146,

        NewDiagnosisPackageResult = 130147,
        NewDiagnosisItemResult = 130148,

        ChangeDiagnosisPackageCreateAdmin = 130149,
        ChangeDiagnosisItemCreateAdmin = 130150,

        ModifyOrganizationPackages = 130151,

        FindAdminReceivesRequest = 130152,
        AdminReceives = 130153,
        FindAdminReceivesResult = 130154,

        IsShare = 130155,

        /// <summary>
        /// The storage server members occupy 130156 to 130168. GetStorageServer and
        /// StorageServerUrl, at 130308 and 130310, are distinct members.
        /// </summary>
        FindStorageServer = 130156,
        FindStorageServerResult = 130157,
        StorageServer = 130158,
        FindStorageServers = 130159,
        FindStorageServersResult = 130160,
        StorageServers = 130161,
        ModifyStorageServer = 130162,
        NewStorageServer = 130163,
        StorageServerAddress = 130164,
        StorageServerPort = 130165,
        RemoveStorageServers = 130166,
        StorageServerIds = 130167,
        NewStorageServerResult = 130168,

        PatientInfo = 130169,
        IdentityCardId = 130170,
        AdminShareTerminalRecord = 130171,
        /// <summary>
        /// ExamId and AccessionNumber take 130172 and 130173. The same pair appears as 230097 and
        /// 230098 in LorvizoTagId, 250006 and 250007 in ReportTagId, and 210013 and 210014 in
        /// TerminalTagId.
        /// </summary>
        ExamId = 130172,
        AccessionNumber = 130173,

        FindShareRecords = 130174,
        FindShareRecordsSuccess = 130175,
        ShareRecords = 130176,
 
        FindRecordsByReceiveAdmin =130177,

        NewShareRecord = 130178,
        FindAssignedTerminalRecords = 130179,
        FindAssignedRecordsSuccess = 130180,
        NewAssignRecord = 130181,
        ChangeUserCreateAdmin = 130182,

        NickName = 130183,

        FindExpertUserInfo = 130184,
        FindExpertUserInfoResult = 130185,
        ExpertUserInfo = 130186,
        LorvizoUser = 130187,
        MaxWorkOrderNumber = 130188,
        NewAssignTerminal = 130189,

        /// <summary>
        /// The poster configuration members span 130190 to 130203, including the blank-line break
        /// before ServiceUrl at 130200.
        /// </summary>
        FindPosterConfigs = 130190,
        FindPosterConfigsResult = 130191,
        FindPosterConfig = 130192,
        FindPosterConfigResult = 130193,
        NewPosterConfig = 130194,
        DeletePosterConfig = 130195,
        ModifyPosterConfig = 130196,
        PosterConfig = 130197,
        PosterConfigs = 130198,
        AssignTerminalsToPosterConfig = 130199,

        ServiceUrl = 130200,
        PosterTimeOut = 130201,
        PosterWebInterfaceType = 130202,
        PosterConfigIds = 130203,

        TemplateName = 130204,
        FindPosterReportInfoes = 130205,
        FindPosterReportInfo = 130206,
        FindPosterReportInfoResult = 130207,
        StartDate = 130208,
        EndDate = 130209,
        PosterReportInfo = 130210,
        /// <summary>
        /// PatientId is 130211 here. LorvizoTagId, ReportTagId and TerminalTagId give it 230048,
        /// 250050 and 210023.
        /// </summary>
        PatientId = 130211,
        PosterReportInfoes = 130212,
        PatientFirstName = 130213,
        PatientLastName = 130214,
        ReportPosterState = 130215,

        PosterHistoyIds = 130216,
        ResendReports = 130217,
        RemoveReportHistories = 130218,
        PosterHistoyId = 130219,
        ReportCreateTime = 130220,
        AssignedToUser = 130221,
        ModifyResendPosterHistory = 130222,

        /// <summary>
        /// The feature and user group members run unbroken from 130223 to 130246.
        /// </summary>
        FindFeatureInfoes = 130223,
        FindFeatureInfoesResult = 130224,
        FeatureInfoes = 130225,
        IsDefault = 130226,
        FeatureInfo = 130227,
        NewFeatureRequest = 130228,
        ModifyFeatureRequest = 130229,
        RemoveFeatureRequest = 130230,
        FeatureIds = 130231,
        FindFeatureInfoRequest = 130232,
        FindFeatureInfoResult = 130233,
        UserNames = 130234,
        UserGroupInfo = 130235,
        NewUserGroupRequest =130236,
        ModifyUserGroupRequest = 130237,
        RemoveUserGroupRequest =130238,
        FindUserGroupRequest = 130239,
        FindUserGroupsRequest = 130240,
        FindUserGroupResult = 130241,
        FindUserGroupsResult = 130242,
        UserGroupInfoes = 130243,
        UserGroupIds = 130244,
        FindAdminFeaturesRequest = 130245,
        FindAdminFeaturesResult = 130246,

        /// <summary>
        /// The owner-change and owner-lookup members fill 130247 to 130274.
        /// </summary>
        ChangeUserOwnersRequest = 130247,
        ChangeOrganizationOwnersRequest = 130248,
        ChangeTerminalOwnersRequest = 130249,
        ChangeDiagnosisPackageOwnersRequest = 130250,
        ChangeDiagnosisItemOwnersRequest = 130251,
        ChangeUserGroupOwnersRequest = 130252,
        FindUserOwnersRequest = 130253,
        FindUserOwnersResult = 130254,
        FindOrganizationOwnersRequest = 130255,
        FindOrganizationOwnersResult = 130256,
        FindTerminalOwnersRequest = 130257,
        FindTerminalOwnersResult = 130258,
        OwnerInfo = 130259,
        OwnerInfoes = 130260,
        FindDiagnosisPackageOwnersRequest = 130261,
        FindDiagnosisItemOwnersRequest = 130262,
        FindUserGroupOwnersRequest = 130263,
        ModifyUserGroupUsersRequest = 130264,
        UserGroupId = 130265,
        FindAllUserGroupsRequest = 130266,
        FindAllUserGroupsResult = 130267,
        FindGroupsByUserRequest = 130268,
        FindAllUsersRequest = 130269,
        FindAllUsersResult = 130270,
        FindGroupUsersRequest = 130271,
        FindGroupUsersResult = 130272,
        ChangeGroupUsersRequest = 130273,
        AssignToAllUsers = 130274,

        /// <summary>
        /// The course members take 130275 to 130300. StarTime is a name of its own here and matches
        /// no member of another enum.
        /// </summary>
        AdminTeacherMessage = 130275,
        AdminCourseMessage = 130276,
        CourseId = 130277,
        Information = 130278,
        Price = 130279,
        State = 130280,
        StarTime = 130281,
        Duration = 130282,
        Deadline = 130283,
        ApplyState = 130284,
        TeacherId = 130285,
        TeacherName = 130286,
        Introduction = 130287,
        SmallAvatar = 130288,
        CourseIds = 130289,
        Courses = 130290,
        StudentNumber = 130291,
        Poster = 130292,
        AdminApplyCourseRequest = 130293,
        AdminApplyCourseSuccess = 130294,
        AdminChangeApplyStateRequest = 130295,
        AdminChangeCourseInfoRequest = 130296,
        AdminDeleteCourseRequest = 130297,
        AdminFindCoursesRequest = 130298,
        AdminGetCoursesSuccess = 130299,
        AdminChangeCourseOwnersRequest = 130300,

        AssignFeatureToAllUsersRequest = 130301,
        FindFeatureUsersRequest = 130302,
        FindFeatureUsersResult = 130303,
        FeatureSource = 130304,
        AdminFindCourse = 130305,
        AdminFindCourseResult = 130306,
        FindCourseOwnersRequest = 130307,

        /// <summary>
        /// GetStorageServer, GetStorageServerResult and StorageServerUrl take 130308 to 130310.
        /// ChatTagId, ReportTagId and AfterSalesTagId have all three names under their own numbers,
        /// such as 140031 to 140033 in ChatTagId.
        /// </summary>
        GetStorageServer = 130308,
        GetStorageServerResult = 130309,
        StorageServerUrl = 130310,

        FindAllCountries = 130311,
        FindAllCountriesResult = 130312,
        CountryMessage = 130313,
        Countries =130314,
        FindCitiesByCountry  = 130315,
        FindCitiesByCountryResult = 130316,
        CountryId = 130317,

        FindUserRecords = 130318,
        FindUserRecordsResult = 130319,
        UserRecord = 130320,
        /// <summary>
        /// TerminalRecordId is 130321 here, 230018 in LorvizoTagId, 250031 in ReportTagId and
        /// 210005 in TerminalTagId.
        /// </summary>
        TerminalRecordId = 130321,
        UserRecords = 130322,

        ExccedMaxLimit = 130323,
        MaxLimitValue = 130324,

        ReportContent = 130325,
        GetReportStorageServer = 130326,
        GetReportStorageServerResult = 130327,

        AddVisitorsRequest = 130328,
        AssignTerminalsToVistorsRequest = 130329,
        AssignCoursesToVistorsRequest = 130330,
        VistorName = 130331,
        FriendCount = 130332,
        FindVisitorInfosRequest = 130333,
        FindAllVisitorInfoRequest = 130334,
        /// <summary>
        /// This last member holds the highest value. It follows from the unbroken run: 130001 + 335
        /// − 1 = 130335.
        /// </summary>
        FindAvailableCoursesRequest = 130335
    }
}
