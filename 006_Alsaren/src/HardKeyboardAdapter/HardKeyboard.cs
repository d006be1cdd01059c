/*
 * Wraps HardkeyboardImpl as the public entry point to the hard keyboard. Initialize creates the
 * implementation and reports the keyboard version, and the other calls forward to it. Initialize
 * must come first, since the implementation field is null before it and after Dispose, so
 * forwarding calls would throw.
 */
namespace HardKeyboardAdapter
{
    /// <summary>
    /// 硬键盘类
    /// </summary>
    public class Hardkeyboard : System.IDisposable
    {
        private HardkeyboardImpl _hardkeyboardImpl;

        public Hardkeyboard()
        {
            _hardkeyboardImpl = null;
        }

        /// <summary>
        /// 初始化硬键盘
        /// </summary>
        /// <param name="callback">事件回调接口</param>
        /// <param name="keyboardVersion">硬键盘版本.KBD_PORTABLE(0x01)等.未判定则返回KBD_NOT_JUDGED.判定失败则返回KBD_JUDGE_ERROR</param>
        public void Initialize(IHardkeyboardCallback callback, out byte keyboardVersion)
        {
            _hardkeyboardImpl = new HardkeyboardImpl(callback);
            keyboardVersion = _hardkeyboardImpl.Version;
        }

        /// <summary>
        /// 设置按键的白光
        /// </summary>
        /// <param name="buttonId">按键名称</param>
        /// <param name="highlight">是否高亮</param>
        public void SetButtonBacklight(AlsarenKbdBacklightNameEnum buttonId, bool highlight)
        {
            var bid = (int)buttonId;
            _hardkeyboardImpl.SetButtonBacklight((AlsarenKbdBacklightNameEnum)bid, highlight);
            // Freeze is paired with Freeze2: highlighting Freeze switches Freeze2 off, and
            // clearing Freeze switches Freeze2 on, so the two end in opposite states.
            if (buttonId == AlsarenKbdBacklightNameEnum.KBN_FREEZE)
            {
                _hardkeyboardImpl.SetButtonBacklight(AlsarenKbdBacklightNameEnum.KBN_Freeze2, !highlight);
            }
        }

        public void SetReadTGCEvent()
        {

        }

        /// <summary>
        /// 设定Rotary和Analog的参数
        /// </summary>
        /// <param name="rotaryReportRate">Rotary报告周期，ms</param>
        /// <param name="rotaryStopThenReportJudgeTime">Rotary停止状态持续这么长时间后就可以报告，ms</param>
        /// <param name="analogReportRate">Analog报告周期，ms</param>
        /// <param name="analogStopThenReportJudgeTime">Analog停止状态持续这么长时间后就可以报告，ms</param>
        /// <param name="analogReportThreshold">Analog报告阈值,%</param>
        /// <returns></returns>
        public bool SetupRotaryAndAnalog(int rotaryReportRate, int rotaryStopThenReportJudgeTime, int analogReportRate, int analogStopThenReportJudgeTime, int analogReportThreshold)
        {
            // The arguments are passed through unchanged, and the return value is whatever the
            // implementation reports.
            return _hardkeyboardImpl.SetupRotaryAndAnalog(rotaryReportRate, rotaryStopThenReportJudgeTime, analogReportRate, analogStopThenReportJudgeTime, analogReportThreshold);
        }
        
        /// <summary>
        /// 释放硬件数据
        /// </summary>
        public void Dispose()
        {
            // 释放硬件数据
            if (this._hardkeyboardImpl != null)
            {
                this._hardkeyboardImpl.Dispose();
                // Clearing the field after disposing makes a second Dispose do nothing.
                this._hardkeyboardImpl = null;
            }
        }
    }
}
