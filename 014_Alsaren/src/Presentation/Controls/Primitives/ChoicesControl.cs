/*
 * A ListBox of selectable choices that binds its header, enabled state, visibility, items and
 * selected index to whatever view model becomes its DataContext, as long as auto binding is on. On
 * each DataContext change it first clears the bindings made for the old context, then builds new
 * ones from the interfaces the new context implements. Its items are ChoicesControlItem
 * containers, which use StartItem so that a left click selects on release rather than on press.
 * The IsAutoBinding switch adds or removes the DataContextChanged handler, so the flag and the
 * subscription must stay in step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

using Alsaren.Controls.Extensions;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class ChoicesControl : ListBox
    {
        /// <summary>
        /// Defaults to 0, and nothing in this class reads Columns or Rows.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(
            "Columns", typeof (int), typeof (ChoicesControl), new UIPropertyMetadata(0));

        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register(
            "Rows", typeof (int), typeof (ChoicesControl), new UIPropertyMetadata(0));

        /// <summary>
        /// Keeps its registered default text until auto binding replaces it with the localized
        /// Description; items also put this value into their audit record.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof (string), typeof (ChoicesControl), new UIPropertyMetadata("ChoicesControl2"));

        /// <summary>
        /// Shares StackPanel's Orientation property, but defaults here to Horizontal instead of
        /// StackPanel's Vertical.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            StackPanel.OrientationProperty.AddOwner(typeof (ChoicesControl),
                                                    new FrameworkPropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// When true, OnMouseUp marks unhandled mouse-up events as handled, so they stop bubbling
        /// past this control.
        /// </summary>
        public static readonly DependencyProperty IsBreakHitTestToParentProperty =
            DependencyProperty.Register("IsBreakHitTestToParent", typeof (bool), typeof (ChoicesControl),
                                        new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Reuses IconButton's AdditionalText property identifier, so the same property key works
        /// on both types.
        /// </summary>
        public static readonly DependencyProperty AdditionalTextProperty =
            IconButton.AdditionalTextProperty.AddOwner(typeof (ChoicesControl));

        public static readonly DependencyProperty ShowSplitterProperty = DependencyProperty.Register(
            "ShowSplitter", typeof (bool), typeof (ChoicesControl), new UIPropertyMetadata(true));

        static ChoicesControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ChoicesControl), new FrameworkPropertyMetadata(typeof(ChoicesControl)));
        }

        public bool ShowSplitter
        {
            get { return (bool) GetValue(ShowSplitterProperty); }
            set { SetValue(ShowSplitterProperty, value); }
        }

        /// <summary>
        /// Starts true to match the handler that the constructor attaches.
        /// </summary>
        private bool _isAutoBinding = true;

        public bool IsBreakHitTestToParent
        {
            get { return (bool) GetValue(IsBreakHitTestToParentProperty); }
            set { SetValue(IsBreakHitTestToParentProperty, value); }
        }

        /// <summary>
        /// The item in which the left button went down. An item selects itself on left release only
        /// while it is still StartItem, and it clears this value on leave or release.
        /// </summary>
        internal ChoicesControlItem StartItem { get; set; }

        public Orientation Orientation
        {
            get { return (Orientation) GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public int Columns
        {
            get { return (int) GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public int Rows
        {
            get { return (int) GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        public string Header
        {
            get { return (string) GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public bool IsAutoBinding
        {
            get { return _isAutoBinding; }
            set
            {
                // This guard keeps the handler from being attached twice and avoids rebuilding the
                // bindings for nothing.
                if (_isAutoBinding == value) return;
                _isAutoBinding = value;
                if (!_isAutoBinding)
                {
                    // Turning auto binding off detaches the handler and drops the existing
                    // bindings. Turning it on reattaches the handler and binds to the current
                    // DataContext at once, because no change event fires for a context that is
                    // already set.
                    DataContextChanged -= OnDataContextChanged;
                    ClearAutoBinidng();
                }
                else
                {
                    DataContextChanged += OnDataContextChanged;
                    SetAutoBinding();
                }
            }
        }

        public string AdditionalText
        {
            get { return (string) GetValue(AdditionalTextProperty); }
            set { SetValue(AdditionalTextProperty, value); }
        }

        public ChoicesControl()
        {
            DataContextChanged += OnDataContextChanged;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ChoicesControlItem();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The bindings name the context as an explicit Source, so they would keep following
            // the old object unless they are cleared here first.
            if (e.OldValue != null)
            {
                ClearAutoBinidng();
            }
            if (e.NewValue != null && IsAutoBinding)
            {
                SetAutoBinding();
            }
        }

        /// <summary>
        /// Clears every property that SetAutoBinding can bind, whichever interfaces the old context
        /// had.
        /// </summary>
        private void ClearAutoBinidng()
        {
            BindingOperations.ClearBinding(this, HeaderProperty);
            BindingOperations.ClearBinding(this, IsEnabledProperty);
            BindingOperations.ClearBinding(this, VisibilityProperty);
            BindingOperations.ClearBinding(this, ItemsSourceProperty);
            BindingOperations.ClearBinding(this, SelectedIndexProperty);
            BindingOperations.ClearBinding(this, AdditionalTextProperty);
        }

        private void SetAutoBinding()
        {
            if (DataContext == null) return;

            Binding binding;

            // The three interface checks are independent, so a context that implements IViewModel,
            // IItemsSource and ISelector gets all six bindings.
            var viewModel = DataContext as IViewModel;
            if (viewModel != null)
            {
                binding = new Binding("Description")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext,
                    Converter = LocalizationConverterExtension.Converter
                };
                SetBinding(HeaderProperty, binding);

                // Uses the same Description source as Header, but the converter parameter is the
                // Bilingual marker followed by "True", which String.Format produces from the bool.
                binding = new Binding("Description")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext,
                    Converter = LocalizationConverterExtension.Converter,
                    ConverterParameter = String.Format("{0}{1}", LocalizationConverterExtension.Bilingual, true)
                };
                SetBinding(AdditionalTextProperty, binding);

                binding = new Binding("IsEnabled")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(IsEnabledProperty, binding);

                binding = new Binding("IsVisible")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext,
                    Converter = BoolToVisibilityConverterExtension.Converter,
                };
                SetBinding(VisibilityProperty, binding);
            }

            var itemsSource = DataContext as IItemsSource;
            if (itemsSource != null)
            {
                // Items flow one way from the context's ItemSource property, so changes to the
                // control's ItemsSource are not written back.
                binding = new Binding("ItemSource")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(ItemsSourceProperty, binding);
            }

            var selector = DataContext as ISelector;
            if (selector != null)
            {
                // TwoWay, so a selection made in the list writes its index back to the context.
                binding = new Binding("SelectedIndex")
                {
                    Mode = BindingMode.TwoWay,
                    Source = DataContext
                };
                SetBinding(SelectedIndexProperty, binding);
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            // The base handler runs first, so the control's own handling happens before the event
            // is stopped from bubbling.
            if (IsBreakHitTestToParent && !e.Handled)
            {
                e.Handled = true;
            }
        }
    }
}
