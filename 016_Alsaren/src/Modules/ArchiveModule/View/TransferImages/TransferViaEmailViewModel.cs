/*
 * Shows a modal dialog around an EmailSenderViewModel for the given images and refreshes whether
 * its send command can execute whenever network availability changes. The handler subscribed to
 * the static NetworkChange event in the constructor is removed in OnClosed, so the static event no
 * longer holds this instance after closing.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule.View.ViewExames;

namespace Alsaren.Modules.ArchiveModule.View.TransferImages
{
    public class TransferViaEmailViewModel : ModalUiViewModel
    {
        public EmailSenderViewModel EmailSender { get; private set; }

        public TransferViaEmailViewModel(IEnumerable<ViewModeImage> images)
        {
            this.EmailSender = new EmailSenderViewModel(images);
            NetworkChange.NetworkAvailabilityChanged += this.OnNetworkAvailableChanged;
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            NetworkChange.NetworkAvailabilityChanged -= this.OnNetworkAvailableChanged;
        }

        private void OnNetworkAvailableChanged(object sender, System.EventArgs eventArgs)
        {
            // NetworkChange can raise this event off the UI thread, so the command refresh is
            // moved onto the main dispatcher.
            ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(this.UpdateSendStatus));
        }

        private void UpdateSendStatus()
        {
            ((CommandBase)this.EmailSender.SaveToEmail).RaiseCanExecuteChanged();
        }
    }
}
