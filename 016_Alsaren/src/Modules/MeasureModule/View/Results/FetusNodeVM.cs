/*
 * Wraps a fetus node for display and keeps a list of folder view models for it only while it is
 * active. Activation subscribes to the node's child changes and replays its current folders
 * through the same handler. Deactivation unsubscribes, deactivates every folder view model and
 * empties the list, so an inactive instance holds no folder state.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.View.Results
{
    public class FetusNodeVM : ActivableViewModel
    {
        internal FetusNode FetusNode { get; private set; }

        public ObservableCollection<FolderNodeVM> Folders { get; private set; }

        public bool IsShowHeader { get; private set; }

        public FetusNodeVM(FetusNode fetusNode)
        {
            FetusNode = fetusNode;
            Folders = new ObservableCollection<FolderNodeVM>();
            Description = FetusNode.ParseFetusDescription(FetusNode.FetusIndex, true, true);
            IsShowHeader = false;       
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (this.IsActive)
            {
                FetusNode.ChildNodesChanged += OnFolderNodesChanged;
                // Replaying the current folders through the handler fills Folders with what
                // already exists before any change event arrives.
                OnFolderNodesChanged(FetusNode, new CollectionChangedArgs<FolderNode>(null, FetusNode.ToList()));
            }
            else
            {
                FetusNode.ChildNodesChanged -= OnFolderNodesChanged;
                foreach (var folderVM in Folders)
                {
                    folderVM.IsActive = false;
                }
                Folders.Clear();
            }
        }

        private void OnFolderNodesChanged(object sender, CollectionChangedArgs<FolderNode> e)
        {
            // Folder view models are matched to folder nodes by their FolderNode reference, and
            // new ones are created with this fetus node.
            ItemVMFactory.SyncCollection(Folders, vm => vm.FolderNode, (folder) => new FolderNodeVM(FetusNode, folder), e, true);
        }
    }
}
