/*
 * Holds a keyed item-detail view model whose navigate command does nothing unless a subclass
 * overrides the handler, plus a button command whose image is loaded by name on first access and
 * then cached.
 */
using System.Windows.Input;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    public class ItemDetailBaseViewModel : ViewModel
    {
        public ICommand NavigateCommand { get; }

        public string Key { get; }

        public ItemDetailBaseViewModel(string key)
        {
            Key = key;
            NavigateCommand = new ButtonCommand(OnNavigateCommandExecute, string.Empty);
        }

        protected virtual void OnNavigateCommandExecute(object obj)
        {
        }
    }

    public class ImageCommand : ButtonCommand
    {
        private byte[]  _imageBytes;
        private readonly string _imageName;

        public ImageCommand(string imageName, System.Action<object> executeAction, string description = "",
            System.Func<object, bool> canExecuteFunc = null)
            : base(executeAction, description, canExecuteFunc)
        {
            _imageName = imageName;
        }

        /// <summary>
        /// A null result from the loader is not cached, so the next access tries to load again.
        /// </summary>
        public byte[] ImageBytes => _imageBytes ?? (_imageBytes = Utilities.LoadImageHelper.LoadImageBytes(_imageName, false));
    }
}
