using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;

namespace HardKeyboardAdapter
{
    /// <summary>
    /// Stand-in for the hard keyboard's HID device link (the keyboard is a device: not rebuilt).
    /// No keyboard is attached to this stand-in, so its version is KBD_JUDGE_ERROR and it reports
    /// no rotary, key or TGC events (but what ReportKey is given, as a keyboard would report it); the
    /// backlight requests are kept as the port bytes the keyboard would be sent, after the cart
    /// keyboard's map.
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
            Current = this;
        }

        /// <summary>
        /// The link opened last, the one a keyboard's reports reach.
        /// </summary>
        internal static HardkeyboardImpl Current { get; private set; }

        internal byte Version { get; private set; }

        /// <summary>
        /// A key report as the keyboard sends it (a key pressed: 1 or a spin button's step;
        /// released: 0), handed to the callback.
        /// </summary>
        internal void ReportKey(ManagedParamIds key, int value)
        {
            _callback.Key(key, value);
        }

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
