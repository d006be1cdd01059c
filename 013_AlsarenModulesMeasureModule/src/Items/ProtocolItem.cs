/*
 * Runs an ordered series of child measure items one step at a time, with CurrentChildItem as the
 * step that receives execution and routed selection. Children are built from every child meta
 * unless a derived constructor opts out. After a step executes, OnExecuted copies each child's
 * feature by name into this item's Feature, recalculates and derives State from the children. It
 * then re-routes selection, which moves CurrentChildItem to the next unfinished child. Undo,
 * activation, registration and reload fan out to the children. An interface-typed mirror of the
 * child list is kept in step by the collection change callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Items
{
    public class ProtocolItem : MeasureItem, IProtocolItem
    {
        #region Fields

        // stores items' collection
        private readonly NamedList<MeasureItem> _childItems;
        /// <summary>
        /// Interface-typed mirror of _childItems, filled only by OnChildItemsChanged, so children
        /// must change through _childItems.
        /// </summary>
        private readonly NamedList<IMeasureItem> _innerChildItems;

        /// <summary>
        /// The step that Execute, selection routing, unselecting and active-index changes are sent
        /// to.
        /// </summary>
        private MeasureItem _currentChildItem;

        #endregion


        #region Properties

        INamedList<IMeasureItem> IProtocolItem.ChildItems
        {
            get { return _innerChildItems; } // bugid3336
        }

        protected NamedList<MeasureItem> ChildItems
        {
            get { return _childItems; }
        }

        IMeasureItem IProtocolItem.CurrentChildItem
        {
            get { return CurrentChildItem; }
        }

        protected internal MeasureItem CurrentChildItem
        {
            get { return _currentChildItem; }
            // Accepts null or a member of ChildItems. The order is: Changing event, unselect the
            // old child, assign, initialize the new child with its own existing feature so a
            // finished step keeps its results, then the Changed event.
            set
            {
                if (!ReferenceEquals(_currentChildItem, value)
                    && (value == null || ChildItems.Contains(value)))
                {
                    OnCurrentChildItemChanging(value);

                    if (_currentChildItem != null)
                    {
                        _currentChildItem.OnUnSelected();
                    }

                    _currentChildItem = value;
                    if (_currentChildItem != null)
                    {
                        _currentChildItem.Initialize(_currentChildItem.Feature);
                    }
                    OnCurrentChildItemChanged();
                }
            }
        }

        #endregion


        #region Events

        public event EventHandler CurrentChildItemChanged;
        public event EventHandler CurrentChildItemChanging;

        #endregion


        #region Construct

        /// <summary>
        /// Passing false leaves the child list empty so a derived class can fill it itself, for
        /// example through CreateChildItems.
        /// </summary>
        protected ProtocolItem(ItemMeta meta, bool initialChildren, IMeasureItem parent = null)
            : base(meta, parent)
        {
            SupportRetain = true;

            _innerChildItems = new NamedList<IMeasureItem>(null, 4);
            // The callback is wired before AddRange so the mirror list gets the initial children.
            _childItems = new NamedList<MeasureItem>(OnChildItemsChanged, 4);

            if (initialChildren)
            {
                _childItems.AddRange(CreateChildItems(meta));
            }
        }

        internal ProtocolItem(ItemMeta meta, IMeasureItem parent = null)
            : this(meta, true, parent)
        {
        }

        #endregion


        #region Methods

        #region Command

        // bugid2110431
        // downloadAll this step, not parent item, 
        // note that "the previous stage's item" is NOT "current item's parent item",
        // for example, "Caliper > HADLow >MeasureTibialBone > HADLow > mdb"
        // there is an early exit in the last HADLow, because mdb is just added to the findResult
        // after executing the last HADLow
        public override void DownloadValueFromPreviousItem()
        {
            // If previous values exist, this item's feature is rebuilt from them directly and the
            // children are left untouched. Otherwise each child pulls its own values and
            // OnExecuted(null) assembles the feature and state from them.
            var values = Calculator.FindPreMeasureValue();
            if (values != null && values.Count > 0)
            {
                Feature = CreateMeasureFeature(values);
                Calculator.ExecuteProcessors();
                // Removing before adding moves this item to the end of the root's selection
                // without creating a duplicate entry.
                Root.SortedSelectedItems.Remove(this);
                Root.SortedSelectedItems.Add(this);
                State = ItemStates.Finished;
            }
            else
            {
                foreach (var item in ChildItems)
                {
                    item.DownloadValueFromPreviousItem();
                }
                OnExecuted(null);
            }
        }

        #endregion


        #region Override Method

        public override bool Reload()
        {
            var ret = base.Reload();

            // A dirty meta reloads every child and forces a true result.
            if (Meta.IsValueDirty)
            {
                foreach (var item in ChildItems)
                {
                    item.Reload();
                }

                ret = true;
            }

            return ret;
        }

        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            // The new feature is owned by this item and holds the given values copied by key;
            // ChildFeatures are not filled here.
            MeasuredFeature measuredFeature = new MeasuredFeature(this);
            foreach (var value in values)
            {
                measuredFeature.Values[value.Key] = value.Value;
            }

            return measuredFeature;
        }

        #endregion


        #region Events

        /// <summary>
        /// Mirrors each change into _innerChildItems, removals before additions; a null argument
        /// changes nothing.
        /// </summary>
        protected virtual void OnChildItemsChanged(object sender, CollectionChangedArgs<MeasureItem> e)
        {
            if (e != null)
            {
                foreach (var item in e.RemovedItems)
                {
                    _innerChildItems.Remove(item);
                }

                foreach (var item in e.AddedItems)
                {
                    _innerChildItems.Add(item);
                }
            }
        }

        /// <summary>
        /// must be called on the beginning of the changing method
        /// </summary>
        protected virtual void OnCurrentChildItemChanging(IMeasureItem newItem)
        {
            // newItem is not passed on; handlers receive only empty event args.
            EventHandler handler = CurrentChildItemChanging;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// must be called on the end of the changing method
        /// </summary>
        protected virtual void OnCurrentChildItemChanged()
        {
            EventHandler handler = CurrentChildItemChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion


        /// <summary>
        /// reinitialize from starting; get ready for reexecute
        /// </summary>
        protected override bool OnInitialize(MeasuredFeature measuredFeature)
        {
            // With a feature, each child is initialized from its same-named entry in ChildFeatures
            // and CurrentChildItem is kept. Without one, all children reset and the first child
            // becomes current.
            Feature = measuredFeature;

            // bug 2337318; bug 2255980
            if (Feature != null)
            {
                foreach (var item in ChildItems)
                {
                    IMeasuredFeature childMeasuredFeature;
                    // A missing name leaves the out value null, so that child starts empty.
                    Feature.ChildFeatures.TryGetValue(item.Name, out childMeasuredFeature);
                    item.Initialize(childMeasuredFeature);
                }
            }
            else
            {
                foreach (var item in ChildItems)
                {
                    item.Initialize(null);
                }
                CurrentChildItem = ChildItems[0];
            }

            // State is then derived from the children's states after their initialization.
            UpdateState();

            return true;
        }

        protected override void OnRegister(bool isRegister)
        {
            base.OnRegister(isRegister);

            foreach (var item in ChildItems)
            {
                item.Register(isRegister);
            }
        }

        /// <summary>
        /// execute current working item
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            // Only the current step executes; with none, the result is false.
            return CurrentChildItem != null 
                && CurrentChildItem.Execute(args);
        }

        // when executed, MeasuredFeature is not set, so copy each item
        protected override void OnExecuted(PointInfo args)
        {
            // The feature is created lazily, as soon as any child has one.
            if (Feature == null && ChildItems.Any(x => x.Feature != null))
            {
                Feature = new MeasuredFeature(this);
            }

            if (Feature != null)
            {
                foreach (var item in ChildItems)
                {
                    // Every child's entry is overwritten, including null ones, so undone steps
                    // also clear their slot.
                    Feature.ChildFeatures[item.Name] = item.Feature;
                }

                Calculator.Calculate();
            }

            // After the state update, the null route re-selects, which advances CurrentChildItem
            // to the next unfinished step.
            UpdateState();

            // need refresh
            OnPreviewSelectedItemChanging(null);
        }

        #endregion


        #region Override Method


        #endregion



        /// <summary>
        /// A null meta throws ArgumentException; otherwise one child is created per child meta, in
        /// meta order.
        /// </summary>
        protected List<MeasureItem> CreateChildItems(ItemMeta parantMeta)
        {
            if (parantMeta == null)
            {
                throw new ArgumentException();
            }

            var measureItems = new List<MeasureItem>();
            foreach (var itemMeta in parantMeta.ChildItems)
            {
                measureItems.Add(itemMeta.CreateItem(this));
            }

            return measureItems;
        }

        #region Override Method

        protected internal override void OnPreviewSelectedItemChanging(List<MeasureItem> routedItems)
        {
            // A route of the form [this, child, ...] is consumed by stripping this item, switching
            // to the named child if needed and passing the rest of the route on to it.
            if (routedItems != null
                && routedItems.Count > 1
                && ReferenceEquals(routedItems[0], this)
                && ChildItems.Contains(routedItems[1]))
            {
                routedItems.RemoveAt(0);
                var item = routedItems[0];
                if (!ReferenceEquals(item, CurrentChildItem))
                {
                    CurrentChildItem = item;
                }

                CurrentChildItem.OnPreviewSelectedItemChanging(routedItems);
            }
            else
            {
                // With no route, a missing current step becomes the first child; if the current
                // step is finished but this item is not, the search moves forward.
                if (CurrentChildItem == null)
                {
                    CurrentChildItem = ChildItems.FirstOrDefault();
                }
                else if (State != ItemStates.Finished
                    && CurrentChildItem.State == ItemStates.Finished)
                {
                    // For four children with current at index 1, the search starts at 2, since 2 <
                    // 3. With current at index 2, the start is 3, which is at least 3, so the
                    // search restarts at 0.
                    int index = ChildItems.IndexOf(CurrentChildItem) + 1;
                    if (index >= ChildItems.Count - 1)
                    {
                        /* 解释：后一步是外阴的面积计算、径线计算，如果从后方开始则设置的状态不正确。
                         * Explained: The next step is the perimeter calculation, diameter calculation of the Perineum.
                         * If it is set from the rear, the status is incorrect.
                         */
                        index = 0;
                    }
                    // The first unfinished child from the start index becomes current; if every
                    // one is finished, CurrentChildItem stays as it was.
                    for (int i = index; i < ChildItems.Count; i++)
                    {
                        if (ChildItems[i].State != ItemStates.Finished)
                        {
                            CurrentChildItem = ChildItems[i];
                            break;
                        }
                    }
                }

                CurrentChildItem.OnPreviewSelectedItemChanging(null);
            }
        }

        /// <summary>
        /// update according to current status. - 1
        /// </summary>
        protected virtual void UpdateState()
        {
            // With children Finished, Idle, Idle the result is Running; with all Idle, none of the
            // cases match and State is left unchanged. An empty child list counts as all finished.
            if (ChildItems.All(x => x.State == ItemStates.Finished))
            {
                State = ItemStates.Finished;
            }
            else if (ChildItems.Any(x =>
                x.State == ItemStates.Finished
                || x.State == ItemStates.Running))
            {
                State = ItemStates.Running;
            }
            else if (ChildItems.Any(x => x.State == ItemStates.Waiting))
            {
                State = ItemStates.Waiting;
            }
        }

        internal override void OnUnExecute(UnExecuteAction action)
        {
            switch (action)
            {
                case UnExecuteAction.None:
                    break;
                case UnExecuteAction.OneStep:// undo
                    // Undoing one step undoes the current child and refreshes its slot in the
                    // feature. If no child has a feature left, this item's feature is dropped and
                    // the first child becomes current; otherwise the results are recalculated.
                    if (Feature != null && CurrentChildItem != null)
                    {
                        CurrentChildItem.OnUnExecute(action);
                        Feature.ChildFeatures[CurrentChildItem.Name] = CurrentChildItem.Feature;
                        bool anyFeatureExist = ChildItems.All(x => x.Feature == null);
                        if (anyFeatureExist)
                        {
                            Feature = null;
                            CurrentChildItem = ChildItems[0];
                        }
                        else
                        {
                            Calculator.Calculate();
                        }

                        UpdateState();
                    }
                    break;
                case UnExecuteAction.AllSteps:// re-modify
                    // Every child is fully undone and the feature dropped; CurrentChildItem and
                    // State are not changed here.
                    foreach (var item in ChildItems)
                    {
                        if(item != null)
                        {
                            item.OnUnExecute(action);
                        }
                    }
                    Feature = null;
                    break;
                case UnExecuteAction.GeometryOnly:// re-modify
                    // Only the geometry of the children is undone; this item's Feature is kept.
                    foreach (var item in ChildItems)
                    {
                        if (item != null)
                        {
                            item.OnUnExecute(action);
                        }
                    }
                    break;
            }
        }

        protected internal override void OnDeActivate()
        {
            base.OnDeActivate();
            // Activation reaches every child, while unselecting and active-index changes below
            // reach only the current step.
            foreach (var item in ChildItems)
            {
                if (item != null)
                {
                    item.OnDeActivate();
                }
            }
        }

        protected internal override void OnActivate()
        {
            base.OnActivate();
            foreach (var item in ChildItems)
            {
                if (item != null)
                {
                    item.OnActivate();
                }
            }
        }

        protected internal override void OnUnSelected()
        {
            base.OnUnSelected();
            // The current step is unselected after this item's own base handling.
            if (CurrentChildItem != null)
            {
                CurrentChildItem.OnUnSelected();
            }
        }

        protected override void OnChangeActiveIndex()
        {
            base.OnChangeActiveIndex();
            if (CurrentChildItem != null)
            {
                CurrentChildItem.ChangeActiveIndex();
            }
        }

        #endregion
    }
}
