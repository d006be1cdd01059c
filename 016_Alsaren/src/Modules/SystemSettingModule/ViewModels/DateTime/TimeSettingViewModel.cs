/*
 * Edits the system clock's time of day in a popup. The constructor snapshots the current date,
 * hour, minute, second and AM/PM from SpecificSettings.SystemDateTime. The Hour, Minute and Second
 * setters validate text input and refresh IsValidTime. The confirm command writes a new time only
 * when it differs from that snapshot. Both confirm and cancel end by raising WindowClosed, and the
 * format string "hh:mm tt" switches both the hour range and the AM/PM toggle.
 */
using System;
using System.Windows.Input;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.InputServices;
using Alsaren.Services.SystemServices;
using SpecificSettings = Alsaren.Services.SystemServices.SpecificSettings;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.DateTime
{
    public class TimeSettingViewModel : NamedViewModelBase
    {
        /// <summary>
        /// Raised with a null sender and fresh EventArgs at the end of both the confirm and the
        /// cancel path.
        /// </summary>
        public EventHandler WindowClosed;

        private string _hour;
        private string _minute;
        private string _second;

        /// <summary>
        /// Time read at construction; IsDataChanged compares the edited fields against it, so
        /// confirming without edits does not write the clock.
        /// </summary>
        private TimeSettingArgs _originArgs;

        /// <summary>
        /// True only while all three fields hold text; CheckTimeValid keeps it in step after each
        /// field change.
        /// </summary>
        private bool _isValidTime;

        public string Hour
        {
            get { return _hour; }
            set
            {
                // Empty or null text skips validation and is stored, which leaves IsValidTime
                // false. Non-empty text must parse as an integer in range, or the setter throws
                // before storing and the old value stays. With "hh:mm tt" the range is 1 to 12, so
                // "0" or "13" throw; otherwise it is 0 to 23, so "24" throws.
                if (_hour != value)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        if (SpecificSettings.SystemDateTime.CurrentTimeFormat == "hh:mm tt")
                        {
                            int hour12;
                            if (int.TryParse(value, out hour12))
                            {
                                if ((hour12 <= 0) || (hour12 > 12))
                                {
                                    throw new InvalidOperationException("Hour should be 1 to 12.");
                                }
                            }
                            else
                            {
                                throw new InvalidOperationException("Hour should be 1 to 12.");
                            }
                        }
                        else
                        {
                            int hour24;
                            if (int.TryParse(value, out hour24))
                            {
                                if ((hour24 < 0) || (hour24 > 23))
                                {
                                    throw new Exception("Hour should be 0 to 23.");
                                }
                            }
                            else
                            {
                                throw new Exception("Hour should be 0 to 23.");
                            }
                        }
                    }

                    // Storing, notifying and revalidating come after the checks, so a rejected
                    // value never reaches the binding or IsValidTime.
                    _hour = value;
                    RaisePropertyChanged(() => Hour);
                    CheckTimeValid();
                }
            }
        }

        public string Minute
        {
            get { return _minute; }
            set
            {
                if (_minute != value)
                {
                    // Same rule as Hour with range 0 to 59: "60" or "ab" throw and the stored
                    // value is kept, while empty text is stored and makes IsValidTime false.
                    if (!string.IsNullOrEmpty(value))
                    {
                        int minute;
                        if (int.TryParse(value, out minute))
                        {
                            if ((minute < 0) || (minute > 59))
                            {
                                throw new Exception("Minute should be 0 to 59.");
                            }
                        }
                        else
                        {
                            throw new Exception("Minute should be 0 to 59.");
                        }
                    }

                    _minute = value;
                    RaisePropertyChanged(() => Minute);
                    CheckTimeValid();
                }
            }
        }

        public string Second
        {
            get { return _second; }
            set
            {
                if (_second != value)
                {
                    // Same validation as Minute, 0 to 59.
                    if (!string.IsNullOrEmpty(value))
                    {
                        int second;
                        if (int.TryParse(value, out second))
                        {
                            if ((second < 0) || (second > 59))
                            {
                                throw new Exception("Second should be 0 to 59.");
                            }
                        }
                        else
                        {
                            throw new Exception("Second should be 0 to 59.");
                        }
                    }

                    _second = value;
                    RaisePropertyChanged(() => Second);
                    CheckTimeValid();
                }
            }
        }

        public bool IsValidTime
        {
            get { return _isValidTime; }
            set
            {
                if (value != _isValidTime)
                {
                    _isValidTime = value;
                    RaisePropertyChanged(() => IsValidTime);
                }
            }
        }

        public ICommand TimeChangeConfirmed { get; private set; }
        public ICommand TimeChangeCancelled { get; private set; }

        public BoolViewModel Tt { get; private set; }

        public TimeSettingViewModel(string name)
            : base(name)
        {
            // The snapshot is taken first, then its values go through the setters so they pass the
            // same validation and trigger CheckTimeValid. ToString adds no leading zero, so hour 9
            // becomes "9".
            _originArgs = new TimeSettingArgs();

            _originArgs.Date = SpecificSettings.SystemDateTime.CurrentDate;
            _originArgs.Hour = SpecificSettings.SystemDateTime.CurrentHour;
            _originArgs.Minute = SpecificSettings.SystemDateTime.CurrentMinute;
            _originArgs.Second = SpecificSettings.SystemDateTime.CurrentSecond;
            _originArgs.Tt = SpecificSettings.SystemDateTime.CurrentTt;

            Hour = _originArgs.Hour.ToString();
            Minute = _originArgs.Minute.ToString();
            Second = _originArgs.Second.ToString();

            // Tt is the AM/PM toggle, visible only in 12-hour format, where index 0 means am and 1
            // means pm. UpdateValue is called only when the current index differs from the
            // snapshot's AM/PM.
            Tt = new BoolViewModel("tt");

            if (SpecificSettings.SystemDateTime.CurrentTimeFormat == "hh:mm tt")
            {
                Tt.IsVisible = true;

                if (_originArgs.Tt == SpecificSettings.TimeTt.Am)
                {
                    if (Tt.Index != 0)
                    {
                        Tt.UpdateValue("am", 0);
                    }
                }
                else
                {
                    if (Tt.Index != 1)
                    {
                        Tt.UpdateValue("pm", 1);
                    }
                }
            }
            else
            {
                Tt.IsVisible = false;
            }

            TimeChangeConfirmed = new Command("Confirm", OnTimeChangeConfirmedExecute);
            TimeChangeCancelled = new Command("Close", OnTimeSetingClosed);
        }

        /// <summary>
        /// Only checks for non-empty text; the setters already reject non-empty values that do not
        /// parse or are out of range, so non-empty here also means acceptable.
        /// </summary>
        private void CheckTimeValid()
        {
            IsValidTime = !string.IsNullOrEmpty(Hour)
                && !string.IsNullOrEmpty(Minute) && !string.IsNullOrEmpty(Second);
        }

        private void OnTimeSetingClosed(object para)
        {
            if(WindowClosed != null)
            {
                WindowClosed(null, new EventArgs());
            }
        }

        /// <summary>
        /// Writes the time only when IsDataChanged reports a difference, mapping a checked toggle
        /// to Pm and an unchecked one to Am. A failed write is logged, and the window is closed
        /// whether or not anything was written.
        /// </summary>
        private void OnTimeChangeConfirmedExecute(object para)
        {
            if (IsDataChanged())
            {
                if (!SpecificSettings.SystemDateTime.ChangedLocalTime(int.Parse(Hour), int.Parse(Minute), int.Parse(Second),
                                    Tt.IsChecked ? SpecificSettings.TimeTt.Pm : SpecificSettings.TimeTt.Am))
                {
                    Logger.WriteLineError("Changed Local DateTime failed!");
                }
            }

            OnTimeSetingClosed(para);
        }

        /// <summary>
        /// Compares the parsed fields with the snapshot. The AM/PM part counts only in 12-hour
        /// format: it compares the snapshot Tt's integer value with 1 when the toggle is checked
        /// and 0 otherwise. Example: with snapshot 10:30:00 Am, unchanged fields and a checked
        /// toggle, 0 != 1 gives true.
        /// </summary>
        private bool IsDataChanged()
        {
            RaisePropertyChanged(() => Hour);
            if ( _originArgs.Hour != int.Parse(Hour) || _originArgs.Minute != int.Parse(Minute) || _originArgs.Second != int.Parse(Second)
                 || ((int)_originArgs.Tt != (Tt.IsChecked ? 1 : 0) && SpecificSettings.SystemDateTime.CurrentTimeFormat == "hh:mm tt"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Value-type snapshot of the system time taken in the constructor; Date is recorded
        /// alongside the time fields.
        /// </summary>
        private struct TimeSettingArgs
        {
            public string Date { get; set; }
            public int Hour { get; set; }
            public int Minute { get; set; }
            public int Second { get; set; }
            public SpecificSettings.TimeTt Tt { get; set; }
        }
    }
}
