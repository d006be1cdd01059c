/*
 * Offers extra ways to transfer the images as a reorderable list of buttons for Bluetooth, e-mail
 * and DVD. Each button opens its own window through IUiService and passes the inherited Images as
 * its argument. The Bluetooth and e-mail buttons are visible only when the optional-feature app
 * setting reads exactly "1", with "0" as the default. ItemDroppedCommand moves a button within
 * CommandCollection when it is dragged to a new slot, and UnRegister forwards to the base class's
 * UnRegisterEvent.
 */
using System.Collections.ObjectModel;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.View.TransferImages
{
    public class MoreTransferOptionViewModel : SaveImagePanelViewModel
    {
        public ObservableCollection<ButtonCommand> CommandCollection { get; private set; }

        public string WindowTitle { get; private set; }

        public MoreTransferOptionViewModel(ObservableCollection<ViewModeImage> images)
            : base(images)
        {
            CommandCollection = new ObservableCollection<ButtonCommand>();
            WindowTitle = "MoreTansferOptionWindow";
            ButtonCommand button = new ButtonCommand("SendViaBluetooth", OnOpenBluetoothWindow, null, null)
            {
                IsEnabled = true,
                Description = "SendViaBluetoothDetail",
                Icon = IconEnum.Bluetooth,
                IsVisible = "1" == ResourceManager.AppSettings("Product-OptionalFeatures", "Support Mobile data transmission via Bluetooth and E-Mail", "0")
            };
            CommandCollection.Add(button);
            button = new ButtonCommand("SendViaEmail", OnOpenEmailWindow, null, null)
            {
                IsEnabled = true,
                Description = "SendViaEmailDetail",
                Icon = IconEnum.Email,
                IsVisible = "1" == ResourceManager.AppSettings("Product-OptionalFeatures", "Support Mobile data transmission via Bluetooth and E-Mail", "0")
            };
            CommandCollection.Add(button);
            button = new ButtonCommand("SaveToDVD", OnOpenDvdWindow, null, null)
            {
                IsEnabled = true,
                Description = "SaveToDVDDetail",
                Icon = IconEnum.Dvd
            };
            CommandCollection.Add(button);

            this.ItemDroppedCommand = new Command("ItemDropped", this.OnItemDroppedCommandExecuted, null);
        }

        public Command ItemDroppedCommand { get; private set; }
        private void OnItemDroppedCommandExecuted(object obj)
        {
            // Missing args, negative indexes and drops onto the same slot leave the order
            // unchanged.
            var args = obj as ItemDroppedEventArgs;
            if (args == null ||
                args.CurrentIndex < 0 ||
                args.PreviousIndex < 0 ||
                args.CurrentIndex == args.PreviousIndex)
            {
                return;
            }
            var oldIndex = args.PreviousIndex;
            var index = args.CurrentIndex;

            // Reorders only when the drop source's DataContext is a MoreTransferOptionViewModel;
            // Source must be a FrameworkElement or the cast throws.
            var viewModel = ((System.Windows.FrameworkElement)args.Source).DataContext as MoreTransferOptionViewModel;
            if (viewModel != null)
            {
                // The button is removed before it is inserted, so index counts positions after the
                // removal. Example: [Bluetooth, Email, DVD] with PreviousIndex 0 and CurrentIndex
                // 2 becomes [Email, DVD, Bluetooth].
                var button = this.CommandCollection[oldIndex];
                this.CommandCollection.Remove(button);
                this.CommandCollection.Insert(index, button);
            }
        }

        /// <summary>
        /// The three open handlers differ only in the window name handed to CreateWindow.
        /// </summary>
        private void OnOpenDvdWindow(object e)
        {
            var uiSrv = ServiceManager.Instance.GetService<IUiService>();
            var newWnd = uiSrv.CreateWindow("TransferViaDvdWindow", Images);
            uiSrv.ShowUi(newWnd);
        }

        private void OnOpenBluetoothWindow(object o)
        {
            var uiSrv = ServiceManager.Instance.GetService<IUiService>();
            var newWnd = uiSrv.CreateWindow("TransferViaBluetoothWindow", Images);
            uiSrv.ShowUi(newWnd);
        }

        private void OnOpenEmailWindow(object o)
        {
            var uiSrv = ServiceManager.Instance.GetService<IUiService>();
            var newWnd = uiSrv.CreateWindow("TransferViaEmailWindow", Images);
            uiSrv.ShowUi(newWnd);
        }

        /// <summary>
        /// Exposes the inherited UnRegisterEvent so the owner can detach it.
        /// </summary>
        public void UnRegister()
        {
            UnRegisterEvent();
        }
    }
}
