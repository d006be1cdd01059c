using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// An application of a probe. A user-defined one can be renamed: finishing the rename keeps
    /// the typed name, or gives back the last name when nothing but blanks was typed.
    /// </summary>
    public class ApplicationViewModel : ViewModel
    {
        private string _name;
        private string _committedName;

        public ApplicationViewModel(string name, bool isUserDefined)
        {
            _name = _committedName = name;
            IsUserDefined = isUserDefined;
            FinishRenameCommand = new RelayCommand(OnFinishRename);
        }

        public bool IsUserDefined { get; }

        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(() => Name);
                }
            }
        }

        public ICommand FinishRenameCommand { get; }

        private void OnFinishRename()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                Name = _committedName;
            }
            else
            {
                _committedName = Name;
            }
        }
    }
}
