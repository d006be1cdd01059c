/*
 * Groups one fetus's OB info nodes under a worksheet parent whose children are
 * OBFeaturesScanNodeVM instances, one per node in FetusObInfoNodes. Changes to that list add or
 * remove children and their IsWorkingChanged subscriptions, and those subscriptions exist only
 * while this node is active. IsWorking is true when any node is working. Changes to IsWorking or
 * IsEmpty are forwarded to the callbacks supplied by the owner.
 */
using System;
using System.Linq;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    public class OBFeaturesFetalNodeVM : OBNodeVmBase<OBFeaturesScanNodeVM>, INamedObject<int>
    {
        private readonly int _fetalIndex;

        private readonly Action _onIsWorkingChangedCallBack;

        private readonly Action _onIsEmptyChangedCallBack;

        private readonly NotificationList<IFetusOBInfoNode> _fetusOBInfoNodes;

        internal NotificationList<IFetusOBInfoNode> FetusObInfoNodes
        {
            get
            {
                return _fetusOBInfoNodes;
            }
        }

        /// <summary>
        /// The fetal index serves as this node's INamedObject name.
        /// </summary>
        public int Name {
            get { return _fetalIndex; }
        }


        public OBFeaturesFetalNodeVM(int fetalIndex, Action onIsWorkingChangedCallBack, Action onIsEmptyChangedCallBack)
        {
            this._fetalIndex = fetalIndex;
            this._onIsWorkingChangedCallBack = onIsWorkingChangedCallBack;
            this._onIsEmptyChangedCallBack = onIsEmptyChangedCallBack;
            this._fetusOBInfoNodes = new NotificationList<IFetusOBInfoNode>(this.OnFetusOBInfoNodesChanged,4);
        }

        /// <summary>
        /// Children are matched to nodes by reference. A removed node's child is deactivated and
        /// dropped. An added node reuses an existing child or gets a new one with the current
        /// IsActive, and it is subscribed only while this node is active. IsWorking is then
        /// recomputed for the updated list.
        /// </summary>
        private void OnFetusOBInfoNodesChanged(object sender, CollectionChangedArgs<IFetusOBInfoNode> e)
        {
            foreach (var removedItem in e.RemovedItems)
            {
                OBFeaturesScanNodeVM removeOBScanVm = this.ChildNodes.FirstOrDefault(x => x.FetalAvgUsObInfo == removedItem);
                removedItem.IsWorkingChanged -= this.OnFetusOBInfoIsWorkingChanged;
                if (removeOBScanVm != null)
                    removeOBScanVm.IsActive = false;
                this.ChildNodes.Remove(removeOBScanVm);
            }

            foreach (var addedItem in e.AddedItems)
            {
                OBFeaturesScanNodeVM addOBScanVm = this.ChildNodes.FirstOrDefault(x => x.FetalAvgUsObInfo == addedItem);
                if (addOBScanVm == null)
                {
                    addOBScanVm = new OBFeaturesScanNodeVM(addedItem) { IsActive = this.IsActive };
                    this.ChildNodes.Add(addOBScanVm);
                }
                if (this.IsActive)
                {
                    addedItem.IsWorkingChanged += this.OnFetusOBInfoIsWorkingChanged;
                }
            }
            this.OnFetusOBInfoIsWorkingChanged(this, EventArgs.Empty);
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (this.IsActive)
            {
                foreach (var fetusOBInfoNode in _fetusOBInfoNodes)
                {
                    fetusOBInfoNode.IsWorkingChanged += this.OnFetusOBInfoIsWorkingChanged;
                }
                // Recomputed on activation, because working changes were not observed while
                // inactive.
                this.OnFetusOBInfoIsWorkingChanged(this, EventArgs.Empty);
            }
            else
            {
                foreach (var fetusOBInfoNode in _fetusOBInfoNodes)
                {
                    fetusOBInfoNode.IsWorkingChanged -= this.OnFetusOBInfoIsWorkingChanged;
                }
            }
        }

        /// <summary>
        /// Example: with three nodes of which one is working, IsWorking becomes true; with an empty
        /// list it becomes false.
        /// </summary>
        private void OnFetusOBInfoIsWorkingChanged(object sender, EventArgs e)
        {
            this.IsWorking = _fetusOBInfoNodes.Any(x => x.IsWorking);
        }

        /// <summary>
        /// Each callback is optional, and a null one is skipped.
        /// </summary>
        protected override void OnIsWoringChanged()
        {
            base.OnIsWoringChanged();
            if (this._onIsWorkingChangedCallBack != null)
                this._onIsWorkingChangedCallBack();
        }

        protected override void OnIsEmptyChanged()
        {
            base.OnIsEmptyChanged();
            if (this._onIsEmptyChangedCallBack != null)
                this._onIsEmptyChangedCallBack();
        }
    }
}
