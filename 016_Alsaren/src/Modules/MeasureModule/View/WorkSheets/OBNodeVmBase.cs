/*
 * Base for OB worksheet parents that hold an observable list of child view models. IsActive and
 * IsEditing are pushed down to every child. IsEmpty is true unless some child is non-empty, so an
 * empty list counts as empty.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    public abstract class OBNodeVmBase<T> : WSNodeVMBase where T : WSNodeVMBase
    {
        public ObservableCollection<T> ChildNodes { get; private set; }

        protected OBNodeVmBase()
        {
            this.ChildNodes = new ObservableCollection<T>();
            this.IsShowHeader = false;
        }

        /// <summary>
        /// Children are updated before the base handler runs. Child collection changes are watched
        /// only while active, and IsEmpty is recomputed on activation to cover changes made
        /// meanwhile.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            foreach (var item in this.ChildNodes)
            {
                item.IsActive = this.IsActive;
            }

            if (this.IsActive)
            {
                ChildNodes.CollectionChanged += this.OnChildNodesVMCollectionChanged;
                this.IsEmpty = !this.ChildNodes.Any(x => !x.IsEmpty);
            }
            else
            {
                ChildNodes.CollectionChanged -= this.OnChildNodesVMCollectionChanged;
            }

            base.OnIsActiveChanged();
        }

        private void OnChildNodesVMCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            
            this.IsEmpty = !this.ChildNodes.Any(x => !x.IsEmpty);
        }

        protected override void OnIsEditingChanged()
        {
            foreach (var item in ChildNodes)
            {
                item.IsEditing = this.IsEditing;
            }
        }
    }
}
