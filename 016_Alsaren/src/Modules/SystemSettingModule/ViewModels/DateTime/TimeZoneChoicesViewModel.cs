/*
 * Lists the system time zones as choices and applies a selection to the system clock. The
 * constructor numbers TimeZoneInfo.GetSystemTimeZones in order. UpdateValues turns that map into
 * display names with the local zone preselected. OnIndexChanging accepts a new index at once but
 * sets the zone a quarter second later, reverting the index if SetTimeZone fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;
using SpecificSettings = Alsaren.Services.SystemServices.SpecificSettings;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.DateTime
{
    public class TimeZoneChoicesViewModel : ChoicesViewModel
    {
        private Dictionary<int, TimeZoneInfo> _timezoneInfos;

        public TimeZoneChoicesViewModel(string name)
            : base(name, false)
        {
            _timezoneInfos = new Dictionary<int, TimeZoneInfo>();

            ReadOnlyCollection<TimeZoneInfo> timezones = TimeZoneInfo.GetSystemTimeZones();
            int i = 0;
            foreach (var systemTimeZone in timezones)
            {
                _timezoneInfos.Add(i, systemTimeZone);
                i++;
            }
        }

        /// <summary>
        /// The passed display values are not used; the list comes from the stored zones. The local
        /// zone is found by StandardName, the last match wins, and index stays 0 when none matches.
        /// The shown label is always TimeZoneInfo.Local.DisplayName.
        /// </summary>
        public override void UpdateValues(params string[] displayValues)
        {
            if (_timezoneInfos != null)
            {
                IList<string> values = new List<string>();
                int i = 0;
                int index = 0;
                foreach (var timezone in _timezoneInfos)
                {
                    if (TimeZoneInfo.Local.StandardName == timezone.Value.StandardName)
                    {
                        index = i;
                    }

                    values.Add(timezone.Value.DisplayName);
                    i++;
                }

                base.UpdateValues(values.ToArray());
                base.UpdateValue(TimeZoneInfo.Local.DisplayName, index);
            }
        }

        protected override void OnIndexChanging(int index)
        {
            int oldIndex = Index;

            base.OnIndexChanging(index);

            // Each change gets a new one-shot timer. The tick stops it and reads Index at that
            // moment, so the zone applied is the selection current then. Reverting goes through
            // base.OnIndexChanging, so it does not start a further timer.
            DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Send)
            {
                Interval = TimeSpan.FromMilliseconds(250)
            };

            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                if (!SpecificSettings.SystemDateTime.SetTimeZone(_timezoneInfos[Index]))
                {
                    base.OnIndexChanging(oldIndex);
                }
            };

            timer.Stop();
            timer.Start();
        }
    }
}
