/*
 * Work order stages numbered 0 to 5 by order, with Ready first and AlreadyTransferred last.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum WorkOrderState
    {
        Ready,
        Executing,
        Diagnosing,
        End,
        WaitingForTransfer,
        AlreadyTransferred
    }
}
