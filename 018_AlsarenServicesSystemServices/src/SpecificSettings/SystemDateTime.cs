/*
 * Keeps process-wide clock state for the UI and changes the system date, time and time zone. A
 * one-second DispatcherTimer recomputes CurrentDate, CurrentHour, CurrentMinute, CurrentSecond and
 * CurrentTt from local time, then raises TimeUpdatedRegularly. Calls must go InitialTimer, then
 * setting both formats, then InitialDateTime, because the timer starts only when it exists and
 * both formats are non-empty. Clock changes go through SetLocalTime; time zone changes run tzutil
 * and may restart the OS.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Services.MessageService;
using UtilityService;
using Alsaren.Infrastructure.UtilityService;

namespace Alsaren.Services.SystemServices.SpecificSettings
{
    public class SystemDateTime
    {
        public const string DateFormatMonthDayYear = "MM-dd-yyyy";
        public const string DateFormatYearMonthDay = "yyyy-MM-dd";
        public const string DateFormatDayMonthYear = "dd-MM-yyyy";

        public const string String12Hours = "12Hours";
        public const string String24Hours = "24Hours";
        /// <summary>
        /// CurrentTimeFormat is compared with this value to choose 12-hour hours and AM/PM
        /// handling.
        /// </summary>
        public const string TimeFormatString12Hours = "hh:mm tt";
        public const string TimeFormatString24Hours = "HH:mm";

        private static string _currentTimeFormat;
        private static string _currentDateFormat;
        private static string _currentDate;
        /// <summary>
        /// Read in InitialTimer. When true, SetTimeZone asks for confirmation first and restarts
        /// the OS after a successful change.
        /// </summary>
        private static bool _rebootAfterChangeTimeZone;
        #region Public Event
        /// <summary>
        /// These static events are raised with a null sender and EventArgs.Empty.
        /// </summary>
        public static EventHandler TimeUpdatedRegularly;
        public static EventHandler DateFormatChanged;
        public static EventHandler TimeFormatChanged;
        public static EventHandler CurrentDateChanged;

        #endregion

        #region SYSTEMTIME

        /// <summary>
        /// Mirrors the Win32 SYSTEMTIME: eight 16-bit fields in this order, laid out sequentially
        /// so SetLocalTime reads them as expected.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMTIME
        {
            public short Year;
            public short Month;
            public short DayOfWeek;
            public short Day;
            public short Hour;
            public short Minute;
            public short Second;
            public short Millisecond;
        }

        /// <summary>
        /// SetLastError lets the failure code be read with Marshal.GetLastWin32Error after a false
        /// return.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetLocalTime", SetLastError = true)]
        public static extern bool SetLocalTime(ref SYSTEMTIME st);
        #endregion 

        #region Instance

        /// <summary>
        /// Timer that refreshes the current date and time every second.
        /// </summary>
        private static DispatcherTimer _timer;

        /// <summary>
        /// Date Format( such as DateFormatMonthDayYear)
        /// </summary>
        public static string CurrentDateFormat
        {
            get
            {
                return _currentDateFormat;
            }
            // A change raises DateFormatChanged, and a non-empty format also recomputes
            // CurrentDate. An empty format raises the event but leaves CurrentDate as it was,
            // because CurrentDateWithFormat throws on empty input.
            set
            {
                if (_currentDateFormat != value)
                {
                    _currentDateFormat = value;
                    var handler = DateFormatChanged;
                    if (handler != null)
                    {
                        handler(null, EventArgs.Empty);
                    }
                    if (!string.IsNullOrEmpty(_currentDateFormat))
                    {
                        CurrentDate = CurrentDateWithFormat(CurrentDateFormat);
                    }
                }
            }
        }

        /// <summary>
        /// Time Format( 12Hours or 24Hours ) 
        /// </summary>
        public static string CurrentTimeFormat
        {
            get
            {
                return _currentTimeFormat;
            }
            // Only raises TimeFormatChanged; the hour fields follow the new format at the next
            // refresh.
            set
            {
                if (_currentTimeFormat != value)
                {
                    _currentTimeFormat = value;
                    var handler = TimeFormatChanged;
                    if (handler != null)
                    {
                        handler(null, EventArgs.Empty);
                    }
                }
            }
        }

        public static string CurrentDate
        {
            get
            {
                return _currentDate;
            }
            // Private, so only the format setter and the timer refresh change it.
            // CurrentDateChanged fires only when the text actually differs.
            private set
            {
                if (_currentDate != value)
                {
                    _currentDate = value;
                    var handler = CurrentDateChanged;
                    if (handler != null)
                    {
                        handler(null, EventArgs.Empty);
                    }
                }
            }
        }

        public static int CurrentHour
        {
            get;
            private set;
        }
        public static int CurrentMinute
        {
            get;
            private set;
        }
        public static int CurrentSecond
        {
            get;
            private set;
        }
        /// <summary>
        /// Updated only under the 12-hour format; under any other format it keeps its last value.
        /// </summary>
        public static TimeTt CurrentTt
        {
            get;
            private set;
        }

        #region private DateTime

        /// <summary>
        /// Gets the current local DateTime.
        /// </summary>
        private static DateTime CurrentDateTime
        {
            // ToLocalTime uses the cached local time zone, which SetTimeZone refreshes after a
            // change.
            get
            {
                return DateTime.UtcNow.ToLocalTime();
            }
        }

        #endregion

        #endregion

        #region Method

        public static void InitialTimer()
        {
            // Created with no dispatcher argument, so it ticks on the creating thread's
            // dispatcher, and the time events are raised there.
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += (sender, e) => UpdateDateTimeRegularly();
            _rebootAfterChangeTimeZone = ResourceManager.GetValue("TimeZone", "RebootAfterChangeTimeZone", false);
        }

        public static void InitialDateTime()
        {
            // Both formats must already be set. Otherwise only a warning is logged and the timer
            // stays stopped.
            if (!string.IsNullOrEmpty(CurrentDateFormat) && !string.IsNullOrEmpty(CurrentTimeFormat))
            {
                UpdateDateTimeRegularly();
                StartTimer();
            }
            else
            {
                Logger.WriteLineWarning("Invalid date time formate happened.");
            }
        }

        /// <summary>
        /// Stop timer for time display update and clear date time format
        /// </summary>
        public static void StopTimer()
        {
            // Clearing the formats makes InitialDateTime refuse to restart until both are set
            // again. Nothing happens if InitialTimer was never called.
            if (_timer != null)
            {
                _timer.Stop();
                CurrentDateFormat = string.Empty;
                CurrentTimeFormat = string.Empty;
            }
        }

        /// <summary>
        /// Start Timer for time display update
        /// </summary>
        private static void StartTimer()
        {
            if (_timer != null)
            {
                _timer.Start();
            }
        }

        private static void UpdateDateTimeRegularly()
        {
            // The clock is read once so the date and every time field come from the same instant.
            var currentTime = CurrentDateTime;
            var time = currentTime.Date.ToString(CurrentDateFormat);
            CurrentMinute = currentTime.Minute;
            CurrentSecond = currentTime.Second;
            // Hour 0 becomes 12 AM, 13 becomes 1 PM, and 12 stays 12 PM.
            if (CurrentTimeFormat == TimeFormatString12Hours)
            {
                if (currentTime.Hour == 0)
                {
                    CurrentHour = 12;
                }
                else if (currentTime.Hour > 12)
                {
                    CurrentHour = currentTime.Hour - 12;
                }
                else
                {
                    CurrentHour = currentTime.Hour;
                }
                // The marker is read with en-US culture so the comparison with "am" does not
                // depend on the user's culture.
                string meridian = currentTime.ToString("tt", new CultureInfo("en-US"));
                CurrentTt = "am" == meridian.ToLower() ? TimeTt.Am : TimeTt.Pm;
            }
            else
            {
                CurrentHour = currentTime.Hour;
            }

            // Set after the time fields, so CurrentDateChanged handlers already see the new hour
            // and minute.
            CurrentDate = time;
            var handler = TimeUpdatedRegularly;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// TryParse here uses the current culture, but ChangedLocalDateTime reparses the same
        /// string with ParseExact and CurrentDateFormat, so it must match that format exactly.
        /// Otherwise the change is only logged. The current time fields and CurrentTt are passed
        /// on, so only the date changes.
        /// </summary>
        public static bool TryChangedLocalDate(string date)
        {
            if (string.IsNullOrEmpty(date))
                return false;
            DateTime dt;
            if (DateTime.TryParse(date, out dt))
            {
                // Acts only when the parsed date, formatted, differs from the date shown.
                if (dt.ToString(CurrentDateFormat) != CurrentDate)
                {
                    _timer.Stop();
                    ChangedLocalDateTime(date, CurrentHour, CurrentMinute, CurrentSecond, CurrentTt);
                    _timer.Start();
                }
            }
            return false;
        }

        /// <summary>
        /// Changes the local time
        /// </summary>
        public static bool ChangedLocalTime(int hour, int minute, int second, TimeTt tt)
        {
            // CurrentDate is already in CurrentDateFormat, so ParseExact in ChangedLocalDateTime
            // accepts it.
            return ChangedLocalDateTime(CurrentDate, hour, minute, second, tt);
        }

        /// <summary>
        /// Changes the local date time.
        /// </summary>
        /// <remarks>
        /// If only time changed so the date passed into is "CurrentDate" \
        /// If only date changed so the time passed into are "CurrentTime" parameters
        /// </remarks>
        public static bool ChangedLocalDateTime(string date, int hour, int minute, int second, TimeTt tt)
        {
            if (string.IsNullOrEmpty(date))
                return false;
            try
            {
                // 12-hour input becomes 24-hour: 3 PM gives 15, 12 PM stays 12, 12 AM gives 0, and
                // other AM hours are unchanged. Under any other format, tt is ignored.
                if (CurrentTimeFormat == TimeFormatString12Hours)
                {
                    if (tt == TimeTt.Pm)
                    {
                        if (hour < 12)
                        {
                            hour += 12;
                        }
                    }
                    else
                    {
                        if (hour == 12)
                        {
                            hour = 0;
                        }
                    }
                }
                //Parse the date parameter in the format given by the app
                var dateParseResult = DateTime.ParseExact(date, CurrentDateFormat, CultureInfo.CurrentUICulture);
                //return true or false if the time and date were changed
                return SetLocalDateTime(dateParseResult.Year, dateParseResult.Month, dateParseResult.Day, hour, minute,
                                        second);
            }
            catch (Exception ex)
            {
                // A date that does not match CurrentDateFormat, or any other failure, is logged
                // here and returns false.
                Logger.WriteLineError("Change date time error: {0}", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Updates the system clock
        /// </summary>
        private static bool SetLocalDateTime(int year, int month, int day, int hour, int minute, int second)
        {
            // Make a SYSTEMTIME struct and pass that into the Win32 call
            var st = new SYSTEMTIME();
            // Each value is cast to a 16-bit field; DayOfWeek and Millisecond stay zero.
            st.Year = (short)year;
            st.Month = (short)month;
            st.Day = (short)day;

            st.Hour = (short)hour;
            st.Minute = (short)minute;
            st.Second = (short)second;



            // Invoke the SetLocalTime API
            return SetLocalTime(ref st);

        }

        /// <summary>
        /// Converts current date time to the specific format display string date time
        /// </summary>
        private static string CurrentDateWithFormat(string format)
        {
            // Callers reach this only with a non-empty format, since the CurrentDateFormat setter
            // checks first.
            if (string.IsNullOrEmpty(format))
            {
                Logger.WriteLineError("Invalid date format.");
                throw new Exception("Invalid date format");
            }
            // Installs a copy of the current culture, with this format as its short date pattern,
            // on the calling thread. Later culture-based date output on that thread then uses the
            // app's format.
            var ci = CultureInfo.CreateSpecificCulture(CultureInfo.CurrentCulture.Name);
            ci.DateTimeFormat.ShortDatePattern = format;
            Thread.CurrentThread.CurrentCulture = ci;
            var currentTime = DateTime.UtcNow;
            currentTime = currentTime.ToLocalTime();
            return currentTime.ToString(format, CultureInfo.CurrentUICulture);
        }

        #region SetTimeZone (using CLI:tzutil)

        /// <summary>
        /// Sets the time zone of the device
        /// </summary>
        public static bool SetTimeZone(TimeZoneInfo timeZoneInfo)
        {
            // Needs a time zone with a non-empty Id; otherwise it returns false without running
            // anything.
            if (timeZoneInfo == null || string.IsNullOrEmpty(timeZoneInfo.Id))
                return false;
            // When a restart will follow, the user must press OK, and pending settings are
            // force-saved before the zone changes. Cancel returns false with nothing changed.
            if (_rebootAfterChangeTimeZone)
            {
                string text = "RestartAppConfirmInfo_old";

                var msr = ServiceManager.Instance.GetService<IMessageBoxService>();
                var result = msr.ShowMessageBox("Warning", text, Infrastructure.Enums.MessageBoxButtonEnum.OKCancel, true);
                
                if (result != Infrastructure.Enums.MessageBoxResultExtend.OK)
                {
                    return false;
                }

                var sysSettingManger = ServiceManager.Instance.GetService<ISystemSettingManager>();
                if (sysSettingManger != null) sysSettingManger.RaiseForceSaveModified();
            }

            // Runs "tzutil /s" hidden, with the zone Id in quotes, and waits for it to exit; exit
            // code 0 counts as success.
            var process = new System.Diagnostics.Process
            {
                StartInfo =
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    FileName = "tzutil.exe"
                    , Arguments = string.Format("/s \"{0}\"", timeZoneInfo.Id)
                }
            };
            process.Start();
            process.WaitForExit();

            //restart Application
            if (process.ExitCode == 0)
            {
                // Drops cached zone data so local-time conversions, CurrentDateTime included, use
                // the new zone.
                TimeZoneInfo.ClearCachedData();

                if (_rebootAfterChangeTimeZone)
                {
                    TryRestartOs();
                }

                return true;
            }
            else
            {
                Logger.WriteLineError("tzutil failed with code : {0}", process.ExitCode);
                
                return false;
            }
        }

        /// <summary>
        /// Only logs an error when no host manager is registered. Otherwise it calls
        /// CommitanddisalbeIF on IHormManager when that service exists, asks the WPF application to
        /// shut down, then runs the host's "ShutDown.vbs" script.
        /// </summary>
        public static void TryRestartOs()
        {
            // Restart should be done by HostServiceManager
            IHostManager hm = ServiceManager.Instance.GetService<IHostManager>();
            if (hm != null)
            {
                var wrapperManager = ServiceManager.Instance.GetService<Alsaren.Infrastructure.UtilityService.IHormManager>();
                if (wrapperManager != null)
                    wrapperManager.CommitanddisalbeIF();
                System.Windows.Application.Current.Shutdown();
                hm.RunScript("ShutDown.vbs", "");
            }
            else
            {
                Logger.WriteLineError("There is no RestartOs command .");
            }
        }

        #endregion
        #endregion
    }
}
