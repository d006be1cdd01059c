using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;

namespace HardKeyboardAdapter
{
    /// <summary>
    /// Stand-in for the hard keyboard's HID device link (the keyboard is a device: not rebuilt).
    /// No keyboard is attached to this stand-in, so its version is KBD_JUDGE_ERROR and it reports
    /// no rotary or TGC events; the backlight requests are kept as the port bytes the keyboard
    /// would be sent, after the cart keyboard's map.
    /// </summary>
    internal class HardkeyboardImpl : IDisposable
    {
        internal const byte KBD_NOT_JUDGED = 0x00;
        internal const byte KBD_PORTABLE = 0x01;
        internal const byte KBD_JUDGE_ERROR = 0xFF;

        private readonly IHardkeyboardCallback _callback;
        private readonly Dictionary<byte, byte> _ports = new Dictionary<byte, byte>();

        internal HardkeyboardImpl(IHardkeyboardCallback callback)
        {
            _callback = callback;
            Version = KBD_JUDGE_ERROR;
            ButtonBackLightControl.MakeMap(Version);
            Logger.WriteLineError("Hard keyboard not found.");
        }

        internal byte Version { get; private set; }

        internal void SetButtonBacklight(AlsarenKbdBacklightNameEnum buttonId, bool highlight)
        {
            ButtonBackLightControl control;
            if (!ButtonBackLightControl.buttonBLCtrl.TryGetValue(buttonId, out control))
            {
                return;
            }
            byte value;
            _ports.TryGetValue(control.port, out value);
            value = (byte)((value & ~control.mask) | ((highlight ? control.on : control.off) & control.mask));
            _ports[control.port] = value;
        }

        /// <summary>
        /// No keyboard takes the report rates, so the setup fails.
        /// </summary>
        internal bool SetupRotaryAndAnalog(int rotaryReportRate, int rotaryStopThenReportJudgeTime, int analogReportRate,
            int analogStopThenReportJudgeTime, int analogReportThreshold)
        {
            return false;
        }

        public void Dispose()
        {
            _ports.Clear();
        }
    }
}
