namespace Alsaren.Infrastructure.ViewModels
{
    /// <summary>
    /// Base of the workstation's view models (IViewModel): a Description, shown as Display, and
    /// IsEnabled and IsVisible, both true at first. A change raises PropertyChanged and calls the
    /// matching On…Changed hook; OnIsVisibleChanging decides the visibility that is applied.
    /// </summary>
    public abstract class ViewModel : NotificationObject, IViewModel
    {
        private string _description;
        private bool _isEnabled = true;
        private bool _isVisible = true;

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(() => Description);
                    RaisePropertyChanged(() => Display);
                    OnDescriptionChanged();
                }
            }
        }

        /// <summary>
        /// Reads through GeIsEnabled, so a subclass can add its own conditions.
        /// </summary>
        public bool IsEnabled
        {
            get { return GeIsEnabled(); }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged(() => IsEnabled);
                    OnIsEnabledChanged();
                }
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                value = OnIsVisibleChanging(value);
                if (_isVisible != value)
                {
                    _isVisible = value;
                    RaisePropertyChanged(() => IsVisible);
                    OnIsVisibleChanged();
                }
            }
        }

        public string Display
        {
            get { return GetDisplay(); }
        }

        protected virtual string GetDisplay()
        {
            return Description;
        }

        protected virtual void OnDescriptionChanged()
        {
        }

        protected virtual bool GeIsEnabled()
        {
            return _isEnabled;
        }

        protected virtual void OnIsEnabledChanged()
        {
        }

        /// <summary>
        /// Returns the visibility to apply for the one asked for.
        /// </summary>
        protected virtual bool OnIsVisibleChanging(bool isVisible)
        {
            return isVisible;
        }

        protected virtual void OnIsVisibleChanged()
        {
        }
    }
}
