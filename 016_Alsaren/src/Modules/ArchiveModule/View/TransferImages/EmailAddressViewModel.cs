/*
 * Wraps one stored email address for display, reading its names straight from the model and
 * writing the usage count back to it with change notification. Its Delete command asks the user
 * for a Yes/No confirmation through the message box service. On Yes it raises Deleted, leaving the
 * actual removal to whoever subscribed.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule.Exporters;
using Alsaren.Services.MessageService;

namespace Alsaren.Modules.ArchiveModule.View.TransferImages
{
    public class EmailAddressViewModel : ViewModel
    {
        #region  Events
        public event EventHandler Deleted;
        #endregion

        #region  Properties
        public ButtonCommand Delete { get; private set; }
        public string DisplayName
        {
            get {return EmailAddress.DisplayName;}
        }

        public EmailAddress EmailAddress { get; private set; }

        /// <summary>
        /// The setter writes through to the wrapped EmailAddress and notifies only when the value
        /// actually changes.
        /// </summary>
        public int UsedNumber 
        {
            get { return EmailAddress.UsedNumber; }
            set
            {
                if (EmailAddress.UsedNumber != value)
                {
                    EmailAddress.UsedNumber = value;
                    RaisePropertyChanged(() => UsedNumber);
                }
            }
        }
        public string UserName
        {
            get {return EmailAddress.UserName;}
        }
        #endregion

        public EmailAddressViewModel(EmailAddress emailAddress)
        {
            // The command is created before the null check, and a null address makes the
            // constructor throw.
            Delete = new ButtonCommand("Delete", OnDeleteExecuted);

            Validator.CheckArgumentNotNull(emailAddress, "emailAddress");
            EmailAddress = emailAddress;
        }

        protected virtual void OnDeleted()
        {
            // The handler is copied first, so a subscriber removed between the check and the call
            // cannot cause a null invocation.
            var handler = Deleted;
            if(handler != null)
                handler(this, EventArgs.Empty);
        }

        private void OnDeleteExecuted(object e)
        {
            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            var result = messageBoxService.ShowMessageBox("Delete", "DeleteEmailMessage", MessageBoxButtonEnum.YesNo);
            if (result == MessageBoxResultExtend.Yes)
            {
                OnDeleted();
            }
        }
    }
}
