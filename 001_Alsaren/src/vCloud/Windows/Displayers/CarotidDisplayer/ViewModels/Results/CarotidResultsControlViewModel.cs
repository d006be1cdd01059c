/*
 * Keeps a list of result rows in step with the carotid measure manager's feature-node collection.
 * The list is updated only while IsActive is true, because toggling IsActive adds or removes the
 * handler on CarotidFeatureNodeCollectionChanged. Each added CarotidIMTNode becomes an IMT row,
 * and any other node becomes a plain feature row. Removed nodes are matched to rows by feature
 * reference. The control starts hidden and becomes visible once a change arrives with added items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features.ResultNode;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Results
{
    public class CarotidResultsControlViewModel : ViewModel
    {
        private readonly ICarotidMeasureManager _carotidMeasureManager;
        public ObservableCollection<CarotidBaseNodeViewModel> FeatureResults { get; }

        private double _fontSize;
        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    OnPropertyChanged(nameof(FontSize));
                }
            }
        }

        private bool _isActive;
        /// <summary>
        /// 当IsActive==False时，禁用事件响应
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                // The equality check keeps the handler from being subscribed twice, or removed
                // when it was never added.
                if (_isActive != value)
                {
                    _isActive = value;
                    if (_isActive)
                    {
                        _carotidMeasureManager.CarotidFeatureNodeCollectionChanged +=
                            OnCarotidFeatureNodeCollectionChanged;
                    }
                    else
                    {
                        _carotidMeasureManager.CarotidFeatureNodeCollectionChanged -=
                            OnCarotidFeatureNodeCollectionChanged;
                    }
                    OnPropertyChanged(nameof(IsActive));
                }
            }
        }
        public CarotidResultsControlViewModel()
        {
            // The manager is fetched once here; IsActive relies on this field to subscribe.
            _carotidMeasureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();
            FeatureResults = new ObservableCollection<CarotidBaseNodeViewModel>();
            IsVisible = false;
        }

        private void OnCarotidFeatureNodeCollectionChanged(object sender, CollectionChangedArgs<CarotidBaseNode> e)
        {
            if (e.RemovedItems != null)
            {
                foreach (CarotidBaseNode featureNode in e.RemovedItems)
                {
                    // If no row has this feature, f is null and Remove finds nothing to take out.
                    var f = FeatureResults.FirstOrDefault(item => item.MeasureFeature == featureNode.MeasureFeature);
                    FeatureResults.Remove(f);
                }
            }

            if (e.AddedItems != null)
            {
                foreach (CarotidBaseNode node in e.AddedItems)
                {
                    CarotidIMTNode imtNode = node as CarotidIMTNode;
                    if (imtNode != null)
                    {
                        // The cast expects an IMT node's feature to be an AutoMeasureFeature; the
                        // IMT row then reads its inner results at construction.
                        FeatureResults.Add(new CarotidIMTNodeViewModel(imtNode.BriefName, (AutoMeasureFeature) imtNode.MeasureFeature));
                    }
                    else
                    {
                        FeatureResults.Add(new CarotidFeatureNodeViewModel(node.BriefName, node.MeasureFeature));
                    }
                }

                // This runs whenever AddedItems is non-null, even if the list is empty, and
                // nothing in this class sets IsVisible back to false.
                IsVisible = true;
            }
        }
    }
}
