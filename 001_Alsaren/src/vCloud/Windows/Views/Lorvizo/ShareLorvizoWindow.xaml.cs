using System;
using System.Windows;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Views.Lorvizo
{
    public partial class ShareLorvizoWindow
    {
        public ShareLorvizoWindow() : base(true, null)
        {
            InitializeComponent();
            // The header is registered as a caption element, presumably so the window can be
            // dragged by it.
            CaptionElements = new FrameworkElement[] { Header };
        }

        /// <summary>
        /// Handles the preview (tunneling) press, so the copy runs before the TextBlock or any
        /// child sees the click. A DataContext that is not a ShareLorvizoPageViewModel copies
        /// nothing and shows no hint.
        /// </summary>
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var ui = AppManager.Instance.GetManager<IUIManager>();
            // Clipboard access can throw when another process holds the clipboard; that case is
            // logged and shown as a failure hint instead of propagating.
            try
            {
                var vm = DataContext as ShareLorvizoPageViewModel;
                if (vm != null)
                {
                    Clipboard.SetDataObject(vm.ShareUrl);
                    ui.ShowHintMessage(TranslateHelper.Translate("CopySuccess"));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Copy share link failed:{0}", ex));
                ui.ShowHintMessage(TranslateHelper.Translate("CopyFailed"));
            }
        }
    }
}
