/*
 * Polls the wave-in devices through winmm every two seconds and raises DefaultCaptureChanged when
 * the product name read for device 0 differs from the last one seen. The constructor reads the
 * name once and starts the timer, and DetectStop and DetectStart pause and resume polling. An
 * empty name stands for "no capture device", so a device appearing or disappearing also counts as
 * a change.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace Alsaren.Modules.TouchPanelModule.Speech
{
    public class CaptureAudioDevice
    {
        public event EventHandler DefaultCaptureChanged;

        private readonly DispatcherTimer _detectTimer;

        public string DefaultCaptureName { get; private set; }

        public CaptureAudioDevice()
        {
            // Read before the timer starts, so the first tick always has a value to compare
            // against.
            DefaultCaptureName = GetDefaultCapture();
            // A DispatcherTimer ticks on the dispatcher of the thread that creates it, so
            // DefaultCaptureChanged handlers run on that thread too.
            _detectTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(2.0)
            };

            _detectTimer.Tick += OnDetectCaptureDevice;
            _detectTimer.Start();
        }

        private void OnDetectCaptureDevice(object sender, EventArgs e)
        {
            var defaultCapture = GetDefaultCapture();

            // The comparison is ordinal. An unchanged name, including two empty names in a row,
            // raises nothing.
            if (DefaultCaptureName.Equals(defaultCapture))
            {
                return;
            }

            DefaultCaptureName = defaultCapture;

            if (null != DefaultCaptureChanged)
            {
                DefaultCaptureChanged(this, EventArgs.Empty);
            }
        }

        private string GetDefaultCapture()
        {
            uint num = waveInGetNumDevs();

            // With zero devices the name is empty, which callers read as "no microphone".
            if (num == 0)
                return string.Empty;

            var waveoutcaps = new Waveoutcaps();

            // Only device index 0 is queried. The size argument bounds how many bytes the API
            // writes into the struct.
            waveInGetDevCaps(0, ref waveoutcaps, (uint)Marshal.SizeOf(waveoutcaps));
            return waveoutcaps.szPname;
        }

        public void DetectStart()
        {
            _detectTimer.Start();
        }

        public void DetectStop()
        {
            _detectTimer.Stop();
        }

        [DllImport("winmm.dll", SetLastError = true)]
        static extern uint waveInGetNumDevs();

        [DllImport("winmm.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern uint waveInGetDevCaps(uint hwo, ref Waveoutcaps pwoc, uint cbwoc);

        /// <summary>
        /// Sequential layout with a fixed 32-character inline name buffer, so the managed struct
        /// matches the native capabilities block field by field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct Waveoutcaps
        {
            public ushort wMid;
            public ushort wPid;
            public uint vDriverVersion;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szPname;

            public uint dwFormats;
            public ushort wChannels;
            public ushort wReserved1;
            public uint dwSupport;
        }
    }
}
