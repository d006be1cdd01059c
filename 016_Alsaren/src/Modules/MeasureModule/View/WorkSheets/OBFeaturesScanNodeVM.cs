/*
 * Presents one fetus OB info node as a worksheet section whose children are WSFeatureNodeVM
 * instances, one for each of its feature nodes. Activation subscribes to the node's feature and
 * working events and replays its current features as additions, and deactivation unsubscribes.
 * Removals happen at once. New children are created on the main dispatcher in small batches,
 * ordered by the configured worksheet OB sequence.
 */
using System;
using System.Linq;

using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    public class OBFeaturesScanNodeVM : OBNodeVmBase<WSFeatureNodeVM>
    {
        private readonly IFetusOBInfoNode _fetusObInfoNode;

        internal IFetusOBInfoNode FetalAvgUsObInfo 
        {
            get
            {
                return _fetusObInfoNode;
            }
        }

        public OBFeaturesScanNodeVM(IFetusOBInfoNode fetusObInfoNode)
        {
            // Scene mode 0 titles the section as an OB measurement, and any other value uses the
            // REPRO title. The title then adds the fetus description and the translated category
            // and application names.
            int applicableSceneMode = Alsaren.Infrastructure.ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0);

            this._fetusObInfoNode = fetusObInfoNode;
            var header = string.Format("{0} {1}", fetusObInfoNode.CategoryName.Translate(),fetusObInfoNode.ApplicationName.Translate());
            var title = string.Format("{0} {1} ({2})", applicableSceneMode == 0 ? "OBMeasurement".Translate() : "REPROMeasurement".Translate(), FetusNode.ParseFetusDescription(fetusObInfoNode.Name), header);
            this.Description = title;
            this.IsShowHeader = true;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (this.IsActive)
            {
                this._fetusObInfoNode.FeatureNodesChanged += this.OnFeatureNodesChanged;
                this._fetusObInfoNode.IsWorkingChanged += this.OnFetusOBInfoNodeIsWorkingChanged;
                // Replaying all current features as added items builds children for every feature
                // present at activation.
                this.OnFeatureNodesChanged(this._fetusObInfoNode, new CollectionChangedArgs<FeatureNode>(null, _fetusObInfoNode.FeatureNodes.ToList()));
                this.OnFetusOBInfoNodeIsWorkingChanged(this._fetusObInfoNode, EventArgs.Empty);
            }
            else
            {
                this._fetusObInfoNode.IsWorkingChanged -= this.OnFetusOBInfoNodeIsWorkingChanged;
                this._fetusObInfoNode.FeatureNodesChanged -= this.OnFeatureNodesChanged;

            }
        }

        private void OnFetusOBInfoNodeIsWorkingChanged(object sender, EventArgs e)
        {
            this.IsWorking = _fetusObInfoNode.IsWorking;
        }

        private void OnFeatureNodesChanged(object sender, CollectionChangedArgs<FeatureNode> e)
        {
            List<FeatureNode> addedItems;
            foreach (var removedItem in e.RemovedItems)
            {
                if (removedItem != null)
                {
                    WSFeatureNodeVM removingVm = this.ChildNodes.FirstOrDefault(x => x.WorkSheetNode == removedItem);
                    if (removingVm != null)
                        removingVm.IsActive = false;
                    this.ChildNodes.Remove(removingVm);
                }
            }
            // Added features are sorted by each name's position in WorksheetOBSequence, and a name
            // absent from it gets -1 and sorts first. Example: a sequence of BPD, HC, AC and names
            // AC, X, BPD gives X, BPD, AC.
            addedItems = new List<FeatureNode>(e.AddedItems);
            var obSequence = ServiceManager.Instance.GetService<IMeasureService>().Settings.WorksheetOBSequence;
            addedItems.Sort((left,right)=>obSequence.IndexOf(left.Name)-obSequence.IndexOf(right.Name));

            // Child creation is deferred to application idle time, while IsEmpty below is copied
            // from the info node at once, before any child is added.
            ServiceManager.MainDispatcher.BeginInvoke(new Action<List<FeatureNode>>(SychAddFeatureNode), System.Windows.Threading.DispatcherPriority.ApplicationIdle, addedItems);
            IsEmpty = this._fetusObInfoNode.IsEmpty;
        }

        /// <summary>
        /// Adds at most two children per pass, skipping features the node no longer holds and
        /// features that already have a child, then reschedules the rest at Background priority.
        /// Example: five items are handled in passes of 2, 2 and 1.
        /// </summary>
        private void SychAddFeatureNode(List<FeatureNode> addedItems)
        {
            for (int i = 0; i < 2 && (addedItems.Count > 0); i++)
            {
                var addedItem = addedItems[0];
                if (_fetusObInfoNode.FeatureNodes.Contains(addedItem))
                {
                    WSFeatureNodeVM addingVm = ChildNodes.FirstOrDefault(x => x.WorkSheetNode == addedItem);
                    if (addingVm == null)
                    {
                        addingVm = new WSFeatureNodeVM(addedItem, true) {IsActive = this.IsActive };
                        this.ChildNodes.Add(addingVm);
                    }
                }
                addedItems.RemoveAt(0);
            }
            if (addedItems.Count > 0)
                ServiceManager.MainDispatcher.BeginInvoke(new Action<List<FeatureNode>>(SychAddFeatureNode), System.Windows.Threading.DispatcherPriority.Background, addedItems);
        }
    }
}
