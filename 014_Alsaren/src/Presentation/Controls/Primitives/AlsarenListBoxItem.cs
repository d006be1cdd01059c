using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alsaren.Presentation.Controls.Primitives
{
    /// <summary>
    /// List item that records press start in its parent AlsarenListBox and raises Reselected when
    /// an already selected item is clicked again in single selection mode.
    /// </summary>
    public class AlsarenListBoxItem : ListBoxItem
    {
        #region "定義屬性"

        public static readonly RoutedEvent ReselectedEvent = EventManager.RegisterRoutedEvent(
            "Reselected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AlsarenListBoxItem));

        public event RoutedEventHandler Reselected
        {
            add
            {
                AddHandler(ReselectedEvent, value);
            }
            remove
            {
                RemoveHandler(ReselectedEvent, value);
            }
        }

        #endregion

        #region "定義DependencyProperty"

        /// <summary>
        /// Header properties are shared with HeaderedContentControl through AddOwner, so templates
        /// can bind Header, HeaderTemplate and HeaderTemplateSelector as they would on a headered
        /// control.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
   HeaderedContentControl.HeaderProperty.AddOwner(typeof(AlsarenListBoxItem));

        public static readonly DependencyProperty HeaderTemplateProperty =
            HeaderedContentControl.HeaderTemplateProperty.AddOwner(typeof(AlsarenListBoxItem));

        public static readonly DependencyProperty HeaderTemplateSelectorProperty =
            HeaderedContentControl.HeaderTemplateSelectorProperty.AddOwner(typeof(AlsarenListBoxItem));
        #endregion

        #region ReadWrite Property

        public object Header
        {
            set { SetValue(HeaderProperty, value); }
            get { return GetValue(HeaderProperty); }
        }

        public DataTemplate HeaderTemplate
        {
            set { SetValue(HeaderTemplateProperty, value); }
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
        }

        public DataTemplateSelector HeaderTemplateSelector
        {
            set { SetValue(HeaderTemplateSelectorProperty, value); }
            get { return (DataTemplateSelector)GetValue(HeaderTemplateSelectorProperty); }
        }
        #endregion

        #region 其它成員 

        AlsarenListBox GetParentListBox()
        {
            return ItemsControl.ItemsControlFromItemContainer(this) as AlsarenListBox;
        }

        /// <summary>
        /// Hovering marks this item as the parent list's FirstLocateItem; outside a AlsarenListBox
        /// nothing is recorded.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            AlsarenListBox lbx = GetParentListBox();

            if (lbx != null)
            {
                lbx.FirstLocateItem = this;
            }

            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Inside a AlsarenListBox the press only records StartItem and skips the base handler, so
        /// selection is deferred until the button is released over the same item.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            AlsarenListBox lbx = GetParentListBox();

            if (lbx != null)
            {
                lbx.StartItem = this;
            }
            else
            {
                base.OnMouseLeftButtonDown(e);
            }
        }

        /// <summary>
        /// Inside a AlsarenListBox a right press is swallowed and does not reach the base handler.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            AlsarenListBox lbx = GetParentListBox();

            if (lbx != null)
            {
                return;
            }

            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Only a release on the item that received the press counts as a click; a drag that ends
        /// on another item leaves StartItem unmatched and nothing is selected here.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            AlsarenListBox lbx = GetParentListBox();

            if (!e.Handled && lbx != null && lbx.StartItem == this)
            {
                // IsSelected is read before the deferred base press runs, so Reselected fires only
                // when the item was already selected before this click.
                if (lbx.SelectionMode == SelectionMode.Single
                    && lbx.ItemReselect
                    && lbx.StartItem.IsSelected)
                {
                    RaiseEvent(new RoutedEventArgs(ReselectedEvent, this));
                }
            
                // StartItem is cleared before the deferred press is replayed so a later release
                // cannot match a stale start.
                lbx.StartItem = null;
                base.OnMouseLeftButtonDown(e);
            }

            base.OnMouseLeftButtonUp(e);
        }

        #endregion


    }
}
