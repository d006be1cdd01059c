/*
 * Declares the Doppler run states, the panel a pre-Doppler step controls, how that step was
 * entered, and a named function exposing the Doppler mode with all three as settable state.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// None comes first, so a default value is None; the pre states for PW, CW, TD and the
    /// multi-gate forms precede the three run states.
    /// </summary>
    public enum DopplerRunState
    {
        None,
        InPrePW,
        InPreCW,
        InPreTD,
        InPreMultiPW,
        InPreMultiTD,
        Run,
        MultiPWRun,
        MultiTDRun,
    }
    public enum ControlPanel
    {
        MdLine,        // 控制面板为B面板
        PreMultiDoppler,      // 控制面板为多门混采面板
    }
    public enum PreDopplerRunMode
    {
        None,
        MdLineKey,       // 通过B面板SampleLine快捷键进入预热态
        DopplerKey,      // 通过DopplerMode模式快捷键进入预热态
    }
    public interface IPreDopplerFunction:IFunction,INamedObject<string>
    {
        /// <summary>
        /// read only doppler mode
        /// </summary>
        IMode Doppler { get; }

        /// <summary>
        /// 是否处于称重视图
        /// </summary>
        bool InPre { get; }

        DopplerRunState RunState { get; set; }

        PreDopplerRunMode RunMode { get; set; }

        ControlPanel ControlPanel { get; set; }
    }
}
