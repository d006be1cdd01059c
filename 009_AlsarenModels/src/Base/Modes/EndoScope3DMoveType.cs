namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// Define is the definition state, Playing is replay, and Pause, Replay and ReplayPause are the
    /// paused states.
    /// </summary>
    public enum Endoscope3DStatus
    {
        //none
        None = 0,

        // 定义态
        Define,

        //replay state
        Playing,

        //定义暂停态
        Pause,

        //回放暂停态
        Replay,

        //回放暂停态
        ReplayPause
    }

    /// <summary>
    /// DefineMove is zero and is the default move type.
    /// </summary>
    public enum Endoscope3DMoveType
    {
        DefineMove = 0,
        TrackMove
    }

    /// <summary>
    /// The define states run from Prepare through Start to Stop.
    /// </summary>
    public enum EndoscopeDefineStatus
    {
        //none
        None = 0,
        //prepare
        Prepare,
        //start
        Start,
        //stop
        Stop
    }

    /// <summary>
    /// Start leads to dynamic tracking, and once the center is confirmed the wire frame stays
    /// shown.
    /// </summary>
    public enum EndoscopeTrackStatus
    {
        //none
        None = 0,
        //start
        Start,
        //跟踪状态
        DynamicTracking,
        //确定跟踪中心，始终线框状态
        ConfirmTracking
    }
}
