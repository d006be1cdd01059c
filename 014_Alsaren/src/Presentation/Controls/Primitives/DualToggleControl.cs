/*
 * A GroupBox holding two BoolViewModel items, ItemA and ItemB, that follows the same auto-binding
 * scheme as ChoicesControl. While IsAutoBinding is on, each DataContext change clears the bindings
 * made for the old context. It then binds header, enabled state and visibility from an IViewModel
 * context, and the two items from an IDualToggleSelector context. Turning IsAutoBinding off
 * detaches the DataContextChanged handler and clears the bindings; turning it on reattaches the
 * handler and binds at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

using Alsaren.Controls.Extensions;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class DualToggleControl : GroupBox
    {
        public static readonly DependencyProperty OrientationProperty=
            StackPanel.OrientationProperty.AddOwner(typeof(DualToggleControl),new FrameworkPropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Null until set or bound. Both items are bound one way, so the control never replaces the
        /// context's objects.
        /// </summary>
        public static readonly DependencyProperty ItemAProperty = DependencyProperty.Register(
            "ItemA", typeof(BoolViewModel), typeof(DualToggleControl),new PropertyMetadata(null));

        public static readonly DependencyProperty ItemBProperty = DependencyProperty.Register(
            "ItemB", typeof(BoolViewModel), typeof(DualToggleControl), new PropertyMetadata(null));

        /// <summary>
        /// Nothing in this class reads ItemStyle.
        /// </summary>
        public static readonly DependencyProperty ItemStyleProperty = DependencyProperty.Register(
            "ItemStyle", typeof(Style), typeof(DualToggleControl), new PropertyMetadata(null));

        static DualToggleControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DualToggleControl), new FrameworkPropertyMetadata(typeof(DualToggleControl)));
        }

        public Style ItemStyle
        {
            get { return (Style)GetValue(ItemStyleProperty); }
            set { SetValue(ItemStyleProperty, value); }
        }

        public BoolViewModel ItemA
        {
            get { return (BoolViewModel)GetValue(ItemAProperty); }
            set { SetValue(ItemAProperty, value); }
        }

        public BoolViewModel ItemB
        {
            get { return (BoolViewModel)GetValue(ItemBProperty); }
            set { SetValue(ItemBProperty, value); }
        }
        /// <summary>
        /// Starts true to match the handler that the constructor attaches.
        /// </summary>
        private bool _isAutoBinding = true;

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public bool IsAutoBinding
        {
            get { return _isAutoBinding; }
            set
            {
                // This guard stops the handler from being attached twice when the same value is
                // set again.
                if (_isAutoBinding == value) return;
                _isAutoBinding = value;
                if (!_isAutoBinding)
                {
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

        public DualToggleControl()
        {
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The bindings name the context as an explicit Source, so without this clear they
            // would stay tied to the previous object.
            if (e.OldValue != null)
            {
                ClearAutoBinidng();
            }
            if (e.NewValue != null && IsAutoBinding)
            {
                SetAutoBinding();
            }
        }

        private void ClearAutoBinidng()
        {
            // HeaderProperty here is GroupBox's inherited HeaderedContentControl.HeaderProperty,
            // the same property that SetAutoBinding binds.
            BindingOperations.ClearBinding(this, HeaderProperty);
            BindingOperations.ClearBinding(this, IsEnabledProperty);
            BindingOperations.ClearBinding(this, VisibilityProperty);
            BindingOperations.ClearBinding(this, ItemAProperty);
            BindingOperations.ClearBinding(this, ItemBProperty);
        }

        private void SetAutoBinding()
        {
            if (DataContext == null) return;

            Binding binding;

            // The IViewModel and IDualToggleSelector checks are independent, so a context that
            // implements both gets all five bindings.
            var viewModel = DataContext as IViewModel;
            if (viewModel != null)
            {
                binding = new Binding("Description")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext,
                    Converter = LocalizationConverterExtension.Converter
                };
                SetBinding(HeaderedContentControl.HeaderProperty, binding);

                binding = new Binding("IsEnabled")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(IsEnabledProperty, binding);

                // The bool IsVisible becomes a Visibility value through the shared converter.
                binding = new Binding("IsVisible")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext,
                    Converter = BoolToVisibilityConverterExtension.Converter,
                };
                SetBinding(VisibilityProperty, binding);
            }

            // Holds the DataContext viewed as IDualToggleSelector; the bindings below still use
            // DataContext itself as their Source.
            var dualToggleControl = DataContext as IDualToggleSelector;
            if (dualToggleControl != null)
            {
                binding = new Binding("ItemA")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(ItemAProperty, binding);

                binding = new Binding("ItemB")
                {
                    Mode=BindingMode.OneWay,
                    Source=DataContext
                };
                SetBinding(ItemBProperty, binding);
            }
        }
    }
}
