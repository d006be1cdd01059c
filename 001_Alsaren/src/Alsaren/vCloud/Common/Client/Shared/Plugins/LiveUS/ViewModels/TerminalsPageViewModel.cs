/*
 * Backs the Live menu entry. It supplies the entry's icon bytes and plugin type, and its click
 * command opens the terminals page for this view model and then loads terminals.
 */
using System;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels
{
    public class TerminalsPageViewModel : TerminalsBaseViewModel, ITerminalsPageViewModel
    {
        #region Fields

        private byte[] _imageSource;

        #endregion

        public ICommand ClickCommand { get; }

        #region Public Properties

        /// <summary>
        /// Loaded on the first read and cached, so later reads reuse the same array.
        /// </summary>
        public byte[] ImageSource => _imageSource ?? (_imageSource = LoadImageHelper.LoadImageBytes("Live"));

        public PluginType PluginType => PluginType.Live;

        #endregion

        #region Public Overrides

        public TerminalsPageViewModel()
        {
            ClickCommand = new RelayCommand(OnClickMenuItem);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Declared async void because a command invokes it, so no caller can observe failures; the
        /// catch logs any exception thrown here.
        /// </summary>
        private async void OnClickMenuItem()
        {
            try
            {
                await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<ITerminalsPageViewModel>(this);
                // Runs only after the page show completes; if showing the page throws, terminals
                // are not loaded.
                LoadTerminals(false);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show Terminals page ex:{ex}");
            }
        }

        #endregion
    }
}
