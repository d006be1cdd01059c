/*
 * Wraps a top-level menu measurement item and tracks which nested item is selected in the model.
 * While active, it listens to the item's SelectedItemChanged and DescriptionPostfixChanged events
 * and syncs both once on activation. A ProcessingBreaker is paused around selection updates from
 * the model and around selection commands from the UI. UpdateSelectedItem returns early whenever
 * the breaker reports Paused. The selected child is found by building the chain from the root item
 * down to the selected item and passing it to the item view model tree.
 */
using System;
using System.Windows;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.MeasureModule.Config;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.View.Config;

namespace Alsaren.Modules.MeasureModule.View.Menus
{
    public class TopItemVM : ActivableViewModel
    {
        private readonly ProcessingBreaker _selectedItemChangedBreaker;
        private MeasureItemVM _selectedItem;

        public Command SelectItemCommand { get; private set; }

        internal ITopItem Item { get; private set; }

        public MeasureItemVM ItemVM { get; private set; }

        /// <summary>
        /// Keeps exactly one child marked IsSelected by clearing the old child's flag before
        /// setting the new one. No property-change notification is raised here.
        /// </summary>
        public MeasureItemVM SelectedItem
        {
            get { return _selectedItem; }
            private set
            {
                if (_selectedItem != value)
                {
                    if (_selectedItem != null)
                    {
                        _selectedItem.IsSelected = false;
                    }
                    _selectedItem = value;
                    if (_selectedItem != null)
                    {
                        _selectedItem.IsSelected = true;
                    }
                }
            }
        }

        public string ItemDetailedDescription { get; private set; }

        public TopItemVM(ITopItem item)
        {
            Item = item;
            // The view model tree is built from Item.AssociatedItem, and FindItemVM later searches
            // it.
            ItemVM = ItemVMFactory.CreateItemViewModel(Item.AssociatedItem);
            SelectItemCommand = new Command("SelectItem", OnSelectItemCommandExecuted);
            _selectedItemChangedBreaker = new ProcessingBreaker(UpdateSelectedItem);
        }

        /// <summary>
        /// Item must also implement IMeasureItem, or the casts throw InvalidCastException. On
        /// activation, both handlers are run once so the description and selection match the model
        /// before any event arrives.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                ItemVM.IsActive = true;
                Item.SelectedItemChanged += RootMeasureItemOnSelectedItemChanged;
                ((IMeasureItem)this.Item).DescriptionPostfixChanged += OnDescriptionPostfixChanged;
                this.OnDescriptionPostfixChanged(this.Item, EventArgs.Empty);
                RootMeasureItemOnSelectedItemChanged(Item, EventArgs.Empty);
            }
            else
            {
                ItemVM.IsActive = false;
                Item.SelectedItemChanged -= RootMeasureItemOnSelectedItemChanged;
                ((IMeasureItem)this.Item).DescriptionPostfixChanged -= OnDescriptionPostfixChanged;
            }
        }

        /// <summary>
        /// Appends the postfix in parentheses when it is present. For example, a Description of
        /// "Length" with a postfix of "2" gives "Length(2)". The detailed description is looked up
        /// under "Measure.&lt;Description&gt;" without the postfix, and it is empty when the
        /// translation returns the name unchanged.
        /// </summary>
        private void OnDescriptionPostfixChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(((IMeasureItem)this.Item).DescriptionPostfix))
            {
                this.Description = string.Format(
                    "{0}({1})",
                    ((IMeasureItem)this.Item).Description,
                    ((IMeasureItem)this.Item).DescriptionPostfix);
            }
            else
            {
                this.Description = ((IMeasureItem)this.Item).Description;
            }

            var tempDesp = TranslateHelper.GetTranslation(
                string.Format("Measure.{0}", ((IMeasureItem)this.Item).Description));
            this.ItemDetailedDescription = string.Equals(tempDesp, ((IMeasureItem)this.Item).Description)
                                               ? string.Empty
                                               : tempDesp;
        }

        private void RootMeasureItemOnSelectedItemChanged(object sender, EventArgs eventArgs)
        {
            using (_selectedItemChangedBreaker.PauseProcessing())
            {
                UpdateSelectedItem();
            }
        }

        /// <summary>
        /// Nothing changes when the model's selection already matches SelectedItem.Item.
        /// </summary>
        private void UpdateSelectedItem()
        {
            if (_selectedItemChangedBreaker.Paused)
            {
                return;
            }
            if (Item.SelectedItem != null)
            {
                if (SelectedItem == null || SelectedItem.Item != Item.SelectedItem)
                {
                    var temp = Item.SelectedItem;
                    var itemList = new System.Collections.Generic.List<IMeasureItem>();
                    // Walks the Parent links and inserts each item at the front, so the list runs
                    // from the root down. For example, C under B under A gives [A, B, C].
                    while (temp != null)
                    {
                        itemList.Insert(0, temp);
                        temp = temp.Parent;
                    }

                    SelectedItem = ItemVM.FindItemVM(itemList);
                }
            }
            else
            {
                SelectedItem = null;
            }
        }

        /// <summary>
        /// Only RoutedEventArgs whose OriginalSource is a MeasureItemVM are acted on. The model
        /// call runs inside a paused breaker, so UpdateSelectedItem calls made during it return
        /// early.
        /// </summary>
        private void OnSelectItemCommandExecuted(object obj)
        {
            var args = obj as RoutedEventArgs;
            if (args != null)
            {
                var itemVM = args.OriginalSource as MeasureItemVM;
                if (itemVM != null)
                {
                    using (_selectedItemChangedBreaker.PauseProcessing())
                    {
                        Item.SelectItem(itemVM.Item);
                    }
                }
            }
        }
    }
}
