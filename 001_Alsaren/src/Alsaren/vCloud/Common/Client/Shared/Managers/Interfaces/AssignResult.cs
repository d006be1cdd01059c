/*
 * Outcomes of terminal assignment, addition and removal calls; the values are explicitly numbered,
 * so Success is zero and the default.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public enum AssignResult
    {
        Success = 0,

        Fail = 1,

        WrongPassword = 2,

        TerminalExist = 3,

        RequestTimeOut = 4,

        DuplicatedOrganizationName = 5,

        UploadCoverFail = 6,

        ExccedMaxRegisterTerminalCount = 7,
    }
}
