/*
 * Lists the exam data held by ExamDataManager in Groups and offers commands to download all,
 * refresh, open the selected item and export the selected items. InitializeDatas loads the
 * manager's current items. Later changes arrive through OnExamDataCollectionChanged. Removed items
 * are looked up by Id in a group, removed on the main dispatcher and disposed, while added items
 * go through AddItems. Switching the grouping mode clears Groups and replays the whole manager
 * collection as added items, and OnDispose drops the event subscription taken in the constructor.
 */
using System;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public sealed class ExamDatasViewModel : ExamRecordInfoViewModelBase
    {
        public ButtonCommand DownloadCommand { get; }

        public ButtonCommand RefreshCommand { get; }

        public ButtonCommand OpenCommand { get; }

        /// <summary>
        /// Downloads the selected exam data for the export; the manager's ExamDataDownLoaded tells
        /// when they are on disk.
        /// </summary>
        public ButtonCommand SaveCommand { get; }

        public ExamDatasViewModel()
        {
            this.Description = "Remote";
            this.DownloadCommand = new ButtonCommand(OnExecuteDownload,"DownloadAll");
            this.RefreshCommand = new ButtonCommand(OnRefresh,"Refresh");
            this.OpenCommand = new ButtonCommand(OnOpen, "Open");
            this.SaveCommand = new ButtonCommand(OnSave, "Export");
            // The subscription is taken only when IssGroupbyApplication is non-null; otherwise
            // live add and remove notifications from the manager are never received by this view
            // model.
            if (this.IssGroupbyApplication != null)
            {
                ExamDataManager.ExamDataCollectionChanged += OnExamDataCollectionChanged;
            }
        }

        public void InitializeDatas()
        {
            this.AddItems(ExamDataManager.ExamDatas);
        }

        /// <summary>
        /// Searches only each group's direct ExamDatas, not ChildGroups. If no group holds an item
        /// with a matching Id, the method changes nothing.
        /// </summary>
        public void SetSelectedExamData(ExamData examData)
        {
            var select = this.Groups.FirstOrDefault(g => g.ExamDatas.Any(d => d.Id == examData.Id));
            if (select != null)
            {
                select.IsSelected = true;
                var record = select.ExamDatas.FirstOrDefault(r => r.Id == examData.Id);
                if (record != null)
                {
                    record.IsSelected = true;

                }
            }
        }

        private void OnOpen(object obj)
        {
            // Picks the first selected item in group order, looking only at direct ExamDatas.
            // Child groups, which OnSave does include, are not searched here.
            var select = this.Groups.SelectMany(g => g.ExamDatas).FirstOrDefault(d => d.IsSelected);
            if (select == null)
            {
                UiManager.ShowHintMessage("SelectOneExamData");
                return;
            }
            this.OnExecuteDoubleClickImage(select);
        }

        /// <summary>
        /// As an async void handler nothing can propagate to the caller, so failures are logged
        /// here. The finally block clears IsBusy even when the call throws, and the awaited result
        /// is discarded.
        /// </summary>
        private async void OnRefresh(object obj)
        {
            try
            {
                this.IsBusy = true;
                await ExamDataManager.GetSelectedExamDatasAsync(true);
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"terminal datas OnRefresh ex {exception}");
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private void OnSave(object o)
        {
            // Gathers selected items from each group's own list and from its child groups, then
            // passes only their Ids. If nothing is selected, an empty list is passed.
            ExamDataManager.DownLoad(this.Groups.SelectMany(g => g.ExamDatas.Concat(g.ChildGroups.SelectMany(c => c.ExamDatas)))
                .Where(d => d.IsSelected).Select(d => d.Id).ToList());
        }

        private void OnExecuteDownload(object o)
        {
            ExamDataManager.DownLoad();
        }

        protected override void OnIsGroupbyApplicationValueChanged(object sender, EventArgs eventArgs)
        {
            // Groups is emptied before the replay. The replayed args carry null RemovedItems, so
            // the removal branch is skipped and every current item is re-added under the new
            // grouping mode.
            this.Groups.Clear();
            this.OnExamDataCollectionChanged(null, new CollectionChangedArgs<ExamData>(null, ExamDataManager.ExamDatas));
        }

        private void OnExamDataCollectionChanged(object sender, CollectionChangedArgs<ExamData> args)
        {
            if (args.RemovedItems != null)
            {
                foreach (var item in args.RemovedItems)
                {
                    // When grouping by application, the group whose Description equals
                    // item.Application ignoring case is used, so "ABC" matches an item with
                    // application "abc". Otherwise the first group is used.
                    var group = this.IssGroupbyApplication.Value
                                    ? this.Groups.FirstOrDefault(
                                        x => string.Compare(x.Description, item.Application, StringComparison.OrdinalIgnoreCase) == 0)
                                    : this.Groups.FirstOrDefault();

                    var removed = (group?.ExamDatas.FirstOrDefault(x => x.Id == item.Id));

                    if (removed != null)
                    {
                        // The bound collection is changed through MainDispatcher. The item view
                        // model is disposed after that call, and items not found in the chosen
                        // group are skipped.
                        this.PlatformManager.MainDispatcher.Invoke(() => group.ExamDatas.Remove(removed));
                        removed.Dispose();
                    }
                }
            }
            if (args.AddedItems != null)
            {
                this.AddItems(args.AddedItems);
            }
            // Counts groups, not items, so the command stays enabled while at least one group
            // exists even if it is empty.
            this.DownloadCommand.IsEnabled = this.Groups.Count > 0;
            // Clears the detail properties and notifies, since they may belong to an item that was
            // just removed. The setter does not raise the notification itself.
            this.PatienInfoProperties = null;
            this.OnPropertyChanged(()=>this.PatienInfoProperties);
        }

        protected override void OnDispose()
        {
            ExamDataManager.ExamDataCollectionChanged -= this.OnExamDataCollectionChanged;
            base.OnDispose();
        }
    }
}
