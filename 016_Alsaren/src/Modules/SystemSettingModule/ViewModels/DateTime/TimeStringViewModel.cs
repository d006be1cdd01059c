/*
 * Shows the current system time as a read-only string and opens the time editor on request. The
 * constructor subscribes to SystemDateTime.TimeUpdatedRegularly, and each update reformats Value
 * from the live Hour, Minute, Second and Tt properties. The enter command only raises
 * PopupTimeSettingWindow, leaving the editor to whoever handles that event.
 */
using System;
using System.Windows.Input;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.InputServices;
using Alsaren.Services.SystemServices;
using SpecificSettings = Alsaren.Services.SystemServices.SpecificSettings;
using KeypadIndication = System.Windows.Input.Key;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.DateTime
{
    public class TimeStringViewModel : SingleStringViewModel
    {
        public EventHandler PopupTimeSettingWindow;

        public ICommand TimeEnterCommand { get; private set; }

        /// <summary>
        /// Each getter reads SystemDateTime on every access, so the formatted text shows whatever
        /// the service holds at that moment.
        /// </summary>
        public int Hour { get { return SpecificSettings.SystemDateTime.CurrentHour; } }
        public int Minute { get { return SpecificSettings.SystemDateTime.CurrentMinute; } }
        public int Second { get { return SpecificSettings.SystemDateTime.CurrentSecond; } }
        public SpecificSettings.TimeTt Tt { get { return SpecificSettings.SystemDateTime.CurrentTt; } }

        public TimeStringViewModel(string name, int maxLength = 8)
            : base(name, maxLength, false)
        {
            TimeEnterCommand = new Command("EnterTime", OnEnterTimeExecute);
            // Register time updated event.
            SpecificSettings.SystemDateTime.TimeUpdatedRegularly += OnTimeUpdatedRegularly;
        }

        private void OnEnterTimeExecute(object time)
        {
            if (PopupTimeSettingWindow != null)
            {
                PopupTimeSettingWindow(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Pads each part to two digits with spaced colons, so 9:05:03 becomes "09 : 05 : 03". In
        /// "hh:mm tt" format the translated AM/PM name is appended after a space.
        /// </summary>
        private void OnTimeUpdatedRegularly(object sender, EventArgs args)
        {
            if (SpecificSettings.SystemDateTime.CurrentTimeFormat == "hh:mm tt")
            {
                Value = string.Format("{0:D2} : {1:D2} : {2:D2} {3}", Hour, Minute, Second, TranslateHelper.Translate(Tt.ToString(), true, false));
            }
            else
            {
                Value = string.Format("{0:D2} : {1:D2} : {2:D2}", Hour, Minute, Second);
            }
        }
    }
}
