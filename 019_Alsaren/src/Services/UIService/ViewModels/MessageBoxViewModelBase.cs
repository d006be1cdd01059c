/*
 * Holds the title and info text shared by the message-box view models, and raises a property
 * change on every set, even when the value is unchanged.
 */
namespace Alsaren.Services.UIService.ViewModels
{
    using Alsaren.Infrastructure.ViewModels;

    public class MessageBoxViewModelBase : ViewModel
    {
        private string _info;

        private string _title;

        public string Info
        {
            get
            {
                return _info;
            }
            set
            {
                _info = value;
                RaisePropertyChanged(() => Info);
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }
    }
}
