/*
 * Shows one folder of a fetus, whose children are feature node view models. The description puts
 * the fetus description before the folder's own when the fetus has one. On activation, the
 * folder's current feature nodes are replayed through the change handler. Removals apply at once,
 * while additions are built two per dispatch on the main dispatcher until the list is empty.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    public class WSFolderNodeVM : WSNodeVMBase<WSFeatureNodeVM, FolderNode, IMeasuredFeature>
    {
        public WSFolderNodeVM(ScanNode scanNode, FetusNode fetusNode, FolderNode folderNode, bool isShowFullTitle = false)
            : base(folderNode, isShowFullTitle)
        {
            // Example: fetus description F and folder description D give "F D"; an empty fetus
            // description leaves just D.
            this.Description = FolderNode.ParseFolderDescription(folderNode, true);
            var fetusDesc = FetusNode.ParseFetusDescription(fetusNode.FetusIndex, true, true);
            if(!string.IsNullOrEmpty(fetusDesc))
            {
                this.Description = string.Format("{0} {1}", fetusDesc, this.Description);
            }
           
            this.IsShowHeader = true;
        }

        protected override void OnIsActiveChanged()
        {
            // The base runs first, so the active state is already set when children are built or
            // replayed below.
            base.OnIsActiveChanged();

            if (IsActive)
            {
                WorkSheetNode.FeatureNodesChanged += OnFeatureNodesChanged;
                // Replays the current feature nodes as additions so children are built on
                // activation; existing children are skipped in SychAddFeatureNode. Children whose
                // feature node went while inactive are replayed as removed.
                OnFeatureNodesChanged(WorkSheetNode,
                    new CollectionChangedArgs<FeatureNode>(ChildNodes.Select(x => x.WorkSheetNode).Where(x => !WorkSheetNode.FeatureNodes.Contains(x)).ToList(), WorkSheetNode.FeatureNodes.ToList()));

                // Invoked once right after subscribing so the current working state is handled on
                // activation.
                WorkSheetNode.IsWorkingChanged += OnWorkSheetNodeIsWorkingChanged;
                OnWorkSheetNodeIsWorkingChanged(WorkSheetNode, EventArgs.Empty);
            }
            else
            {
                WorkSheetNode.FeatureNodesChanged -= OnFeatureNodesChanged;
                WorkSheetNode.IsWorkingChanged -= OnWorkSheetNodeIsWorkingChanged;
            }
        }

        private void OnWorkSheetNodeIsWorkingChanged(object sender, EventArgs e)
        {
        }

        private void OnFeatureNodesChanged(object sender, CollectionChangedArgs<FeatureNode> e)
        {
            foreach (var removedItem in e.RemovedItems)
            {
                if (removedItem != null)
                {
                    // A removed feature node's child is deactivated before removal, so it detaches
                    // from that node's events.
                    WSFeatureNodeVM childVM = ChildNodes.FirstOrDefault(x => x.WorkSheetNode == removedItem);
                    if (childVM != null)
                    {
                        childVM.IsActive = false;
                    }
                    ChildNodes.Remove(childVM);
                }
            }

            var addedItems = new List<FeatureNode>(e.AddedItems);

            // The first batch waits for ApplicationIdle; later batches use Background.
            ServiceManager.MainDispatcher.BeginInvoke(new Action<List<FeatureNode>>(SychAddFeatureNode),
                DispatcherPriority.ApplicationIdle, addedItems);
        }

        private void SychAddFeatureNode(List<FeatureNode> addedItems)
        {
            // At most two feature nodes per dispatch, and each is skipped if it has left the
            // folder or already has a child.
            for (int i = 0; i < 2 && addedItems.Count > 0; i++)
            {
                var addedItem = addedItems[0];
                if (this.WorkSheetNode.FeatureNodes.Contains(addedItem))
                {
                    WSFeatureNodeVM childVM = this.ChildNodes.FirstOrDefault(x => x.WorkSheetNode == addedItem);
                    if (childVM == null)
                    {
                        // Created with the default, so its value rows do not use root-only values;
                        // it takes the folder's current active state.
                        childVM = new WSFeatureNodeVM(addedItem) {IsActive = this.IsActive};
                        this.ChildNodes.Add(childVM);
                    }
                }
                addedItems.RemoveAt(0);
            }

            if (addedItems.Count > 0)
            {
                ServiceManager.MainDispatcher.BeginInvoke(new Action<List<FeatureNode>>(SychAddFeatureNode),
                    DispatcherPriority.Background, addedItems);
            }
        }
        protected override bool OnCheckIsSynchronized()
        {
            // Matches the child count against FeatureNodes and requires each feature child to
            // report synchronized, which feature children always do.
            return this.ChildNodes.Count == this.WorkSheetNode.FeatureNodes.Count &&
                this.ChildNodes.All(x => x.IsSynchronized);
        }
    }
}
