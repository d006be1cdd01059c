/*
 * Lists exam data in groups and ticks each item whose id matches one of the report's remote-type
 * images. The constructor fills the groups from the report data, marks the matches, and subscribes
 * to the exam data manager's collection changes when the grouping option exists. OnDispose removes
 * that subscription again. Each change removes matching items on the main dispatcher and disposes
 * them, adds the new items, then applies the selection again. Switching the grouping mode clears
 * the groups and replays the manager's whole collection as added items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// Represents the remote image tab item ViewModel.
    /// </summary>
    /// <seealso cref="Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.AbstractExamDatasViewModel" />
    public class RemoteImageTabItemViewModel : AbstractExamDatasViewModel
    {
        private readonly ReportData _reportData;
        /// <summary>
        /// Gets the refresh command.
        /// </summary>
        /// <value>
        /// The refresh command.
        /// </value>
        public ICommand RefreshCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteImageTabItemViewModel" /> class.
        /// </summary>
        /// <param name="reportData">The report data.</param>
        public RemoteImageTabItemViewModel(ReportData reportData)
        {
            RefreshCommand = new ButtonCommand(OnRefresh, "Refresh");
            Description = "RemoteImages";
            _reportData = reportData;

            AddItems(_reportData.ExamDatas);

            // This is a deferred query, so each FirstOrDefault below reads the current contents of
            // Groups again.
            var allItems = Groups.SelectMany(g => g.ExamDatas);

            // Only images of type Remote count. An image whose ExamDataId matches no listed item
            // is skipped.
            _reportData.ReportInfo.Images.Where(i => i.Type == ImageType.Remote).ToList().ForEach(i =>
            {
                var item = allItems.FirstOrDefault(d => d.Id == i.ExamDataId);
                if (item != null)
                {
                    item.IsSelected = true;
                }
            });

            // The change handler reads IssGroupbyApplication.Value, so it is hooked up only when
            // that option exists.
            if (IssGroupbyApplication != null)
            {
                ExamDataManager.ExamDataCollectionChanged += OnExamDataCollectionChanged;
            }
        }

        /// <summary>
        /// Called when the exam data collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The arguments.</param>
        private void OnExamDataCollectionChanged(object sender, CollectionChangedArgs<ExamData> args)
        {
            if (args.RemovedItems != null)
            {
                foreach (var item in args.RemovedItems)
                {
                    // When grouping by application, the item is looked up in the group whose
                    // Description equals its Application, ignoring case; for example, "Cardiac"
                    // finds group "CARDIAC". Otherwise the first group is searched.
                    var group = IssGroupbyApplication.Value ? Groups.FirstOrDefault(x => String.Compare(x.Description, item.Application, StringComparison.OrdinalIgnoreCase) == 0) : Groups.FirstOrDefault();
                    var removed = group?.ExamDatas.FirstOrDefault(x => x.Id == item.Id);
                    if (removed != null)
                    {
                        // The bound collection is changed on the main dispatcher. Dispose runs
                        // after Invoke returns.
                        PlatformManager.MainDispatcher.Invoke(() => group.ExamDatas.Remove(removed));
                        removed.Dispose();
                    }
                }
            }

            if (args.AddedItems != null)
            {
                AddItems(args.AddedItems);
            }
            // This runs even when nothing was added. It only sets IsSelected to true and never
            // clears it.
            UpdateSelectedImages();
        }

        /// <summary>
        /// Called when refresh.
        /// </summary>
        /// <param name="obj">The object.</param>
        private async void OnRefresh(object obj)
        {
            try
            {
                IsBusy = true;
                // The awaited result is not used here.
                await ExamDataManager.GetSelectedExamDatasAsync(true);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. In an async void method, an unhandled exception
                // would otherwise escape to the synchronization context.
                Logger.WriteLineError($"RemoteImageTab OnRefresh ex:{ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// This repeats the selection pass from the constructor against the current groups.
        /// </summary>
        private void UpdateSelectedImages()
        {
            var allItems = Groups.SelectMany(g => g.ExamDatas);

            _reportData.ReportInfo.Images.Where(i => i.Type == ImageType.Remote).ToList().ForEach(i =>
            {
                var item = allItems.FirstOrDefault(d => d.Id == i.ExamDataId);
                if (item != null)
                {
                    item.IsSelected = true;
                }
            });
        }

        protected override void OnIsGroupbyApplicationValueChanged(object sender, EventArgs eventArgs)
        {
            IsGrouping = IssGroupbyApplication.Value;
            // Groups is cleared first, so replaying every manager item as added rebuilds the
            // groups under the new mode. With no removed items, the removal loop is skipped.
            Groups.Clear();
            OnExamDataCollectionChanged(null, new CollectionChangedArgs<ExamData>(null, ExamDataManager.ExamDatas));
        }

        /// <summary>
        /// Called when [disposing].
        /// </summary>
        protected override void OnDispose()
        {
            // After this, the manager's event no longer holds a reference to this instance.
            ExamDataManager.ExamDataCollectionChanged -= OnExamDataCollectionChanged;
            base.OnDispose();
        }
    }
}
