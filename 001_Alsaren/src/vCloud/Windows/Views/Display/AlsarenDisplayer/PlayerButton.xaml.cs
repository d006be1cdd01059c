/*
 * A hand-cursor button that binds itself to its data context. An IViewModel supplies one-way
 * IsEnabled and IsVisible bindings, with IsVisible converted to Visibility using
 * VisibilityConverterType as the parameter. An ICommand becomes the button's Command. While
 * IsAutoBinding is true, these bindings are cleared and rebuilt on each data context change.
 * Turning it off clears them and stops listening for changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Alsaren.Controls.Extensions;
using Alsaren.Infrastructure.ViewModels;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer
{
    public class PlayerButton : Button
    {
        public BoolToVisibilityEnums VisibilityConverterType
        {
            get { return (BoolToVisibilityEnums)GetValue(VisibilityConverterTypeProperty); }
            set { SetValue(VisibilityConverterTypeProperty, value); }
        }

        /// <summary>
        /// Starts true, matching the handler the constructor attaches. Toggling it attaches or
        /// detaches that handler and builds or clears the bindings at once.
        /// </summary>
        public bool IsAutoBinding
        {
            get { return _isAutoBinding; }
            set
            {
                if (_isAutoBinding != value)
                {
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
        }

        bool _isAutoBinding = true;

        public static readonly DependencyProperty VisibilityConverterTypeProperty = DependencyProperty.Register(
            "VisibilityConverterType",
            typeof(BoolToVisibilityEnums),
            typeof(PlayerButton),
            new FrameworkPropertyMetadata(BoolToVisibilityEnums.Visible));

        public PlayerButton()
        {
            Cursor = Cursors.Hand;
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Old bindings are cleared before new ones are set, so a new data context that is neither
        /// interface leaves nothing bound.
        /// </summary>
        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                ClearAutoBinidng();
            }
            if (e.NewValue != null)
            {
                SetAutoBinding();
            }
        }

        void ClearAutoBinidng()
        {
            BindingOperations.ClearBinding(this, IsEnabledProperty);
            BindingOperations.ClearBinding(this, VisibilityProperty);
            BindingOperations.ClearBinding(this, CommandProperty);
        }

        void SetAutoBinding()
        {
            if (DataContext == null) return;

            if (DataContext is IViewModel viewModel)
            {
                var binding = new Binding("IsEnabled")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext,
                };
                SetBinding(IsEnabledProperty, binding);

                // The converter parameter is captured when the binding is built, so later changes
                // to VisibilityConverterType take effect only after the bindings are rebuilt.
                binding = new Binding("IsVisible")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext,
                    Converter = BoolToVisibilityConverterExtension.Converter,
                    ConverterParameter = VisibilityConverterType,
                };
                SetBinding(VisibilityProperty, binding);
            }
            // Both checks run, so an object that is a view model and a command gets all three
            // bindings.
            if (DataContext is ICommand ICommand)
            {
                // An empty path binds to the source object itself, so the data context becomes the
                // Command.
                var binding = new Binding("")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext,
                };
                SetBinding(CommandProperty, binding);
            }
        }
    }
}
