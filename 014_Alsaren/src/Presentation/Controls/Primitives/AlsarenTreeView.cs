/*
 * A tree view whose items report clicks as an ItemClicked routed event on the owning
 * AlsarenTreeView instead of using TreeViewItem's own mouse handling. Each item's selection
 * follows its IsSelectedEx property. Both the tree and each item generate AlsarenTreeViewItem
 * containers, so every nesting level behaves alike.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alsaren.Presentation.Controls.Primitives
{
	public class AlsarenTreeViewItem : TreeViewItem
	{
		/// <summary>
		/// Setting IsSelectedEx copies its value into IsSelected through the change callback.
		/// </summary>
		public static readonly DependencyProperty IsSelectedExProperty = DependencyProperty.Register(
				"IsSelectedEx", typeof(bool), typeof(AlsarenTreeViewItem),
				new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsSelectedExPropertyChanged)));
		public bool IsSelectedEx
		{
			get { return (bool)GetValue(IsSelectedExProperty); }
			set { SetValue(IsSelectedExProperty, value); }
		}
		private static void OnIsSelectedExPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AlsarenTreeViewItem vti = d as AlsarenTreeViewItem;
			if (d != null)
			{
				vti.IsSelected = vti.IsSelectedEx;
			}
		}

		private ItemsControl ParentItemsControl
		{
			get { return ItemsControlFromItemContainer(this); }
		}
		private AlsarenTreeView ParentTreeView
		{
			get
			{
				ItemsControl itemsControl = ParentItemsControl;
				// Walks up through parent items level by level until it reaches an
				// AlsarenTreeView, returning null if there is none.
				while (itemsControl != null)
				{
					AlsarenTreeView ttv = itemsControl as AlsarenTreeView;
					if (ttv != null)
					{
						return ttv;
					}
					itemsControl = ItemsControlFromItemContainer(itemsControl);
				}
				return null;
			}
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			// Any IsSelected change is immediately overwritten with IsSelectedEx. Selection from
			// the keyboard or from the base therefore does not stick unless IsSelectedEx already
			// holds that value.
			if (e.Property == IsSelectedProperty)
			{
				IsSelected = IsSelectedEx;
			}
			base.OnPropertyChanged(e);
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new AlsarenTreeViewItem();
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is AlsarenTreeViewItem;
		}

		/// <summary>
		/// The base is not called, so TreeViewItem's own mouse-down handling is skipped.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (!e.Handled)
			{
				e.Handled = true;
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if (!e.Handled)
			{
				AlsarenTreeView ttv = ParentTreeView;
				if (ttv != null)
				{
					// Raised on the tree with this item's DataContext passed as Source. Marking
					// the event handled stops the enclosing items, which check e.Handled, from
					// raising ItemClicked again as mouse-up bubbles.
					ttv.RaiseEvent(new RoutedEventArgs(AlsarenTreeView.ItemClickedEvent, this.DataContext));
					e.Handled = true;
				}
			}
		}
	}

	public class AlsarenTreeView : TreeView
	{
		public event RoutedEventHandler ItemClicked
		{
			add { AddHandler(ItemClickedEvent, value); }
			remove { RemoveHandler(ItemClickedEvent, value); }
		}
		/// <summary>
		/// Registered with AlsarenTreeViewItem as owner, but it is always raised on the
		/// AlsarenTreeView and bubbles up from there.
		/// </summary>
		public static readonly RoutedEvent ItemClickedEvent = EventManager.RegisterRoutedEvent(
				"ItemClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AlsarenTreeViewItem));

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new AlsarenTreeViewItem();
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is AlsarenTreeViewItem;
		}
	}
}
