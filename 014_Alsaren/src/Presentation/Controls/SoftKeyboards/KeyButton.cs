/*
 * Provides the soft-keyboard key controls: a plain button, an auto-repeating button and a toggle
 * button, each with a theme style keyed on its own type. Each control rebinds itself whenever its
 * DataContext changes. It first removes the old bindings. It then binds Content, Text, IsEnabled
 * and Visibility one-way to a view model's Description, IsEnabled and IsVisible, and binds Command
 * to the DataContext itself when that is an ICommand. The toggle also takes IsChecked from an
 * IIsCheckedAware context. Every click runs inside an AuditTrial scope labelled with the key's
 * Text, and ToggleKeyButton holds the IsPathContent registration the other two reuse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Alsaren.Controls.Extensions;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Presentation.Controls.SoftKeyboards
{
    /// <summary>
    /// A keyboard key button.
    /// </summary>
    public class KeyButton : Button
    {
        /// <summary>
        /// AddOwner shares Border's CornerRadius property, with its identity and default, so a
        /// template can pass the value straight to a Border.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = Border.CornerRadiusProperty.AddOwner(typeof(KeyButton));

        /// <summary>
        /// Reuses TextBlock's Text property with an empty-string default, so the audit label is
        /// empty rather than null when nothing is bound.
        /// </summary>
        public static readonly DependencyProperty TextProperty = TextBlock.TextProperty.AddOwner(typeof(KeyButton), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Reading ToggleKeyButton's static field here runs that type's static initialization
        /// first, so the registered property (default false) exists before it gains this second
        /// owner.
        /// </summary>
        public static readonly DependencyProperty IsPathContentProperty = ToggleKeyButton.IsPathContentProperty.AddOwner(typeof(KeyButton));

        static KeyButton()
        {
            // Makes WPF look up the theme style keyed by KeyButton instead of the inherited Button
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(KeyButton), new FrameworkPropertyMetadata(typeof(KeyButton)));
        }

        /// <summary>
        /// When true, Content is not bound to Description, so Content set in markup or by the
        /// style, such as a drawn path, stays in place; Text is still bound.
        /// </summary>
        public bool IsPathContent
        {
            get { return (bool)GetValue(IsPathContentProperty); }
            set { SetValue(IsPathContentProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public KeyButton()
        {
            // Subscribing in the constructor means the first DataContext value, including one
            // inherited from a parent element, already triggers binding.
            DataContextChanged += OnDataContextChanged;
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A switch from context A to B clears A's bindings and then builds B's; a switch to
            // null only clears, and the first assignment from null only binds.
            if (e.OldValue != null)
            {
                ClearAutoBinidng();
            }
            if (e.NewValue != null)
            {
                SetAutoBinding();
            }
        }

        /// <summary>
        /// ClearBinding removes any binding on these properties, including ones written in markup,
        /// so after a context change they fall back to local or style values.
        /// </summary>
        void ClearAutoBinidng()
        {
            BindingOperations.ClearBinding(this, TextProperty);
            BindingOperations.ClearBinding(this, ContentProperty);
            BindingOperations.ClearBinding(this, IsEnabledProperty);
            BindingOperations.ClearBinding(this, VisibilityProperty);
            BindingOperations.ClearBinding(this, CommandProperty);
        }

        void SetAutoBinding()
        {
            // Guard for direct calls; the handler only calls this with a non-null new value.
            if (this.DataContext == null)
            {
                return;
            }
            // The type checks are independent: a context that is both an IViewModel and an
            // ICommand gets the view-model bindings and the Command binding.
            var vm = this.DataContext as IViewModel;
            if (vm != null)
            {
                if (IsPathContent == false)
                {
                    var b = new Binding("Description") { Mode = BindingMode.OneWay, Source = vm };
                    this.SetBinding(ContentProperty, b);
                }
                var text = new Binding("Description") { Mode = BindingMode.OneWay, Source = vm };
                this.SetBinding(TextProperty, text);
                var bEnabled = new Binding("IsEnabled") { Mode = BindingMode.OneWay, Source = vm };
                this.SetBinding(IsEnabledProperty, bEnabled);
                // IsVisible is a bool turned into a Visibility by the shared converter instance.
                var bVisibility = new Binding("IsVisible") { Mode = BindingMode.OneWay, Source = vm, Converter = BoolToVisibilityConverterExtension.Converter };
                this.SetBinding(VisibilityProperty, bVisibility);
            }
            var viewModelCommandSource = this.DataContext as System.Windows.Input.ICommand;
            if (viewModelCommandSource != null)
            {
                // An empty path with an explicit Source binds to the source object itself, so the
                // key's Command becomes the DataContext.
                var b = new Binding("") { Mode = BindingMode.OneWay, Source = viewModelCommandSource };
                this.SetBinding(CommandProperty, b);
            }
        }

        protected override void OnClick()
        {
            // The scope is disposed when base.OnClick returns or throws, so it spans the Click
            // event and command execution. Text is the last Description value, or empty when
            // unbound.
            using (new AuditTrial("User clicks SoftKeyBoard Button:{0} ", this.Text))
            {
                base.OnClick();
            }
        }
    }

    /// <summary>
    ///  A keyboard key repeat button.
    /// </summary>
    public class RepeatKeyButton : RepeatButton
    {
        public static readonly DependencyProperty CornerRadiusProperty = Border.CornerRadiusProperty.AddOwner(typeof(RepeatKeyButton));

        public static readonly DependencyProperty TextProperty = TextBlock.TextProperty.AddOwner(typeof(RepeatKeyButton), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Same shared property as on KeyButton; this class mirrors KeyButton apart from its
        /// RepeatButton base.
        /// </summary>
        public static readonly DependencyProperty IsPathContentProperty = ToggleKeyButton.IsPathContentProperty.AddOwner(typeof(RepeatKeyButton));

        static RepeatKeyButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RepeatKeyButton), new FrameworkPropertyMetadata(typeof(RepeatKeyButton)));
        }

        public bool IsPathContent
        {
            get { return (bool)GetValue(IsPathContentProperty); }
            set { SetValue(IsPathContentProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public RepeatKeyButton()
        {
            DataContextChanged += OnDataContextChanged;
        }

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
            BindingOperations.ClearBinding(this, TextProperty);
            BindingOperations.ClearBinding(this, ContentProperty);
            BindingOperations.ClearBinding(this, IsEnabledProperty);
            BindingOperations.ClearBinding(this, VisibilityProperty);
            BindingOperations.ClearBinding(this, CommandProperty);
        }

        /// <summary>
        /// Same rules as KeyButton.SetAutoBinding; the bound Command runs on every repeat while the
        /// key is held, because each repeat goes through OnClick.
        /// </summary>
        void SetAutoBinding()
        {
            if (this.DataContext == null)
            {
                return;
            }
            var vm = this.DataContext as IViewModel;
            if (vm != null)
            {
                if (IsPathContent == false)
                {
                    var b = new Binding("Description") { Mode = BindingMode.OneWay, Source = vm };
                    this.SetBinding(ContentProperty, b);
                }
                var text = new Binding("Description") { Mode = BindingMode.OneWay, Source = vm };
                this.SetBinding(TextProperty, text);
                var bEnabled = new Binding("IsEnabled") { Mode = BindingMode.OneWay, Source = vm };
                this.SetBinding(IsEnabledProperty, bEnabled);
                var bVisibility = new Binding("IsVisible") { Mode = BindingMode.OneWay, Source = vm, Converter = BoolToVisibilityConverterExtension.Converter };
                this.SetBinding(VisibilityProperty, bVisibility);
            }
            var viewModelCommandSource = this.DataContext as System.Windows.Input.ICommand;
            if (viewModelCommandSource != null)
            {
                var b = new Binding("") { Mode = BindingMode.OneWay, Source = viewModelCommandSource };
                this.SetBinding(CommandProperty, b);
            }
        }

        protected override void OnClick()
        {
            // Each repeat passes through OnClick, so holding the key opens and disposes one audit
            // scope per repeat.
            using (new AuditTrial("User clicks SoftKeyBoard Button:{0} ", this.Text))
            {
                base.OnClick();
            }
        }
    }

    /// <summary>
    /// The Key Button is like as ToggleButton. it can call void button's click event, at the same time, toggle button's ishecked of view model.
    /// </summary>
    public class ToggleKeyButton : ToggleButton
    {
        /// <summary>
        /// Attached property with a null default and no change callback. Its static accessors let
        /// it be set on any element, and the instance property below reads the same value.
        /// </summary>
        public static readonly DependencyProperty ShadowForegroundProperty = DependencyProperty.RegisterAttached("ShadowForeground", typeof(Brush), typeof(ToggleKeyButton), new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        static ToggleKeyButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleKeyButton), new FrameworkPropertyMetadata(typeof(ToggleKeyButton)));
        }

        public static double GetKeyWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(KeyWidthProperty);
        }

        public static void SetKeyWidth(DependencyObject obj, double value)
        {
            obj.SetValue(KeyWidthProperty, value);
        }

        /// <summary>
        /// The value is stored as float, so the cast matches the registered type; setting a double
        /// through SetValue would be rejected by the property system.
        /// </summary>
        public static float GetKeyWidthScale(DependencyObject obj)
        {
            return (float)obj.GetValue(KeyWidthScaleProperty);
        }

        public static void SetKeyWidthScale(DependencyObject obj, float value)
        {
            obj.SetValue(KeyWidthScaleProperty, value);
        }

        public bool IsPathContent
        {
            get { return (bool)GetValue(IsPathContentProperty); }
            set { SetValue(IsPathContentProperty, value); }
        }

        public Brush ShadowForeground
        {
            get { return (Brush)GetValue(ShadowForegroundProperty); }
            set { SetValue(ShadowForegroundProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ToggleKeyButton()
        {
            DataContextChanged += OnDataContextChanged;
        }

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
            BindingOperations.ClearBinding(this, TextProperty);
            BindingOperations.ClearBinding(this, ContentProperty);
            BindingOperations.ClearBinding(this, IsEnabledProperty);
            BindingOperations.ClearBinding(this, VisibilityProperty);
            BindingOperations.ClearBinding(this, CommandProperty);
            // Unlike the other keys, the toggle also clears IsChecked, so a checked state pushed
            // by the previous context does not stay bound.
            BindingOperations.ClearBinding(this, IsCheckedProperty);
        }

        void SetAutoBinding()
        {
            if (this.DataContext == null)
            {
                return;
            }
            var vm = this.DataContext as IViewModel;
            if (vm != null)
            {
                if (IsPathContent == false)
                {
                    var bText = new Binding("Description") { Mode = BindingMode.OneWay, Source = vm };
                    SetBinding(ContentProperty, bText);
                }
                var text = new Binding("Description") { Mode = BindingMode.OneWay, Source = vm };
                this.SetBinding(TextProperty, text);
                var bEnabled = new Binding("IsEnabled") { Mode = BindingMode.OneWay, Source = vm };
                this.SetBinding(IsEnabledProperty, bEnabled);
                var bVisibility = new Binding("IsVisible") { Mode = BindingMode.OneWay, Source = vm, Converter = BoolToVisibilityConverterExtension.Converter };
                this.SetBinding(VisibilityProperty, bVisibility);
            }
            var viewModelCommandSource = this.DataContext as System.Windows.Input.ICommand;
            if (viewModelCommandSource != null)
            {
                var b = new Binding("") { Mode = BindingMode.OneWay, Source = viewModelCommandSource };
                this.SetBinding(CommandProperty, b);
            }
            // One-way only: the view model's IsChecked drives the toggle, and this binding never
            // writes the control's state back to the view model.
            var viewModelContainsCheckState = this.DataContext as IIsCheckedAware;
            if (viewModelContainsCheckState != null)
            {
                var b = new Binding("IsChecked") { Mode = BindingMode.OneWay, Source = viewModelContainsCheckState };
                this.SetBinding(IsCheckedProperty, b);
            }
        }

        protected override void OnClick()
        {
            // The label differs from the plain keys so toggle clicks can be told apart in the
            // audit text.
            using (new AuditTrial("User clicks SoftKeyBoard ToggleButton:{0} ", this.Text))
            {
                base.OnClick();
            }
        }

        #region Dependency Properties

        /// <summary>
        /// These static fields are still initialized before the static constructor body runs, even
        /// though they are declared after it.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = Border.CornerRadiusProperty.AddOwner(typeof(ToggleKeyButton));

        public static readonly DependencyProperty TextProperty = TextBlock.TextProperty.AddOwner(typeof(ToggleKeyButton), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Inherits lets a scale set on a keyboard container flow down to every key inside it; the
        /// default scale is 1.0f.
        /// </summary>
        public static readonly DependencyProperty KeyWidthScaleProperty = DependencyProperty.RegisterAttached("KeyWidthScale", typeof(float), typeof(ToggleKeyButton), new FrameworkPropertyMetadata(1.0f, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Also inherited down the element tree, with a default width of 1; templates or layout
        /// code read it through GetKeyWidth.
        /// </summary>
        public static readonly DependencyProperty KeyWidthProperty = DependencyProperty.RegisterAttached("KeyWidth", typeof(double), typeof(ToggleKeyButton), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The single registration of IsPathContent, with default false; KeyButton and
        /// RepeatKeyButton add themselves as owners of this same property.
        /// </summary>
        public static readonly DependencyProperty IsPathContentProperty = DependencyProperty.Register("IsPathContent", typeof(bool), typeof(ToggleKeyButton), new FrameworkPropertyMetadata(false));

        public static Brush GetShadowForeground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(ShadowForegroundProperty);
        }

        public static void SetShadowForeground(DependencyObject obj, Brush value)
        {
            obj.SetValue(ShadowForegroundProperty, value);
        }

        #endregion
    }
}
