/*
 * Builds a result row for an auto-measure feature that carries its own list of sub-rows, one per
 * inner node. Inner nodes that have a feature get a live row. Nodes without one get a fixed-value
 * row, which is also stored in fixedValueRows under its node, because there is no feature to match
 * it by later. The constructor fills Results from AutoMeasureInnerResults and then subscribes to
 * InnerResultCollectionChanged, so later additions and removals keep Results in step. DoDispose
 * unsubscribes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features.ResultNode;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Results
{
    public class CarotidIMTNodeViewModel : CarotidBaseNodeViewModel
    {
        public ObservableCollection<CarotidFeatureNodeViewModel> Results { get; }

        /// <summary>
        /// Holds only the rows of nodes without a feature; each entry is added and removed together
        /// with its Results entry.
        /// </summary>
        private readonly Dictionary<CarotidInnerNode, CarotidFeatureNodeViewModel> fixedValueRows = new Dictionary<CarotidInnerNode, CarotidFeatureNodeViewModel>();

        public CarotidIMTNodeViewModel(string briefName, AutoMeasureFeature measureFeature) : base(briefName, measureFeature)
        {
            Results = new ObservableCollection<CarotidFeatureNodeViewModel>();
            // A null measureFeature throws here, before the base-stored feature is ever used.
            foreach (CarotidInnerNode node in measureFeature.AutoMeasureInnerResults)
            {
                if (node.MeasureFeature == null)
                {
                    var row = new CarotidFeatureNodeViewModel(node.BriefName, node.DisplayValue, node.MeasureUnit);
                    fixedValueRows[node] = row;
                    Results.Add(row);
                }
                else
                {
                    Results.Add(new CarotidFeatureNodeViewModel(node.BriefName, node.MeasureFeature));
                }               
            }

            ((AutoMeasureFeature)MeasureFeature).InnerResultCollectionChanged += OnInnerResultCollectionChanged;
        }

        private void OnInnerResultCollectionChanged(object sender,CollectionChangedArgs<CarotidInnerNode> e)
        {
            // Removals run before additions, so a change that removes and re-adds the same node
            // ends with one row for it, placed at the end of Results.
            if (e.RemovedItems != null)
            {
                foreach (var innerNode in e.RemovedItems)
                {
                    // Rows are matched by feature; an inner node without a feature is matched to
                    // the fixed-value row it created.
                    CarotidFeatureNodeViewModel removeItem;
                    if (innerNode.MeasureFeature == null)
                    {
                        fixedValueRows.TryGetValue(innerNode, out removeItem);
                        fixedValueRows.Remove(innerNode);
                    }
                    else
                    {
                        // This takes the first row that holds the same feature reference; if no
                        // row matches, nothing is removed.
                        removeItem = Results.FirstOrDefault(r => r.MeasureFeature == innerNode.MeasureFeature);
                    }
                    if (removeItem != null)
                    {
                        Results.Remove(removeItem);
                    }
                }
            }
            if (e.AddedItems != null)
            {
                foreach (var add in e.AddedItems)
                {
                    if (add.MeasureFeature == null)
                    {
                        var row = new CarotidFeatureNodeViewModel(add.BriefName, add.DisplayValue, add.MeasureUnit);
                        fixedValueRows[add] = row;
                        Results.Add(row);
                    }
                    else
                    {
                        Results.Add(new CarotidFeatureNodeViewModel(add.BriefName, add.MeasureFeature));
                    }
                }
            }
        }

        /// <summary>
        /// The cast relies on the constructor having received an AutoMeasureFeature, which its
        /// parameter type requires.
        /// </summary>
        protected override void DoDispose()
        {
            ((AutoMeasureFeature)MeasureFeature).InnerResultCollectionChanged -= OnInnerResultCollectionChanged;
            base.DoDispose();
        }
    }
}
