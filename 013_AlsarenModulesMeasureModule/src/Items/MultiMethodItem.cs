/*
 * Wraps a set of alternative measure items and forwards nearly all work to whichever one is the
 * working method: state, feature, execution, undo, activation and selection routing. The
 * constructor builds the alternatives from the child metas named in the available-methods
 * parameter. It then picks the working method named by the working-method parameter, falling back
 * to the first alternative and writing that name back as the parameter's default. Switching the
 * working method through the setter undoes and unselects the old one, clears the root's selected
 * items, initializes the new one, raises WorkingMethodChanged and asks the root to re-route
 * selection. Two lists are kept in step: the typed list and an interface-typed mirror that only
 * the change callback fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Items
{
    public class MultiMethodItem : MeasureItem, IMultiMethodItem
    {
        #region Fields

        // may have some steps causing reload the MeasureFeature
        private readonly NamedList<MeasureItem> _availableMethods;
        /// <summary>
        /// Interface-typed mirror of _availableMethods; it is filled only by
        /// OnAvailableMethodsChanged, so items must be added or removed through _availableMethods
        /// for the two to stay equal.
        /// </summary>
        private readonly NamedList<IMeasureItem> _innerAvailableMethods;

        /// <summary>
        /// Null when no alternative exists or the working-method parameter is absent; every
        /// forwarding member checks for null and then does nothing or returns Idle, null or false.
        /// </summary>
        private MeasureItem _workingMethod;

        #endregion


        #region Events

        /// <summary>
        /// Raised by OnWorkingMethodChanged, once from the constructor and again on every accepted
        /// switch.
        /// </summary>
        public event EventHandler WorkingMethodChanged;

        #endregion


        #region Properties

        /// <summary>
        /// utils for available select methods
        /// </summary>
        INamedList<IMeasureItem> IMultiMethodItem.AvailableMethods 
        { 
            get { return _innerAvailableMethods; } // bugid3336
        }

        protected NamedList<MeasureItem> AvailableMethods
        {
            get { return _availableMethods; }
        }

        IMeasureItem IMultiMethodItem.WorkingMethod
        {
            get { return WorkingMethod; }
            // The as-cast turns anything that is not a MeasureItem into null before the setter's
            // membership check.
            set { WorkingMethod = value as MeasureItem; }
        }

        /// <summary>
        /// gets the currently working measurement(I)
        /// </summary>
        protected internal MeasureItem WorkingMethod
        {
            get { return _workingMethod; }
            // A switch happens only for a different instance that is in _availableMethods; any
            // other value is ignored silently and raises no event.
            set
            {
                // bugid2099937
                if (!ReferenceEquals(_workingMethod, value) && _availableMethods.Contains(value))
                {
                    // bug 2131881, reset parent to search required value.
                    if (Parent != null && _workingMethod != null)
                    {
                        // The old method is fully undone only when this item has a parent, so its
                        // results do not remain after the switch.
                        _workingMethod.OnUnExecute(UnExecuteAction.AllSteps);
                    }

                    // change the selected status at first
                    if (_workingMethod != null)
                    {
                        _workingMethod.OnUnSelected();
                    }

                    _workingMethod = value;
                    // Clearing the root's sorted selection drops entries that may point into the
                    // method being replaced.
                    Root.SortedSelectedItems.Clear();

                    if (_workingMethod != null)
                    {
                        _workingMethod.Initialize(null); // Initialize before change selected status
                    }

                    OnWorkingMethodChanged();
                    // Passing a null route makes the root choose its current step again, which now
                    // resolves through the new working method.
                    Root.AssociatedItem.OnPreviewSelectedItemChanging(null);
                }
            }
        }

        /// <summary>
        /// State belongs entirely to the working method; with none, it reads as Idle and any
        /// assignment is discarded.
        /// </summary>
        override internal BaseState State
        {
            get
            {
                return WorkingMethod != null
                    ? WorkingMethod.State
                    : ItemStates.Idle;
            }

            set
            {
                if (WorkingMethod != null)
                {
                    WorkingMethod.State = value;
                }
            }
        }

        private MeasureParam WorkingMethodParam
        {
            // Null when the meta has no such argument; every caller checks for that.
            get { return Meta.Args.TryGetItem(MeasureParam.WorkingMethodKey); }
        }

        private MeasureParam AvailableMethodsParam
        {
            get { return Meta.Args.TryGetItem(MeasureParam.AvailableMethodsKey); }
        }

        protected internal override MeasuredFeature Feature
        {
            get
            {
                return WorkingMethod != null
                    ? WorkingMethod.Feature
                    : null;
            }
        }

        #endregion


        #region Construct

        internal MultiMethodItem(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            _innerAvailableMethods = new NamedList<IMeasureItem>(null, 4);

            // The change callback is wired before AddRange so the mirror list receives the initial
            // children.
            _availableMethods = new NamedList<MeasureItem>(OnAvailableMethodsChanged, 4);
            _availableMethods.AddRange(CreateChildItems());

            // set WorkingMethod
            if (WorkingMethodParam != null)
            {
                // For example, with alternatives "A;B", a parameter value of "B" selects B, while
                // "C" matches nothing, so A is chosen and the parameter's default becomes "A".
                var measureItem = _availableMethods.TryGetItem(WorkingMethodParam.Value);
                if (measureItem == null)
                {
                    // select working method as available methods
                    measureItem = _availableMethods.FirstOrDefault();
                    if (measureItem != null)
                    {
                        WorkingMethodParam.UpdateDefaultValue(measureItem.Name, measureItem.Priority, checkPriority: false);
                    }
                }

                // The field is assigned directly, so none of the setter's undo, selection
                // clearing, initialization or root re-routing runs; only SupportRetain and the
                // event are updated.
                _workingMethod = measureItem;
                OnWorkingMethodChanged();
            }
        }

        #endregion


        #region Methods

        protected void OnWorkingMethodChanged()
        {
            // Retain support follows the working method's and is false when there is none.
            SupportRetain = WorkingMethod != null && WorkingMethod.SupportRetain;
            EventHandler handler = WorkingMethodChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Copies each change into the interface mirror, removals before additions; a null argument
        /// changes nothing.
        /// </summary>
        protected virtual void OnAvailableMethodsChanged(object sender, CollectionChangedArgs<MeasureItem> e)
        {
            if (e != null)
            {
                foreach (var item in e.RemovedItems)
                {
                    _innerAvailableMethods.Remove(item);
                }

                foreach (var item in e.AddedItems)
                {
                    _innerAvailableMethods.Add(item);
                }
            }
        }

        #region Command

        // bugid2110431
        public override void DownloadValueFromPreviousItem()
        {
            if (WorkingMethod != null)
            {
                WorkingMethod.DownloadValueFromPreviousItem();
            }
        }

        #endregion


        #region Override Method

        /// <summary>
        /// When the meta is dirty, every alternative reloads and the result is true whatever the
        /// base returned. A dirty working-method parameter is then applied through the setter,
        /// which switches only if the looked-up item is in the list.
        /// </summary>
        public override bool Reload()
        {
            var ret = base.Reload();

            if (Meta.IsValueDirty)
            {
                foreach (var item in AvailableMethods)
                {
                    item.Reload();
                }

                if (WorkingMethodParam != null
                    && WorkingMethodParam.IsValueDirty)
                {
                    WorkingMethod = AvailableMethods.TryGetItem(WorkingMethodParam.Value);
                }

                return true;
            }

            return ret;
        }

        /// <summary>
        /// A feature created by another available method switches the working method to that
        /// creator first, so the feature is initialized by the item that made it.
        /// </summary>
        /// <summary>
        /// A feature restored from saved values is the working method's kind of feature.
        /// </summary>
        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            // The restored feature's kind depends only on the current working method; with none,
            // the result is null.
            return WorkingMethod != null ? WorkingMethod.CreateMeasureFeature(values) : null;
        }

        protected override bool OnInitialize(MeasuredFeature measuredFeature)
        {
            // when load from file, obj is the lastest executed item, 
            // so the worksingmethod may be greater than the initial.
            // when click FEATURE to start from beginning, then the 
            // workingmethod may be less than the lastest. - 2
            if (measuredFeature != null && measuredFeature.Creator != null)
            {
                // A feature made by another alternative switches to that creator through the
                // setter, which first initializes it with null; the feature itself is applied just
                // below. A creator that is not a MeasureItem becomes null and the switch is
                // ignored.
                if (!ReferenceEquals(measuredFeature.Creator, WorkingMethod))
                {
                    //dirty trick, change the working method if necessary
                    WorkingMethod = measuredFeature.Creator as MeasureItem;
                }
            }

            if (WorkingMethod != null)
            {
                WorkingMethod.Initialize(measuredFeature);
            }
            
            return true;
        }

        protected override void OnRegister(bool isRegister)
        {
            base.OnRegister(isRegister);

            // Every alternative is registered or unregistered, not only the working one.
            foreach (var item in AvailableMethods)
            {
                item.Register(isRegister);
            }
        }

        protected override bool OnExecute(PointInfo args)
        {
            return WorkingMethod != null 
                && WorkingMethod.Execute(args);
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Builds one child per name in the parameter, keeping the given order. For "A;;B;X", the
        /// empty entry is dropped and X is skipped if Meta has no child of that name, giving A and
        /// B. An absent parameter yields an empty list.
        /// </summary>
        private IEnumerable<MeasureItem> CreateChildItems()
        {
            var measureItems = new List<MeasureItem>();

            var availableMethodsParam = AvailableMethodsParam;
            if (availableMethodsParam != null)
            {
                //string: ItemNames separate by ";", Child Item's Names
                var values = availableMethodsParam.Value.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string name in values)
                {
                    var childItem = Meta.ChildItems.TryGetItem(name);
                    if (childItem != null)
                    {
                        measureItems.Add(childItem.CreateItem(this));
                    }
                }
            }

            return measureItems;
        }

        #endregion


        #region Override Method

        protected internal override void OnPreviewSelectedItemChanging(List<MeasureItem> routedItems)
        {
            if (WorkingMethod != null)
            {
                // The route arrives headed by this item; that head is stripped so the working
                // method sees the route starting at itself.
                if (routedItems != null
                    && routedItems.Count > 0
                    && ReferenceEquals(routedItems[0], this))
                {
                    routedItems.RemoveAt(0);
                }

                WorkingMethod.OnPreviewSelectedItemChanging(routedItems);
            }
        }

        internal override void OnUnExecute(UnExecuteAction action)
        {
            if (WorkingMethod != null)
            {
                WorkingMethod.OnUnExecute(action);
            }
        }

        protected internal override void OnDeActivate()
        {
            if (WorkingMethod != null)
            {
                WorkingMethod.OnDeActivate();
            }
        }

        protected internal override void OnActivate()
        {
            if (WorkingMethod != null)
            {
                WorkingMethod.OnActivate();
            }
        }

        protected internal override void OnUnSelected()
        {
            base.OnUnSelected();

            if (WorkingMethod != null)
            {
                WorkingMethod.OnUnSelected();
            }
        }

        protected override void OnChangeActiveIndex()
        {
            base.OnChangeActiveIndex();

            if (WorkingMethod != null)
            {
                WorkingMethod.ChangeActiveIndex();
            }
        }

        #endregion
 

        #endregion
    }
}
