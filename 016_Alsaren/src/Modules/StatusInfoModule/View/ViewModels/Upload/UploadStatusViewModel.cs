/*
 * Drives the upload status indicator. A view model is kept for each provider of the
 * UploadStatusManager singleton, and the manager's overall status decides whether the file count
 * or the error sign is shown. Providers are wrapped once in the constructor and then tracked
 * through ProvidersChanged. StatusChanged is replayed once at construction so the flags start from
 * the current status.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Animation;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.StatusInfoModule.Upload;
using Alsaren.Services.MessageService;

namespace Alsaren.Modules.StatusInfoModule.View.ViewModels.Upload {
    public class UploadStatusViewModel : ViewModel {
        public ObservableCollection<UploadInfoProviderViewModel> Providers {
            get;
            private set;
        }

        /// <summary>
        /// Refreshed only while the status is UploadingFiles; in other states it keeps its last
        /// value.
        /// </summary>
        private int _uploadFileCount;
        public int UploadFileCount {
            get { return this._uploadFileCount; }
            set {
                if (this._uploadFileCount != value) {
                    this._uploadFileCount = value;
                    this.RaisePropertyChanged(() => this.UploadFileCount);
                }
            }
        }

        private bool _showUploadFileCount;
        public bool ShowUploadFileCount {
            get { return this._showUploadFileCount; }
            set {
                if (this._showUploadFileCount != value) {
                    this._showUploadFileCount = value;
                    this.RaisePropertyChanged(() => this.ShowUploadFileCount);
                }
            }
        }

        private bool _showErrorSign;
        public bool ShowErrorSign {
            get { return this._showErrorSign; }
            set {
                if (this._showErrorSign != value) {
                    this._showErrorSign = value;
                    this.RaisePropertyChanged(() => this.ShowErrorSign);
                }
            }
        }

        /// <summary>
        /// Starts hidden; the status evaluation at the end of the constructor then sets visibility.
        /// </summary>
        public UploadStatusViewModel() {
            this.IsVisible = false;
            this.Providers = new ObservableCollection<UploadInfoProviderViewModel>();
            foreach (var uploadInfoProvider in UploadStatusManager.Instance.Providers) {
                this.Providers.Add(new UploadInfoProviderViewModel(uploadInfoProvider));
            }
            // Subscribed after the initial wrapping, so providers reported from here on are added
            // through OnProvidersChanged.
            UploadStatusManager.Instance.ProvidersChanged += this.OnProvidersChanged;

            UploadStatusManager.Instance.StatusChanged += this.UploadStatusManagerStatusChanged;
            this.UploadStatusManagerStatusChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removed providers are matched to their wrapper with ==, then taken out and disposed so
        /// the wrapper detaches from that provider's events. New providers get a fresh wrapper
        /// appended at the end.
        /// </summary>
        private void OnProvidersChanged(object sender, CollectionChangedArgs<UploadInfoProvider> e) {
            if (e.RemovedItems != null) {
                foreach (var removedItem in e.RemovedItems) {
                    var item = this.Providers.FirstOrDefault(x => x.Provider == removedItem);
                    if (item != null) {
                        this.Providers.Remove(item);
                        item.Dispose();
                    }
                }
            }

            if (e.AddedItems != null) {
                foreach (var addedItem in e.AddedItems) {
                    this.Providers.Add(new UploadInfoProviderViewModel(addedItem));
                }
            }
        }

        /// <summary>
        /// UploadingFiles shows the count and hides the error sign, UploadFailed shows only the
        /// error sign, and StandBy hides both. Any other status leaves the two flags as they were.
        /// The whole indicator is visible in every status except StandBy.
        /// </summary>
        private void UploadStatusManagerStatusChanged(object sender, EventArgs eventArgs) {
            // 两部分: 提示符 和 提示文本
            if (UploadStatusManager.Instance.Status == global::Alsaren.Modules.StatusInfoModule.Upload.UploadStatus.UploadingFiles) {
                this.UploadFileCount = UploadStatusManager.Instance.UploadFileCount;
                this.ShowUploadFileCount = true;
                this.ShowErrorSign = false;
            }
            if (UploadStatusManager.Instance.Status == global::Alsaren.Modules.StatusInfoModule.Upload.UploadStatus.UploadFailed) {
                this.ShowUploadFileCount = false;
                this.ShowErrorSign = true;
            }
            if (UploadStatusManager.Instance.Status == global::Alsaren.Modules.StatusInfoModule.Upload.UploadStatus.StandBy) {
                this.ShowUploadFileCount = false;
                this.ShowErrorSign = false;
            }
            this.IsVisible = UploadStatusManager.Instance.Status != global::Alsaren.Modules.StatusInfoModule.Upload.UploadStatus.StandBy;
        }
    }
}
