using System;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    /// <summary>
    /// Written for the build (declared nowhere; the carotid comment menu and results window use it): a button
    /// command that also shows an on/off state, which its handler toggles.
    /// </summary>
    public class ToggleCommand : ButtonCommand
    {
        private bool _isChecked;

        public ToggleCommand(Action<object> execute, string description = "") : base(execute, description)
        {
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged(() => IsChecked);
                }
            }
        }
    }
}
