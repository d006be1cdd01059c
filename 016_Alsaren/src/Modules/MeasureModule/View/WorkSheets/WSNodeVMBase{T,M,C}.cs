/*
 * Binds a work-sheet node view model to a ResultsNode model with children of type C, and keeps a
 * collection of child view models of type T. Activation and editing are pushed down to the
 * children. While active, the node listens to the model's working and child events and to its own
 * child collection. IsEmpty is derived from the children: the node is empty when no child is
 * non-empty, which includes having no children. Subclasses override OnChildNodesChanged to turn
 * model child changes into child view models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    /// <summary>
    /// 表格节点枚举，对应ResultsNode
    /// </summary>
    public abstract class WSNodeVMBase<T, M, C> : WSNodeVMBase
        where T : WSNodeVMBase
        where M : MeasureModule.Results.ResultsNode<C>
        where C : INamedObject<string>
    {
        /// <summary>
        /// The model's children when this node was last deactivated.
        /// </summary>
        private List<C> _childrenAtDeactivation = new List<C>();

        #region Constructors
        /// <summary>
        /// The header starts hidden here, overriding the base default of true; the full-title flag
        /// is fixed for the node's lifetime.
        /// </summary>
        protected WSNodeVMBase(M workSheetNode, bool isShowFullTitle = false)
        {
            _isShowFullTitle = isShowFullTitle;
            ChildNodes = new ObservableCollection<T>();
            WorkSheetNode = workSheetNode;
            IsShowHeader = false;
        }
        #endregion Constructors



        #region Methods

        protected override void OnIsEditingChanged()
        {
            foreach (var x in ChildNodes)
            {
                x.IsEditing = IsEditing;
            }
            // The IsEditing setter raises IsEditing itself after this hook returns; here IsEmpty
            // is re-announced without being recomputed.
            RaisePropertyChanged(() => IsEmpty);
        }

        /// <summary>
        /// Activation flows down to children first, then this node subscribes to the model and
        /// replays its current state as if every child were just added, and every child gone since
        /// the deactivation just removed.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            foreach (var x in ChildNodes)
            {
                x.IsActive = IsActive;
                // Removing the handler before adding it keeps a single subscription per child even
                // if activation is set more than once.
                x.PropertyChanged -= OnChildVMPropertyChanged;
                if (IsActive) x.PropertyChanged += OnChildVMPropertyChanged;
            }

            if (IsActive)
            {
                WorkSheetNode.IsWorkingChanged += OnIsWorkingChanged;
                WorkSheetNode.ChildNodesChanged += OnChildNodesChanged;
                ChildNodes.CollectionChanged += OnChildVMNodesChanged;
                // This call copies the model's working flag, which may have changed while the node
                // was inactive. In the replay that follows, with children a, b, c at deactivation
                // and b, c, d now, a is reported removed and b, c, d added; on first activation
                // the stored list is empty, so nothing is reported removed.
                OnIsWorkingChanged(WorkSheetNode, EventArgs.Empty);
                // Sending all current children as added items, and those gone while inactive as
                // removed, lets one handler rebuild the child view models.
                OnChildNodesChanged(WorkSheetNode,
                       new CollectionChangedArgs<C>(_childrenAtDeactivation.Where(x => !WorkSheetNode.Contains(x)).ToList(), WorkSheetNode.ToList()));
            }
            else
            {
                WorkSheetNode.ChildNodesChanged -= OnChildNodesChanged;
                ChildNodes.CollectionChanged -= OnChildVMNodesChanged;
                WorkSheetNode.IsWorkingChanged -= OnIsWorkingChanged;
                // The snapshot is taken after unsubscribing, so the next activation can work out
                // which children disappeared in the meantime.
                _childrenAtDeactivation = WorkSheetNode.ToList();
            }

            base.OnIsActiveChanged();
        }

        private void OnChildVMPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null or empty property name means all properties may have changed, so emptiness is
            // recomputed in that case as well.
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "IsEmpty")
                IsEmpty = !ChildNodes.Any(x => !x.IsEmpty);
        }

        protected virtual void OnChildVMNodesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (T x in e.OldItems) x.PropertyChanged -= OnChildVMPropertyChanged;
            // The remove-then-add on new items avoids a second subscription for a child that
            // activation already hooked up; emptiness is then recomputed over the whole
            // collection.
            if (e.NewItems != null)
                foreach (T x in e.NewItems) { x.PropertyChanged -= OnChildVMPropertyChanged; x.PropertyChanged += OnChildVMPropertyChanged; }
            IsEmpty = !ChildNodes.Any(x => !x.IsEmpty);
        }

        /// <summary>
        /// Empty by default; overrides receive both real model changes and the replay sent on
        /// activation.
        /// </summary>
        protected virtual void OnChildNodesChanged(object sender, CollectionChangedArgs<C> e)
        {
        }
        protected virtual void OnIsWorkingChanged(object sender, EventArgs eventArgs)
        {
            // Mirrors the model's flag, so the IsWorking setter runs the OnIsWoringChanged hook
            // only on a real change.
            IsWorking = WorkSheetNode.IsWorking;
        }
        #endregion Methods

        #region Properties

        public ObservableCollection<T> ChildNodes { get; private set; }
        public M WorkSheetNode { get; private set; }

        private readonly bool _isShowFullTitle;
        protected bool IsShowFullTitle { get { return _isShowFullTitle; } }
        #endregion Properties

    }
}
