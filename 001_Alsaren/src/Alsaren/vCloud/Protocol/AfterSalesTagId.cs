/*
 * Numbers the after-sales members from 260001 to 260053, one step per member in declaration order,
 * with no gaps or repeats. The first three members reuse names that AdminTagId, ChatTagId and
 * ReportTagId give other numbers.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum AfterSalesTagId
    {
        GetStorageServer = 260001,
        GetStorageServerResult = 260002,
        StorageServerUrl = 260003,
        FindTerminalsRequest = 260004,
        FindTerminalsResult = 260005,
        UserId = 260006,
        Terminals = 260007,
        TerminalInfo = 260008,

        TerminalName = 260009,
        OrganizationName = 260010,

        GetTerminalsStatusRequest = 260011,
        GetTerminalsStatusResult = 260012,
        TerminalIds = 260013,

        NewPatch = 260014,
        RemovePatch = 260015,
        PatchName = 260016,
        MinVersion = 260017,
        MaxVersion = 260018,
        Description = 260019,
        FileToken = 260020,
        DuplicatedNameResult = 260021,

        PatchIds = 260022,
        TerminalId = 260023,
        RemoteControlNotification = 260024,
        RemoteControlRequest = 260025,
        PatchId = 260026,
        PushPatchRequest = 260027,
        PushPatchNotification = 260028,
        TerminalsStatus = 260029,
        TerminalState = 260030,
        TerminalStatusMessage = 260031,
        CheckPatchNameRequest = 260032,
        FindPatchesRequest = 260033,
        FindPatchesResult = 260034,
        Patches = 260035,
        /// <summary>
        /// CreateTime is 260036 here against 130002 in AdminTagId. The paging members that follow
        /// run 260038 to 260041, with TotalCount first.
        /// </summary>
        CreateTime = 260036,
        Patch = 260037,
        TotalCount = 260038,
        PageIndex = 260039,
        PageSize = 260040,
        Keyword = 260041,
        SoftwareVersion = 260042,
        TerminalModel = 260043,
        Capability = 260044,
        UpdateTerminalInfo = 260045,
        TerminalNotFound = 260046,
        Parameters = 260047,
        FromTerminalNotification = 260048,
        RemoteControlCompleteRequest = 260049,
        FromTerminalRequest = 260050,
        Size = 260051,

        /// <summary>
        /// The last two members, 260052 and 260053, are named FindUserInfoRequest and
        /// FindUserInfoResult. AdminTagId's FindUserInfo and FindUserInfoResult are 130028 and
        /// 130029.
        /// </summary>
        FindUserInfoRequest = 260052,
        FindUserInfoResult = 260053
    }
}
