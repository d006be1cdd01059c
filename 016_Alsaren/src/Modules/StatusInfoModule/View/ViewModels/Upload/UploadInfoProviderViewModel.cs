/*
 * Mirrors one upload provider's uploading and failed files as observable view-model collections,
 * with commands to retry or remove failed files one at a time or all together. The provider's two
 * change events feed OnUploadingFilesChanged and OnFailedFilesChanged. When called from another
 * thread, these re-post themselves to the main dispatcher, so both collections change only there.
 * Removals ask for confirmation in a message box first. After a retry or removal, the upload error
 * list message box is closed once no provider in UploadStatusManager has failed files left.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Modules.StatusInfoModule.Upload;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.Collections;
using Alsaren.Services.MessageService;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using System.Windows;
using System.Windows.Input;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.Commands;

namespace Alsaren.Modules.StatusInfoModule.View.ViewModels.Upload {
    public class UploadInfoProviderViewModel : ViewModel, IDisposable {
        public UploadInfoProvider Provider { get; private set; }

        public string Title {
            get { return this.Provider.Title; }
        }

        public ObservableCollection<UploadFileInfoViewModel> UploadingFiles { get; private set; }
        public ObservableCollection<UploadFileInfoViewModel> FailedFiles { get; private set; }

        private string _errorMessage;

        /// <summary>
        /// Wraps ErrorMessage in parentheses, so a message X becomes (X). Its change notification
        /// is raised only from OnFailedFilesChanged.
        /// </summary>
        public string ErrorMessageOnWindow {
            get { return string.Format("({0})", this.ErrorMessage); }
        }

        /// <summary>
        /// Notified together with ErrorMessageOnWindow at the end of OnFailedFilesChanged.
        /// </summary>
        public bool ErrorMessageIsVisibleOnWindow {
            get { return this.FailedFiles.Count > 0; }
        }

        public string ErrorMessage {
            get { return this._errorMessage; }
            set {
                if (this._errorMessage != value) {
                    this._errorMessage = value;
                    this.RaisePropertyChanged(() => this.ErrorMessage);
                }
            }
        }

        public ICommand RetryCommand { get; private set; }
        public ICommand RemoveCommand { get; private set; }
        public ButtonCommand RetryAllCommand { get; private set; }
        public ButtonCommand RemoveAllCommand { get; private set; }

        public UploadInfoProviderViewModel(UploadInfoProvider provider) {
            // Single and bulk retry share OnCanRetryExecute, so both defer to the provider's
            // CanRetry. The two remove commands have no guard.
            this.RetryCommand = new ButtonCommand("RetryFailedFile", this.OnRetryCommandExecute, this.OnCanRetryExecute);
            this.RemoveCommand = new ButtonCommand("RemoveFailedFile", this.OnRemoveCommandExecute);
            this.RetryAllCommand = new ButtonCommand("RetryAll", this.OnRetryAllCommandExecute, this.OnCanRetryExecute);
            this.RemoveAllCommand = new ButtonCommand("RemoveAll", this.OnRemoveAllCommandExecute);

            this.UploadingFiles = new ObservableCollection<UploadFileInfoViewModel>();
            this.FailedFiles = new ObservableCollection<UploadFileInfoViewModel>();
            this.Provider = provider;

            // Each handler is attached first, and then the provider's current contents are
            // replayed to it as added items, so both collections start out matching the provider's
            // lists.
            this.Provider.UploadingFilesChanged += this.OnUploadingFilesChanged;
            this.OnUploadingFilesChanged(this.Provider, new CollectionChangedArgs<UploadFileInfo>(null, this.Provider.UploadingFiles.ToList()));
            this.Provider.FailedFilesChanged += this.OnFailedFilesChanged;
            this.OnFailedFilesChanged(this.Provider, new CollectionChangedArgs<UploadFileInfo>(null, this.Provider.FailedFiles.ToList()));
        }

        private bool OnCanRetryExecute(object o) {
            return this.Provider.CanRetry();
        }

        private void OnRetryCommandExecute(object param) {
            var failedFile = param as UploadFileInfoViewModel;
            if (failedFile != null) {
                this.Provider.RetryFailedFile(failedFile.UploadFile);
                // Bulk retry stays enabled only while FailedFiles still holds entries.
                this.RetryAllCommand.IsEnabled = this.FailedFiles.Count > 0;
                this.TryCloseUploadErrorListMessageBox();
            }
        }

        private void OnRetryAllCommandExecute(object param) {
            // The count is fixed up front, so the loop runs once per failed file present at the
            // start and takes the first entry on each pass. It reaches a different file only if
            // each retry causes that entry to leave FailedFiles. With an empty list the body never
            // runs, so First is never called on an empty collection.
            int count = this.FailedFiles.Count;
            while (count > 0) {
                var failedFile = this.FailedFiles.First();
                if (failedFile != null) {
                    this.Provider.RetryFailedFile(failedFile.UploadFile);
                }
                count--;
            }

            TryCloseUploadErrorListMessageBox();
        }

        private void OnRemoveCommandExecute(object param) {
            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            // Nothing is removed unless the message box returns Yes.
            var messageResult = messageBoxService.ShowMessageBox("Warning", "RemoveConfirm", MessageBoxButtonEnum.YesNo, true, Application.Current.MainWindow);

            if (messageResult == MessageBoxResultExtend.Yes) {
                var failedFile = param as UploadFileInfoViewModel;
                if (failedFile != null) {
                    this.Provider.RemoveFailedFile(failedFile.UploadFile);
                }
                // Updated after a confirmed removal, whether or not param was a file view model.
                this.RemoveAllCommand.IsEnabled = this.FailedFiles.Count > 0;
                this.TryCloseUploadErrorListMessageBox();
            }
        }

        private void OnRemoveAllCommandExecute(object param) {
            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            var messageResult = messageBoxService.ShowMessageBox("Warning", "RemoveConfirm", MessageBoxButtonEnum.YesNo, true, Application.Current.MainWindow);

            if (messageResult == MessageBoxResultExtend.Yes) {
                // Same fixed-count loop as OnRetryAllCommandExecute, run after a single
                // confirmation that covers all files.
                int count = this.FailedFiles.Count;
                while (count > 0) {
                    var failedFile = this.FailedFiles.First();
                    if (failedFile != null) {
                        this.Provider.RemoveFailedFile(failedFile.UploadFile);
                    }
                    count--;
                }

                TryCloseUploadErrorListMessageBox();
            }
        }

        private void TryCloseUploadErrorListMessageBox() {
            // Checks every provider held by UploadStatusManager, not just this one, so the error
            // list stays open while any provider still has failures.
            var canClose = UploadStatusManager.Instance.Providers.All(uploadInfoProvider => uploadInfoProvider.FailedFiles.Count == 0);
            if (canClose) {
                this.ErrorMessage = string.Empty;
                var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                if (messageBoxService != null) {
                    messageBoxService.CloseMessageBox("UploadErrorList");
                }
            }
        }

        private void OnUploadingFilesChanged(object sender, CollectionChangedArgs<UploadFileInfo> e) {
            // Off the UI thread, the same handler and arguments are queued with BeginInvoke, so
            // the collections bound to the view change only on the main dispatcher thread.
            if (ServiceManager.MainDispatcher.CheckAccess()) {
                if (e.RemovedItems != null) {
                    foreach (var removedItem in e.RemovedItems) {
                        // Removed entries are found by comparing each view model's UploadFile with
                        // == against the removed item. Items with no match are skipped, and
                        // matched view models are disposed after removal.
                        var item = this.UploadingFiles.FirstOrDefault(x => x.UploadFile == removedItem);
                        if (item != null) {
                            this.UploadingFiles.Remove(item);
                            item.Dispose();
                        }
                    }
                }

                if (e.AddedItems != null) {
                    foreach (var addedItem in e.AddedItems) {
                        this.UploadingFiles.Add(new UploadFileInfoViewModel(addedItem));
                    }
                }
                // The view is shown while either list holds files.
                this.IsVisible = this.UploadingFiles.Count > 0 || this.FailedFiles.Count > 0;
            } else {
                ServiceManager.MainDispatcher.BeginInvoke(new Action<object, CollectionChangedArgs<UploadFileInfo>>(this.OnUploadingFilesChanged), sender, e);
            }

        }

        private void OnFailedFilesChanged(object sender, CollectionChangedArgs<UploadFileInfo> e) {
            if (ServiceManager.MainDispatcher.CheckAccess()) {
                if (e.RemovedItems != null) {
                    foreach (var removedItem in e.RemovedItems) {
                        var item = this.FailedFiles.FirstOrDefault(x => x.UploadFile == removedItem);
                        if (item != null) {
                            this.FailedFiles.Remove(item);
                            item.Dispose();
                        }
                    }
                }

                if (e.AddedItems != null) {
                    foreach (var addedItem in e.AddedItems) {
                        this.FailedFiles.Add(new UploadFileInfoViewModel(addedItem));
                    }
                }
                this.IsVisible = this.UploadingFiles.Count > 0 || this.FailedFiles.Count > 0;
                // The translated template receives the failed-file count, for example 3 for three
                // failures. Because IsVisible is also true when uploads are merely in progress,
                // the count can be 0 here.
                this.ErrorMessage = this.IsVisible ? string.Format(TranslateHelper.Translate("UploadingFilesError", true), this.FailedFiles.Count) : string.Empty;
                // Both bulk commands follow IsVisible, which is true while anything is uploading,
                // not only when failures exist.
                this.RetryAllCommand.IsEnabled = this.IsVisible;
                this.RemoveAllCommand.IsEnabled = this.IsVisible;
                this.RaisePropertyChanged(() => this.ErrorMessageOnWindow);
                this.RaisePropertyChanged(()=>this.ErrorMessageIsVisibleOnWindow);
            } else {
                ServiceManager.MainDispatcher.BeginInvoke(new Action<object, CollectionChangedArgs<UploadFileInfo>>(this.OnFailedFilesChanged), sender, e);
            }
        }

        /// <summary>
        /// Detaches this instance's handlers from the provider. The file view models still in the
        /// collections are not disposed here.
        /// </summary>
        public void Dispose() {
            this.Provider.UploadingFilesChanged -= this.OnUploadingFilesChanged;
            this.Provider.FailedFilesChanged -= this.OnFailedFilesChanged;
        }
    }
}
