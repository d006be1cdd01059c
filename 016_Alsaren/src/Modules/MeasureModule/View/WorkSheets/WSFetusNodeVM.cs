/*
 * Shows one fetus of a scan as a tree level whose children are folder view models. Removed folders
 * are dropped at once. Added folders are queued on the main dispatcher and built one per dispatch,
 * with the rest re-queued, so a large change does not block the UI thread. The node counts as
 * synchronized only once every folder has a built, synchronized child.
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
    public class WSFetusNodeVM : WSNodeVMBase<WSFolderNodeVM, FetusNode, FolderNode>
    {
        private readonly ScanNode _scanNode;
        
        public WSFetusNodeVM(ScanNode scanNode, FetusNode fetusNode, bool isShowFullTitle = false) 
            : base(fetusNode, isShowFullTitle)
        {
            _scanNode = scanNode;
            this.Description = FetusNode.ParseFetusDescription(fetusNode.FetusIndex, true,true);
        }

        protected override void OnChildNodesChanged(object sender, CollectionChangedArgs<FolderNode> e)
        {
            // The base handler runs first; the removals and queued additions below then keep
            // ChildNodes in line with the node's folders.
            base.OnChildNodesChanged(sender, e);

            foreach (var removedItem in e.RemovedItems)
            {
                if (removedItem != null)
                {
                    WSFolderNodeVM childVM = ChildNodes.FirstOrDefault(x => x.WorkSheetNode == removedItem);
                    if (childVM != null)
                    {
                        // Deactivating before removal detaches the child's node event handlers.
                        childVM.IsActive = false;
                    }
                    ChildNodes.Remove(childVM);
                }
            }

            // A copy is queued because SychAddFolderNode removes entries from the list it
            // receives.
            var addedItems = new List<FolderNode>(e.AddedItems);

            ServiceManager.MainDispatcher.BeginInvoke(new Action<List<FolderNode>>(SychAddFolderNode), DispatcherPriority.Background, addedItems);
        }

        private void SychAddFolderNode(List<FolderNode> addedItems) 
        {
            // Handles at most one folder per dispatch.
            for (int i = 0; i < 1 && addedItems.Count > 0; i++)
            {
                var addedItem = addedItems[0];
                // Rechecked because the folder may have been removed from the fetus before this
                // dispatch ran; an existing child for it is not duplicated.
                if (this.WorkSheetNode.Contains(addedItem))
                {
                    WSFolderNodeVM childVM = this.ChildNodes.FirstOrDefault(x => x.WorkSheetNode == addedItem);
                    if (childVM == null)
                    {
                        childVM = new WSFolderNodeVM(_scanNode, this.WorkSheetNode, addedItem, this.IsShowFullTitle);
                        childVM.IsActive = this.IsActive;
                        this.ChildNodes.Add(childVM);
                    }
                }
                addedItems.RemoveAt(0);
            }

            if (addedItems.Count > 0)
            {
                // Remaining folders are re-queued at ApplicationIdle, after the first batch went
                // at Background.
                ServiceManager.MainDispatcher.BeginInvoke(new Action<List<FolderNode>>(SychAddFolderNode), DispatcherPriority.ApplicationIdle, addedItems);
            }
        }

        protected override bool OnCheckIsSynchronized()
        {
            // False while queued additions are still pending, since the child count then falls
            // short of the node's count.
            return this.ChildNodes.Count == this.WorkSheetNode.Count &&
                this.ChildNodes.All(x => x.IsSynchronized);
        }
    }
}
