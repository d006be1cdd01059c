/*
 * Builds measurement item view models and keeps view-model lists in step with changes to model
 * collections. CreateItemViewModel first looks for a creator registered for the item's exact
 * runtime type. If none is registered, it falls back to a fixed chain of type tests that ends in a
 * plain MeasureItemVM. SyncCollection applies the removed and added items of a change notification
 * to a bound view-model list; it deactivates and disposes each view model it drops and activates
 * each one it creates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.View.Menus;
using Alsaren.Modules.MeasureModule.View.Specifics;
using Alsaren.Presentation.ViewModels.Measurement.Specifics;

namespace Alsaren.Modules.MeasureModule.View
{
    internal static class ItemVMFactory
    {
        #region Fields

        /// <summary>
        /// Keyed by exact runtime type and filled only by RegisterItemViewModelCreator; while it is
        /// empty, every item goes through CreateItemVM.
        /// </summary>
        private static readonly Dictionary<Type, Func<IMeasureItem, MeasureItemVM, MeasureItemVM>> _itemVMCreators;

        #endregion

        #region Static Constructor

        static ItemVMFactory()
        {
            _itemVMCreators = new Dictionary<Type, Func<IMeasureItem, MeasureItemVM, MeasureItemVM>>();
        }

        #endregion

        #region Methods
        public static MeasureItemVM CreateItemViewModel(IMeasureItem source, MeasureItemVM parent = null)
        {
            if (source == null)
            {
                return null;
            }

            Func<IMeasureItem, MeasureItemVM, MeasureItemVM> creator;
            // The lookup uses GetType, so a creator registered for a base type or an interface is
            // never used for a derived item; such items fall through to CreateItemVM.
            if (!_itemVMCreators.TryGetValue(source.GetType(), out creator))
            {
                creator = CreateItemVM;
            }

            return creator(source, parent);
        }

        /// <summary>
        /// Register a method to create ItemViewModel by particular type.
        /// <remarks> This method can overwrite existed value. </remarks>
        /// </summary>
        /// <param name="adornerType">The item type.</param>
        /// <param name="vmCreator">The method to create ItemViewModel.</param>
        public static void RegisterItemViewModelCreator(Type adornerType, Func<IMeasureItem, MeasureItemVM, MeasureItemVM> vmCreator)
        {
            if (vmCreator == null)
            {
                throw new ArgumentNullException("vmCreator", string.Format("ViewModel creator is null reference."));
            }

            // The indexer replaces any creator already registered for the same type, and the
            // dictionary itself rejects a null type.
            _itemVMCreators[adornerType] = vmCreator;
        }


        /// <summary>
        /// Order matters: the concrete types are tested before the IMultiMethodItem and
        /// IProtocolItem interfaces, so an item that is also a protocol item still gets its
        /// specific view model. Anything that matches no test becomes a plain MeasureItemVM.
        /// </summary>
        private static MeasureItemVM CreateItemVM(IMeasureItem item, MeasureItemVM parent)
        {
            var psad = item as PSAD;
            if (psad != null)
            {
                // PsadVM takes a ProtocolItem, so the PSAD item is passed through that cast;
                // VasPlaquesVM below is handled the same way.
                return new PsadVM((ProtocolItem)item, parent);
            }

            var fivt = item as FlowVolTaMax;
            if (fivt != null)
            {
                return new FlowVolTaMaxVM(fivt, parent);
            }

            var hr = item as HeartRate;
            if (hr != null)
            {
                return new HrVM(hr, parent);
            }

            var aa = item as HipTwoAngle;
            if (aa != null)
            {
                return new HipTwoAngleVM(aa, parent);
            }

            var vp = item as VasPlaques;
            if (vp != null)
            {
                return new VasPlaquesVM((ProtocolItem)item, parent);
            }

            var pisa = item as Pisa;
            if (pisa != null)
            {
                return new PisaVM(pisa, parent);
            }
            var multiMethodItem = item as IMultiMethodItem;
            if (multiMethodItem != null)
            {
                return new MultiMethodItemVM(multiMethodItem, parent);
            }

            var protocolItem = item as IProtocolItem;
            if (protocolItem != null)
            {
                return new ProtocolItemVM(protocolItem, parent);

            }
            return new MeasureItemVM(item, parent);
        }

        #endregion
        /// <summary>
        /// Synchronize the collection. Make sure the target collection changes same with source collection.
        /// The targe collection is for UI display and can be bound with selectors.
        /// </summary>
        /// <typeparam name="TVM">ViewModel type.</typeparam>
        /// <typeparam name="T">Source model type.</typeparam>
        /// <param name="target">Target collection.</param>
        /// <param name="selector">Function to get instance of source model bound to particular ViewModel. 
        /// Parameter is ViewModel, result is model instance. </param>
        /// <param name="creator">Function to create ViewModel from model instance.</param>
        /// <param name="e">Collection changed arguments.</param>
        /// <param name="setActive">Whether the created ViewModel is activable.</param>
        internal static void SyncCollection<TVM, T>(
            Collection<TVM> target,
            Func<TVM, T> selector,
            Func<T, TVM> creator,
            CollectionChangedArgs<T> e,
            bool setActive = true)
            where TVM : ActivableViewModel
            where T : class
        {
            // Removals run before additions and null items are skipped. A view model matches when
            // selector returns the very same model reference, and for each removed item only the
            // first match is removed.
            foreach (T item in e.RemovedItems.Where(item => item != null))
            {
                for (int i = 0; i < target.Count; i++)
                {
                    if (selector(target[i]) == item)
                    {
                        TVM itemView = target[i];
                        target.RemoveAt(i);

                        if (setActive)
                        {
                            // The view model is already out of target when it is deactivated here
                            // and then disposed if it implements IDisposable.
                            itemView.IsActive = false;
                        }

                        var disposable = itemView as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }

                        break;
                    }
                }
            }

            foreach (T item in e.AddedItems.Where(item => item != null))
            {
                // This is a linear search: if existingIndex equals target.Count after the loop, no
                // view model wraps the item yet. Example: target holds views for A and B and the
                // added items are B and C. B is found at index 1 and skipped. C is not found,
                // because the index reaches 2, which equals Count, so a new view is created and
                // appended at the end whatever its position in the source.
                int existingIndex = 0;
                for (; existingIndex < target.Count; existingIndex++)
                {
                    if (selector(target[existingIndex]) == item)
                    {
                        break;
                    }
                }

                if (existingIndex == target.Count)
                {
                    TVM itemView = creator(item);

                    if (setActive)
                    {
                        itemView.IsActive = true;
                    }

                    target.Add(itemView);
                }
            }
        }
    }
}
