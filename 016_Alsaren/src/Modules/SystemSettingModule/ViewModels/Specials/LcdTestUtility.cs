/*
 * Holds a fixed catalog of named LCD test images mapped to file paths, tracks which one is
 * selected, and clears the selection automatically after ten seconds. Setting SelectedItem to a
 * catalog key, or to null or empty, stores the value, restarts or stops a dispatcher timer, and
 * raises LcdTestSelectedItemChanged. Unknown keys are only logged. When the timer fires, OnTimeOut
 * sets the selection to null through the same setter, so listeners see the timeout as an ordinary
 * change. SelecteValue maps the current key to its image path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    /// <summary>
    /// LCD test utility.
    /// </summary>
    public class LcdTestUtility
    {
        #region Fields

        /// <summary>
        /// Maps a display name to a full image path; Dictionary.Add throws on a duplicate key, so
        /// every name added in Initialize must be unique.
        /// </summary>
        private readonly Dictionary<string, string> _lcdTestItems = new Dictionary<string, string>();
        private DispatcherTimer _dispatcherTimer;
        /// <summary>
        /// The timeout in milliseconds: 10*1000 = 10000 ms, which is 10 s.
        /// </summary>
        private const int MaximumLcdTestTime = 10*1000; //10 seconds

        private string _selectedItem;

        #endregion

        #region Properties

        /// <summary>
        /// Gets available LCD test images.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> LcdTestItems
        {
            get { return _lcdTestItems; }
        }

        /// <summary>
        /// Gets or sets lcd test selected item.
        /// </summary>
        public string SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Assigning the value that is already selected raises no event and does not
                // restart the timer, so it does not extend the timeout.
                if (_selectedItem != value)
                {
                    // Null or empty clears the selection; any other value must be a catalog key.
                    if (string.IsNullOrEmpty(value) || _lcdTestItems.ContainsKey(value))
                    {
                        _selectedItem = value;
                        OnLcdTestSelectedItemChanged();
                    }
                    else
                    {
                        // An unknown name leaves the current selection and timer unchanged and
                        // raises no event.
                        Logger.WriteLineError("Selected lcd test{0} is not available.", value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the specific selected value.
        /// </summary>
        public string SelecteValue
        {
            get
            {
                var value = string.Empty;

                if (string.IsNullOrEmpty(SelectedItem))
                {
                    return value;
                }

                // Because the setter only stores catalog keys, this lookup finds a path; for a
                // missing key TryGetValue would set value to null.
                _lcdTestItems.TryGetValue(_selectedItem, out value);

                return value;
            }
        }

        #endregion

        #region Internal Constructors

        internal LcdTestUtility()
        {
            Initialize();
        }

        private void Initialize()
        {
            // The folder is resolved relative to ServiceManager.RootPath, one level up and then
            // into etc\systemsetting\LCDTests.
            var lcdTestRelativePath = Path.Combine(ServiceManager.RootPath, "..\\etc\\systemsetting\\LCDTests");

            _lcdTestItems.Add("Gradient-H", Path.Combine(lcdTestRelativePath, "gradient-h.png"));
            _lcdTestItems.Add("Color Bands", Path.Combine(lcdTestRelativePath, "colorbands.png"));
            _lcdTestItems.Add("Response Time Ref", Path.Combine(lcdTestRelativePath, "response_time_ref_2.png"));
            _lcdTestItems.Add("Sub Pixel Font", Path.Combine(lcdTestRelativePath, "subpixel-font.png"));
            _lcdTestItems.Add("White", Path.Combine(lcdTestRelativePath, "whitetest.png"));
            _lcdTestItems.Add("Inversion All", Path.Combine(lcdTestRelativePath, "inversion-all.png"));
            _lcdTestItems.Add("Response", Path.Combine(lcdTestRelativePath, "response_time_2.png"));
            _lcdTestItems.Add("Sharpness D", Path.Combine(lcdTestRelativePath, "sharpness-d.png"));
            _lcdTestItems.Add("Black", Path.Combine(lcdTestRelativePath, "blacktest.png"));
        }

        #endregion

        #region Event

        /// <summary>
        /// Raised when SelectedItem changed.
        /// </summary>
        public event EventHandler LcdTestSelectedItemChanged;

        #endregion

        #region Private Methods

        /// <summary>
        /// Handle Selected Item changed events.
        /// </summary>
        private void OnLcdTestSelectedItemChanged()
        {
            // This test uses != null, so an empty string counts as a selection and starts the
            // timer; only null stops it.
            if (SelectedItem != null)
            {
                StartTestWindowMonitor();
            }
            else
            {
                StopTestWindowMonitor();
            }

            // The handler is copied to a local before the null check, so it cannot be removed
            // between the check and the call.
            var handler = LcdTestSelectedItemChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Start a timer for auto close lcd test image.
        /// </summary>
        private void StartTestWindowMonitor()
        {
            if (_dispatcherTimer != null)
            {
                // Calling Stop and then Start restarts the interval, so switching from one image
                // to another gives the new image a full 10 s.
                _dispatcherTimer.Stop();
                _dispatcherTimer.Start();
            }
            else
            {
                // The timer is created on the first selection and reused until
                // StopTestWindowMonitor discards it.
                _dispatcherTimer = DispatcherTimerHelper.StartNewWithHandle(OnTimeOut,
                    TimeSpan.FromMilliseconds(MaximumLcdTestTime), DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Handle on wait time out event.
        /// </summary>
        private void OnTimeOut()
        {
            // Setting null through the property stops and discards the timer and notifies
            // listeners, which hides the exit button.
            SelectedItem = null;
        }

        /// <summary>
        /// Stop auto close monitor.
        /// </summary>
        private void StopTestWindowMonitor()
        {
            if (_dispatcherTimer != null)
            {
                _dispatcherTimer.Stop();
                // Setting the field to null means the next selection creates a fresh timer instead
                // of restarting this one.
                _dispatcherTimer = null;
            }
        }
        #endregion
    }
}
