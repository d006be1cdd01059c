/*
 * A ListBoxItem container that, inside a ChoicesControl, moves selection from the left-button
 * press to the left-button release and writes an audit record whenever a mouse action selects it.
 * A left press only records the item as the parent's StartItem, and leaving the item clears it. A
 * left release then selects through the base press handler, but only if the item is still
 * StartItem. Each mouse override sets _isUserOperate around its base call, so OnSelected can tell
 * mouse selections from programmatic ones.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class ChoicesControlItem : ListBoxItem
    {
        public static readonly DependencyProperty MaskStyleProperty = IconButton.MaskStyleProperty.AddOwner(typeof(ChoicesControlItem));

        public Style MaskStyle
        {
            get { return (Style)GetValue(MaskStyleProperty); }
            set { SetValue(MaskStyleProperty, value); }
        }

        /// <summary>
        /// True only while a mouse override is running, so a selection made any other way produces
        /// no audit record.
        /// </summary>
        private bool _isUserOperate = false;

        public ChoicesControlItem()
        {
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _isUserOperate = true;
            if (ParentChoicesControl != null)
            {
                ParentChoicesControl.StartItem = this;
            }
            else
            {
                base.OnMouseLeftButtonDown(e);
            }
            _isUserOperate = false;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (ParentChoicesControl != null && ParentChoicesControl.StartItem == this)
            {
                // Dragging off the item before release cancels the pending selection.
                ParentChoicesControl.StartItem = null;
            }
            base.OnMouseLeave(e);
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            _isUserOperate = true;
            base.OnMouseRightButtonDown(e);
            _isUserOperate = false;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            _isUserOperate = true;
            if (!e.Handled && ParentChoicesControl != null && ParentChoicesControl.StartItem == this)
            {
                ParentChoicesControl.StartItem = null;
                // Passes the release event to the base press handler, which performs the selection
                // that was held back at press time.
                base.OnMouseLeftButtonDown(e);
            }
            else
            {
                base.OnMouseLeftButtonUp(e);
            }
            _isUserOperate = false;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            _isUserOperate = true;
            base.OnMouseEnter(e);
            _isUserOperate = false;
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            // {1} is filled with the parent's Header and {0} with the item's description.
            const string format = "User selects ChoicesControl Item:[{1} {0}]";
            AuditTrial trial = null;
            if (_isUserOperate && ParentChoicesControl != null)
            {
                string description = string.Empty;
                var viewModel = Content as ViewModel;
                if (viewModel != null)
                {
                    description = viewModel.Description;
                }
                else
                {
                    description = string.Format("{0}", Content);
                }
                // The record is created before base.OnSelected and disposed in finally, so it
                // spans the whole selection, even when that selection throws.
                trial = new AuditTrial(format, description, ParentChoicesControl.Header);
            }
            try
            {
                base.OnSelected(e);
            }
            finally
            {
                if (trial != null) trial.Dispose();
            }
        }

        private ChoicesControl ParentChoicesControl
        {
            get
            {
                // Null when the item's owner is not a ChoicesControl; in that case a left press
                // behaves as in a plain ListBoxItem.
                return ParentSelector as ChoicesControl;
            }
        }

        private Selector ParentSelector
        {
            get
            {
                return ItemsControl.ItemsControlFromItemContainer(this) as Selector;
            }
        }
    }
}
