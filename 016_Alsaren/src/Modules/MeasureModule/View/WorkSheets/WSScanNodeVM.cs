/*
 * Shows one scan in the worksheet tree, with fetus view models as children and a description made
 * from the application category and name. IsSelected notifies bindings and then an optional
 * callback supplied by the creator. Fetus additions are built one per dispatch on the main
 * dispatcher, and removals are applied at once.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Alsaren.Modules.MeasureModule.WorkSheets;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    public class WSScanNodeVM : WSNodeVMBase<WSFetusNodeVM, ScanNode, FetusNode>
    {
        private bool _isSelected;
        private readonly Action<WSScanNodeVM> _isSelectedChangedCallBack;

        public string ProbeName { get; private set; }

        public string ApplicationCategory { get; private set; }

        public string Application { get; private set; }

        public DateTime ScanDate { get; private set; }

        /// <summary>
        /// Only a real change notifies. The callback runs after the property notification and
        /// receives this scan view model.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);

                    if (_isSelectedChangedCallBack != null)
                    {
                        _isSelectedChangedCallBack(this);
                    }
                }
            }
        }

        public WSScanNodeVM(ScanNode scanNode, Action<WSScanNodeVM> isSelectedChangedCallBack = null, bool isShowFullTitle = false) 
            : base(scanNode, isShowFullTitle)
        {
            _isSelectedChangedCallBack = isSelectedChangedCallBack;

            this.ApplicationCategory = this.WorkSheetNode.CategoryName;
            this.Application = this.WorkSheetNode.ApplicationName;
            // Example: category C and application A give the description "C A".
            this.Description = string.Format("{0} {1}", this.ApplicationCategory, this.Application);
        }

        protected override void OnChildNodesChanged(object sender, CollectionChangedArgs<FetusNode> e)
        {
            base.OnChildNodesChanged(sender, e);
            foreach (var removedItem in e.RemovedItems)
            {
                if (removedItem != null)
                {
                    // Deactivating before removal detaches the fetus child and its folders from
                    // node events.
                    WSFetusNodeVM childVM = ChildNodes.FirstOrDefault(x => x.WorkSheetNode == removedItem);
                    if (childVM != null)
                    {
                        childVM.IsActive = false;
                    }
                    ChildNodes.Remove(childVM);
                }
            }

            var addedItems = new List<FetusNode>(e.AddedItems);

            // A copy is queued because SychAddFetusNode consumes the list by removing its first
            // entry.
            ServiceManager.MainDispatcher.BeginInvoke(new Action<List<FetusNode>>(SychAddFetusNode), DispatcherPriority.Background, addedItems);
        }

        private void SychAddFetusNode(List<FetusNode> addedItems) 
        {
            // One fetus per dispatch; it is skipped if it has left the scan or already has a
            // child. A new child inherits this scan's full-title setting and active state.
            for (int i = 0; i < 1 && addedItems.Count > 0; i++)
            {
                var addedItem = addedItems[0];
                if (this.WorkSheetNode.Contains(addedItem))
                {
                    WSFetusNodeVM childVM = this.ChildNodes.FirstOrDefault(x => x.WorkSheetNode == addedItem);
                    if (childVM == null)
                    {
                        childVM = new WSFetusNodeVM(this.WorkSheetNode, addedItem, this.IsShowFullTitle);
                        childVM.IsActive = this.IsActive;
                        this.ChildNodes.Add(childVM);
                    }
                }
                addedItems.RemoveAt(0);
            }

            if (addedItems.Count > 0)
            {
                // Unlike the fetus and folder levels, every batch here is queued at Background.
                ServiceManager.MainDispatcher.BeginInvoke(new Action<List<FetusNode>>(SychAddFetusNode), DispatcherPriority.Background, addedItems);
            }
        }


        protected override bool OnCheckIsSynchronized()
        {
            // Stays false until every queued fetus has a child and each child's folders are
            // synchronized in turn.
            return this.ChildNodes.Count == this.WorkSheetNode.Count &&
                this.ChildNodes.All(x => x.IsSynchronized);
        }

       
    }
}
