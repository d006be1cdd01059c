/*
 * Numbers the terminal-assignment members from 280001 to 280048 without gaps, each one more than
 * the member before it. Request and result names come first and field names start at TerminalId
 * (280015). Later requests such as AddTerminalWithOrganizationIdRequest (280040) sit among the
 * fields, because numbers follow declaration order rather than kind.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum AssignTerminalTagId
    {
        FindTerminalByNameRequest = 280001,
        FindTerminalByNameResult = 280002,
        AddTerminalWithNewOrganizationRequest = 280003,
        AddTerminalResult = 280004,
        AssignUserTerminalByNameRequest = 280005,
        DeleteUserTerminalRequest = 280006,
        TerminalMessage = 280007,
        FindOrganizationInfosRequest = 280008,
        FindOrganizationInfosResult = 280009,

        GetStorageURLRequest = 280010,
        GetStorageURLResult = 280011,

        AddNewTerminalRequest = 280012,
        AddNewTermianlResult = 280013,

        ChangeTerminalCoverRequest = 280014,

        /// <summary>
        /// TerminalId through CountryName run unbroken from 280015 to 280047. TerminalId, AdminId
        /// and OrganizationId reuse names from AdminTagId and CommonTagId with different numbers;
        /// for example, TerminalId is 100007 in CommonTagId.
        /// </summary>
        TerminalId = 280015,
        AccountId = 280016,
        AdminId = 280017,
        Description = 280018,
        TerminalName = 280019,
        TerminalPassword = 280020,
        SerialNumber = 280021,
        TerminalModel = 280022,
        OrganizationId = 280023,
        CreateTime = 280024,
        SupportLive = 280025,
        AssignedToUser = 280026,
        OrganizationName = 280027,
        ProvinceName = 280028,
        CityName = 280029,
        /// <summary>
        /// FileToken here is 280030, while StorageTagId's FileToken is 170002, so one cannot be
        /// compared with or cast to the other.
        /// </summary>
        FileToken = 280030,
        ErrorMessage = 280031,
        OrganizationNames = 280032,
        StorageURL = 280033,
        OrganizationDescription = 280034,
        PasswordError = 280035,
        CreatorUserId = 280036,
        AssignUserTerminalsNotification = 280037,
        Terminals = 280038,
        OrganizationInfos = 280039,
        AddTerminalWithOrganizationIdRequest = 280040,
        AddTerminalWithOrganizationIdResult = 280041,
        IsLive = 280042,
        TerminalChangeNotification = 280043,
        IsAdd = 280044,
        DuplicatedOrganizationNameResult = 280045,
        CountryName = 280046,
        AssignUserTerminalByUniqueIdRequest = 280047,
        /// <summary>
        /// Last assignment value. The next free number is 280049.
        /// </summary>
        UniqueId = 280048
    }
}
