namespace Alsaren.Modules.ClipboardModule
{
    /// <summary>
    /// Result of a store; ClipImgEventArgs carries the status from before the operation.
    /// </summary>
    public enum StoreStatus
    {
        None,
        Complete,
        Fail,
        Abort,
        // the storage status list's not-yet-stored state
        Idle = None,
    }
}
