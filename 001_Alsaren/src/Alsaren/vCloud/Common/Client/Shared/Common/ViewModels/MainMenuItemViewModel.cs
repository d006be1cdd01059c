/*
 * Base for main-menu entries: the click command calls an overridable handler that does nothing by
 * default, and the icon is loaded on first access by the name of the plugin type and then cached.
 */
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    public abstract class MainMenuItemViewModel : BasePageViewModel, IMainMenuItemViewModel
    {

        private byte[] _imageSource;
        public ICommand ClickCommand { get; }

        public byte[] ImageSource => _imageSource ??( _imageSource = Alsaren.vCloud.Common.Client.Shared.Common.Utilities.LoadImageHelper.LoadImageBytes(PluginType.ToString(), false));

        /// <summary>
        /// ImageSource reads this on first access and keeps a loaded image, so it should be set
        /// before then.
        /// </summary>
        public PluginType PluginType { get; protected set; }

        protected MainMenuItemViewModel()
        {
            ClickCommand = new RelayCommand(OnClickMenuItem);
        }

        protected virtual void OnClickMenuItem(object o)
        {
        }
    }
}
