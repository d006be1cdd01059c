/*
 * Serves as the base for activable menu entries: it shows a header by default and offers a
 * ClickToStart button whose click runs OnExecuteClickToStart. By default that only hides the
 * button; subclasses override it to start their own work.
 */
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure
{
    public class MenuItemViewModel : ActivableViewModel
    {
        private bool _isHeaderVisible;

        public ButtonCommand ClickToStart { get; private set; }

        protected MenuItemViewModel()
        {
            IsHeaderVisible = true;
            ClickToStart = new ButtonCommand("ClickToStart", OnExecuteClickToStart);
        }

        /// <summary>
        /// Virtual so derived menus can replace the hide-only behavior, as the Measure menu does by
        /// setting IsActive.
        /// </summary>
        protected virtual void OnExecuteClickToStart(object o)
        {
            ClickToStart.IsVisible = false;
        }

        public bool IsHeaderVisible
        {
            get { return _isHeaderVisible; }
            set
            {
                if (_isHeaderVisible != value)
                {
                    _isHeaderVisible = value;
                    RaisePropertyChanged(() => IsHeaderVisible);
                }
            }
        }
    }
}
