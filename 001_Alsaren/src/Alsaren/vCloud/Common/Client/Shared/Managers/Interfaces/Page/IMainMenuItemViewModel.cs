/*
 * Main menu entry: a disposable page view model offering a click command, image bytes and the
 * plugin type it belongs to.
 */
using System;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page
{
    public interface IMainMenuItemViewModel : IPageViewModel, IDisposable
    {
        ICommand ClickCommand { get; }

        byte[] ImageSource { get; }

        PluginType PluginType { get; }
    }
}
