/*
 * Lets the user e-mail the selected exam images to addresses typed in or picked from a remembered
 * list. Text in AddressList is normalised by GetAddress, which splits it, keeps entries the
 * checker accepts and drops repeats. The send command needs a network, a selected image and at
 * least one such address. Remembered addresses are one system-setting string, parsed into
 * _savedEmailAddresses and mirrored into SavedAddressesList as view models whose Deleted events
 * remove and re-persist entries. After a hand-off to the e-mail exporter, use counts are bumped or
 * new addresses added, and the list is re-sorted and saved.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.ArchiveModule.Exporters;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.ArchiveModule.View.TransferImages
{
    public class EmailSenderViewModel : ViewModel
    {
        #region Constructors
        public EmailSenderViewModel(IEnumerable<ViewModeImage> images)
        {
            _images = images;
            SaveToEmail = new ButtonCommand(
                "SendViaEmail", OnSendEmailExecuted, OnSendEmailCanExecuted, null)
            {
                Description = "Send",
                Icon = IconEnum.Send
            };

            AppendSelectedEmailAddress = new ButtonCommand("AppendSelectedEmailAddress", OnAppendSelectedEmailAddress, null, null);

            // SaveToEmail must already exist here: the setter sees null != string.Empty, stores
            // the value and calls SaveToEmail.RaiseCanExecuteChanged.
            AddressList = string.Empty;
            SavedAddressesList = new ObservableCollection<EmailAddressViewModel>();
            // Attached before UpdateAddressList fills the collection, so every initial entry
            // raises an Add and gets its Deleted event wired.
            SavedAddressesList.CollectionChanged += OnSaveAddressesListCollectionChanged;
            _savedEmailAddresses = LoadSavedEmailAddresses();
            UpdateAddressList();
            _translater = new SingalLineMultiLineTranslater();
        }

        /// <summary>
        /// Keeps each saved-address view model's Deleted subscription in step with its membership,
        /// so deleting a row reaches DeletedSavedEmail through OnSavedEmailDeleted.
        /// </summary>
        private void OnSaveAddressesListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var oldSavedEmailAddress in e.OldItems)
                {
                    ((EmailAddressViewModel)oldSavedEmailAddress).Deleted -= OnSavedEmailDeleted;
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var newAddress in e.NewItems)
                {
                    ((EmailAddressViewModel)newAddress).Deleted += OnSavedEmailDeleted;
                }
            }
        }

        /// <summary>
        /// The sender must be the EmailAddressViewModel that raised Deleted; any other type fails
        /// the cast.
        /// </summary>
        private void OnSavedEmailDeleted(object sender, System.EventArgs eventArgs)
        {
            DeletedSavedEmail((EmailAddressViewModel)sender);
        }

        /// <summary>
        /// 删除当前用户的缓存记录
        /// </summary>
        void DeletedSavedEmail(EmailAddressViewModel savedEmailAddress)
        {
            // Removes the EmailAddress from _savedEmailAddresses and rewrites the setting; the
            // rebuild that follows makes the row disappear.
            DeleteAndStoreSavedEmailList(savedEmailAddress.EmailAddress);
            UpdateAddressList();
        }
        #endregion

        #region Domain-Specific Presentation Model Properties
        private string _addressList;
        public string AddressList
        {
            get
            {
                return this._addressList;
            }

            set
            {
                if (this._addressList != value)
                {
                    this._addressList = value;
                    this.RaisePropertyChanged(() => this.AddressList);
                    // The send button's enabled state depends on the parsed addresses, so each
                    // text change re-queries OnSendEmailCanExecuted.
                    SaveToEmail.RaiseCanExecuteChanged();
                }
            }
        }
        #endregion

        #region Support Properties
        private IArchiveService _archiveServiceInstance;
        private IArchiveService ArchiveService
        {
            // Resolved on first use and cached; a null result is not cached, so the lookup is
            // retried on the next access.
            get { return _archiveServiceInstance ?? (_archiveServiceInstance = ServiceManager.Instance.GetService<IArchiveService>()); }
        }
        private readonly IEnumerable<ViewModeImage> _images;
        public IEnumerable<ViewModeImage> Images
        {
            get { return _images; }
        }

        public ObservableCollection<EmailAddressViewModel> SavedAddressesList { get; private set; }
        #endregion

        #region Email Command Property
        public ButtonCommand SaveToEmail
        {
            get;
            private set;
        }

        private EmailAddressViewModel _selectEmailAddress;
        public EmailAddressViewModel SelectedEmailAddress
        {
            get { return _selectEmailAddress; }
            set
            {
                _selectEmailAddress = value;
                if (value == null)
                    return;
                var addressList = GetAddress(AddressList);
                if (!addressList.Contains(value.UserName))
                    addressList.Add(value.UserName);
                AddressList = AddressArrayToString(addressList);
            }
        }
        public ButtonCommand AppendSelectedEmailAddress
        {
            get;
            private set;
        }
        #endregion

        #region Utility Methods
        private ISystemSettingManager _systemSettingManagerInstance;
        private readonly SingalLineMultiLineTranslater _translater;

        private ISystemSettingManager SystemSettingManager
        {
            get { return _systemSettingManagerInstance ?? (_systemSettingManagerInstance = ServiceManager.Instance.GetService<ISystemSettingManager>()); }
        }

        private string GetParam(string paraKey)
        {
            var param = SystemSettingManager.Parameters.TryGetItem(paraKey);

            return param == null ? string.Empty : param.GetAsString();
        }

        private bool IsExportItemsSelected()
        {
            return _images.Any(x => x.IsSelected);
        }

        /// <summary>
        /// StoreSavedEmail sorts this list in place, so after any save it runs by descending
        /// UsedNumber.
        /// </summary>
        private readonly List<EmailAddress> _savedEmailAddresses;

        private void UpdateAddressList()
        {
            // Rebuilt from scratch, so its order follows _savedEmailAddresses and each new view
            // model is hooked through the Add notification.
            SavedAddressesList.Clear();
            foreach (var savedEmailAddress in _savedEmailAddresses)
            {
                SavedAddressesList.Add(new EmailAddressViewModel(savedEmailAddress));
            }
        }

        private void OnAppendSelectedEmailAddress(object e)
        {
            if (SelectedEmailAddress != null)
            {
                var addressList = GetAddress(AddressList);
                if (!addressList.Contains(SelectedEmailAddress.UserName))
                    addressList.Add(SelectedEmailAddress.UserName);
                AddressList = AddressArrayToString(addressList);
            }
        }

        public List<EmailAddress> LoadSavedEmailAddresses()
        {
            var emailList = new List<EmailAddress>();

            var param = SystemSettingManager.Parameters.TryGetItem(EmailHelper.ParameterKeySavedEmailAddress);

            try
            {
                if (param != null)
                {
                    var savedString = param.GetAsString();
                    var addresses = savedString.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var info in addresses)
                    {
                        var pres = info.IndexOf('{');
                        var last = info.IndexOf('}');
                        if (pres <= last && last != 0 && pres != -1 && last != -1)
                        {
                            var subString = info.Substring(pres + 1, last - 1);
                            var separator = subString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            if (separator.Count() > 1)
                            {
                                int usedNumber;
                                var newEmailAddress = new EmailAddress(separator[0]);
                                // A non-numeric count is ignored, leaving the address with
                                // whatever UsedNumber EmailAddress starts with.
                                if (int.TryParse(separator[1], out usedNumber))
                                {
                                    newEmailAddress.UsedNumber = usedNumber;
                                }
                                if (NeedAdd(emailList, newEmailAddress))
                                    emailList.Add(newEmailAddress);
                            }
                            else
                            {
                                var newAddress = new EmailAddress(separator[0]);
                                if (NeedAdd(emailList, newAddress))
                                    emailList.Add(newAddress);
                            }
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                // A parse error is logged and swallowed; entries parsed before it are still
                // returned.
                Logger.WriteLineError("Exception when read used email list" + error);
            }

            return emailList;
        }

        /// <summary>
        /// Removal relies on EmailAddress equality through Contains and Remove, and the setting is
        /// rewritten even when nothing was removed.
        /// </summary>
        private void DeleteAndStoreSavedEmailList(EmailAddress address)
        {
            if (address == null)
                return;

            if (_savedEmailAddresses.Contains(address))
            {
                _savedEmailAddresses.Remove(address);
            }
            StoreSavedEmail(_savedEmailAddresses);

        }
        #endregion

        #region Email
        /// <summary>
        /// The count is taken after filtering, so text holding only rejected addresses keeps the
        /// button disabled; network availability is sampled only when this is queried.
        /// </summary>
        private bool OnSendEmailCanExecuted(object e)
        {
            return NetworkInterface.GetIsNetworkAvailable() && IsExportItemsSelected() && GetAddress(AddressList).Count > 0;
        }

        /// <summary>
        /// Requires all five SMTP settings to be non-empty; their values are only tested here, not
        /// passed on. An empty body or subject asks for confirmation, and Cancel aborts. Images are
        /// saved and recipients recorded only when an EmailExporter is found.
        /// </summary>
        private void OnSendEmailExecuted(object e)
        {
            var msgSrv = ServiceManager.Instance.GetService<IMessageBoxService>();
            // Repeats the guard's checks so a call that skips CanExecute still shows a message.
            if (string.IsNullOrEmpty(AddressList))
            {
                msgSrv.ShowMessageBox("Error", "InputValidAddress", MessageBoxButtonEnum.Ok);
                return;
            }

            var addresses = GetAddress(AddressList);
            if (addresses.Count < 1)
            {
                msgSrv.ShowMessageBox("Error", "InputValidAddress", MessageBoxButtonEnum.Ok);
                return;
            }

            var userName = GetParam(EmailHelper.ParameterKeyEmailAccount);
            var userPassword = GetParam(EmailHelper.ParameterKeyEmailAccountPassword);
            var smtpServer = GetParam(EmailHelper.ParameterKeySMTPServer);
            var serverPort = GetParam(EmailHelper.ParameterKeySMTPServerPort);
            var secureMode = GetParam(EmailHelper.ParameterKeySecureTransportMode);
            if (string.IsNullOrEmpty(userName)
                || string.IsNullOrEmpty(userPassword)
                || string.IsNullOrEmpty(smtpServer)
                || string.IsNullOrEmpty(serverPort)
                || string.IsNullOrEmpty(secureMode))
            {
                msgSrv.ShowMessageBox("Error", "EmailSettingNotComplete", MessageBoxButtonEnum.Ok);
                return;
            }

            // Templates pass through FromSysSettingString; an empty result is sent only after the
            // user presses OK.
            var emailBody = _translater.FromSysSettingString(GetParam(EmailHelper.ParameterKeyEmailBodyTemplate));
            if (string.IsNullOrEmpty(emailBody))
            {
                if (ServiceManager.Instance.GetService<IMessageBoxService>().ShowMessageBox("Warning", "EmailBodyEmptyMessage",
                     MessageBoxButtonEnum.OkCancel) != MessageBoxResultExtend.OK)
                    return;
            }

            var emailSubject = _translater.FromSysSettingString(GetParam(EmailHelper.ParameterKeyEmailSubjectTemplate));
            if (string.IsNullOrEmpty(emailSubject))
            {
                if (ServiceManager.Instance.GetService<IMessageBoxService>().ShowMessageBox("Warning", "EmailSubjectEmptyMessage",
                         MessageBoxButtonEnum.OkCancel) != MessageBoxResultExtend.OK)
                    return;
            }

            var emailMessage = new EmailMessage(emailSubject, emailBody);

            foreach (var address in addresses)
            {
                emailMessage.To.Add(new EmailAddress(address));
            }

            // The cast throws if IArchiveService is another implementation; a missing exporter
            // ends the send without a message and without updating saved addresses.
            var exporter = ((ArchiveServiceImpl)ArchiveService).GetExporter(StorageMedia.Email) as EmailExporter;
            if (exporter != null)
            {
                // The message is set on the exporter before Save, which itself receives only the
                // image group and the media type.
                exporter.EmailMessage = emailMessage;

                SaveItemGroup itemGroup = new ImageItemGroup(_images.Where(x => x.IsSelected).Select(x => x.Image));
                ArchiveService.Save(itemGroup, StorageMedia.Email);

                AddAddressesToSavedEmailList(emailMessage.To);
                UpdateAddressList();
            }
        }
        #endregion

        #region Utils static methods declaration
        private static List<string> GetAddress(string addressString)
        {
            var address = new List<string>();
            if (string.IsNullOrEmpty(addressString))
                return address;
            var shapedAddresses = ReshapeAddressList(addressString);
            return StringToAddressArray(shapedAddresses);
        }

        private static List<string> StringToAddressArray(string address)
        {
            var addressList = new List<string>();
            if (string.IsNullOrEmpty(address))
                return addressList;

            // Comma, semicolon, space, colon and line breaks all separate addresses;
            // RemoveEmptyEntries drops the blanks that runs like ", " produce.
            var addressArray = address.Split(new[] { ';', ',', ' ', ':', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            addressList.AddRange(addressArray);

            return addressList;
        }

        private static string AddressArrayToString(IEnumerable<string> addresses)
        {
            if (addresses == null)
                return string.Empty;
            var retStr = new StringBuilder();
            foreach (var address in addresses)
            {
                // Every address, the last included, is followed by ';', so a non-empty result ends
                // with ';'.
                retStr.Append(address + ";");
            }

            return retStr.ToString();
        }

        private static string ReshapeAddressList(string addresses)
        {
            if (string.IsNullOrEmpty(addresses))
            {
                return string.Empty;
            }

            var shapedAddresses = new List<string>();
            var splitAddresses = StringToAddressArray(addresses);
            foreach (var address in splitAddresses)
            {
                // Only accepted addresses survive, and the first of exact duplicates is kept;
                // string comparison here is case-sensitive.
                if (EmailAddressChecker.IsEmailAddressValid(address))
                {
                    if (!shapedAddresses.Contains(address))
                    {
                        shapedAddresses.Add(address);
                    }
                }
            }

            return AddressArrayToString(shapedAddresses);
        }
        #endregion

        #region Methods Declaration

        /// <summary>
        /// Sorts the passed list in place by descending UsedNumber, so the most used addresses are
        /// written first and load first; each is written as "{" + address + "};".
        /// </summary>
        private void StoreSavedEmail(List<EmailAddress> addresses)
        {
            addresses.Sort((x, y) => y.UsedNumber.CompareTo(x.UsedNumber));
            addresses.Sort((x, y) => y.UsedNumber.CompareTo(x.UsedNumber));
            var emailStr = new StringBuilder();
            foreach (var address in addresses)
            {
                emailStr.Append("{" + address + "};");
            }
            var param = SystemSettingManager.Parameters.TryGetItem(EmailHelper.ParameterKeySavedEmailAddress);
            // If the setting is undefined nothing is written, but SaveModifiedParameters still
            // runs.
            if (param != null)
                param.SetFromString(emailStr.ToString());
            SystemSettingManager.SaveModifiedParameters();
        }

        /// <summary>
        /// Matching is by UserName: a known address gets UsedNumber + 1, and an unknown one is
        /// appended as the passed object. Example: saved [a with 2] and recipients a, b leaves a at
        /// 3 and adds b.
        /// </summary>
        private void AddAddressesToSavedEmailList(IEnumerable<EmailAddress> addresses)
        {
            if (addresses == null)
                return;
            foreach (var address in addresses)
            {
                var find = false;
                foreach (var savedEmailAddress in _savedEmailAddresses)
                {
                    if (savedEmailAddress.UserName == address.UserName)
                    {
                        savedEmailAddress.UsedNumber += 1;
                        find = true;
                        break;
                    }
                }
                if (!find)
                {
                    _savedEmailAddresses.Add(address);
                }
            }
            StoreSavedEmail(_savedEmailAddresses);
        }

        /// <summary>
        /// True when no entry shares the UserName, so the first one loaded wins.
        /// </summary>
        private static bool NeedAdd(IEnumerable<EmailAddress> collection, EmailAddress address)
        {
            return collection.All(emailAddress => emailAddress.UserName != address.UserName);
        }
        #endregion
    }
}
