/*
 * Approval outcomes numbered by declaration order: NoApproval 0 (the default), Passed 1, Reject 2.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum ApplyState
    {
        NoApproval,
        Passed,
        Reject,
    }
}
