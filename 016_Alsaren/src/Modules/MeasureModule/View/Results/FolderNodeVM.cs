/*
 * Presents one folder of measured features and derives its display texts from the folder and its
 * fetus. The constructor parses the folder's application, folder and mode texts and builds
 * Description, prefixing the fetus text when there is one. Feature view models exist only while
 * the folder is active. Activation subscribes to the folder's child changes and replays its
 * current features, and deactivation unsubscribes, disposes each feature view model and clears the
 * list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.View.Results
{
    public class FolderNodeVM : ActivableViewModel
    {
        private readonly FolderNode _folderNode;

        public ObservableCollection<FeatureNodeVM> Features { get; private set; }

        internal FolderNode FolderNode { get { return _folderNode; } }

        public string ApplicationDescription { get; private set; }
        public string FolderDescription { get; private set; }
        public string ModeDescription { get; private set; }
        public string FetusDescription { get; private set; }

        public FolderNodeVM(FetusNode fetusNode, FolderNode folderNode)
        {
            if (folderNode == null)
            {
                throw new ArgumentNullException("folderNode");
            }

            _folderNode = folderNode;
            Features = new ObservableCollection<FeatureNodeVM>();

            //Set descriptions first, as other parts depend on app, folder and mode
            string app, folder, mode;
            // The return value of TryParseFolderDescriptions is not checked; the three texts are
            // taken as the out parameters leave them.
            FolderNode.TryParseFolderDescriptions(folderNode, out app, out folder, out mode);
            ApplicationDescription = app;
            FolderDescription = folder;
            ModeDescription = mode;

            //Display folder with short application name(like SPO) and
            //folder and mode description(like 2014-02-21 10:57 2D)
            Description = FolderNode.ParseFolderDescription(_folderNode, true);

            // fetusNode must be non-null because its FetusIndex is read here. An empty fetus text
            // leaves Description as the folder text alone; otherwise a fetus text A and a folder
            // text B give "A B".
            var fetusDesc = FetusNode.ParseFetusDescription(fetusNode.FetusIndex, true, true);
            if (!string.IsNullOrEmpty(fetusDesc))
            {
                Description = string.Format("{0} {1}", fetusDesc, Description);
            }

            FetusDescription = fetusDesc;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (this.IsActive)
            {
                _folderNode.ChildNodesChanged += OnFeaturesCollectionChanged;
                OnFeaturesCollectionChanged(this, new CollectionChangedArgs<IMeasuredFeature>(null, _folderNode.ToList()));
            }
            else
            {
                _folderNode.ChildNodesChanged -= OnFeaturesCollectionChanged;
                foreach (var featureVM in Features)
                {
                    featureVM.Dispose();
                }
                Features.Clear();
            }
        }

        private void OnFeaturesCollectionChanged(object sender, CollectionChangedArgs<IMeasuredFeature> e)
        {
            // Each feature view model starts at level 0 and gets its Feature through the
            // initializer, which attaches it and builds its value and child nodes at once.
            ItemVMFactory.SyncCollection(Features, vm => vm.Feature, item => new FeatureNodeVM(item.Name) { Feature = item }, e, true);
        }
    }
}
