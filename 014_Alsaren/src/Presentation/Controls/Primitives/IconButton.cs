/*
 * Defines a WPF button that shows an icon with a caption and a second caption, styled by a theme
 * style keyed by its own type and sized through the dependency properties declared here. While
 * auto-binding is on, each DataContext change first clears a fixed set of bindings and then
 * rebinds them to the new context. Which bindings are made depends on the interfaces the context
 * implements: view-model data feeds the captions, enabled state and visibility, a command context
 * feeds Command, and an icon host feeds both the image and the geometry icon. Clicks run inside an
 * AuditTrial scope built from the current Text.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.Controls.Extensions;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class IconButton : Button
    {
        /// <summary>
        /// ButtonHeight and ButtonWidth default to 88 and 90 pixels, and AffectsMeasure makes a new
        /// value re-run layout measure on this control.
        /// </summary>
        public static readonly DependencyProperty ButtonHeightProperty = DependencyProperty.Register(
            "ButtonHeight",
            typeof(GridLength),
            typeof(IconButton),
            new FrameworkPropertyMetadata(new GridLength(88, GridUnitType.Pixel), FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ButtonWidthProperty = DependencyProperty.Register(
            "ButtonWidth",
            typeof(GridLength),
            typeof(IconButton),
            new FrameworkPropertyMetadata(new GridLength(90, GridUnitType.Pixel), FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Null by default; an IIconHost context fills it from the same Icon member as the image
        /// icon, through a separate geometry converter.
        /// </summary>
        public static readonly DependencyProperty IconGeometryProperty = DependencyProperty.Register(
            "IconGeometry",
            typeof(Geometry),
            typeof(IconButton),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Star lengths are relative weights, not pixels: within one grid axis, 0.8* next to 0.2*
        /// takes four fifths of the shared space. Unlike the button size, this metadata carries no
        /// AffectsMeasure flag.
        /// </summary>
        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register(
            "IconHeight",
            typeof(GridLength),
            typeof(IconButton),
            new UIPropertyMetadata(new GridLength(0.8, GridUnitType.Star)));

        public static readonly DependencyProperty IconPaddingProperty = DependencyProperty.Register(
            "IconPadding",
            typeof(GridLength),
            typeof(IconButton),
            new UIPropertyMetadata(new GridLength(0.2, GridUnitType.Star)));

        /// <summary>
        /// Reuses Window's Icon property instead of registering a new one, so it is typed
        /// ImageSource; IconToggleButton adds itself as owner of the same property.
        /// </summary>
        public static readonly DependencyProperty IconProperty = Window.IconProperty.AddOwner(typeof(IconButton));

        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register(
            "IconWidth",
            typeof(GridLength),
            typeof(IconButton),
            new UIPropertyMetadata(new GridLength(0.8, GridUnitType.Star)));
        
        /// <summary>
        /// The mask brushes default to Transparent and the mask border and margin to zero, so the
        /// mask draws nothing until a caller sets them.
        /// </summary>
        public static readonly DependencyProperty MaskBackgroundProperty = DependencyProperty.Register(
            "MaskBackground",
            typeof(Brush),
            typeof(IconButton),
            new UIPropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty MaskBorderBrushProperty = DependencyProperty.Register(
            "MaskBorderBrush",
            typeof(Brush),
            typeof(IconButton),
            new UIPropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty MaskBorderThicknessProperty = DependencyProperty.Register(
            "MaskBorderThickness",
            typeof(Thickness),
            typeof(IconButton),
            new UIPropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty MaskMarginProperty = DependencyProperty.Register(
            "MaskMargin",
            typeof(Thickness),
            typeof(IconButton),
            new UIPropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty MaskStyleProperty = DependencyProperty.Register(
            "MaskStyle",
            typeof(Style),
            typeof(IconButton),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty TextHeightProperty = DependencyProperty.Register(
            "TextHeight",
            typeof(GridLength),
            typeof(IconButton),
            new UIPropertyMetadata(new GridLength(0.3, GridUnitType.Star)));

// ReSharper disable once RedundantNameQualifier
        public static readonly DependencyProperty TextProperty = TextBlock.TextProperty.AddOwner(typeof(IconButton), new UIPropertyMetadata("IconButton"));

        public static readonly DependencyProperty VerticalLineBrushProperty = DependencyProperty.Register(
            "VerticalLineBrush",
            typeof(Brush),
            typeof(IconButton),
            new UIPropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Read each time SetAutoBinding runs and passed as the visibility converter's parameter.
        /// ConverterParameter holds a value, not a binding, so a later change has no effect until
        /// the next rebind, which happens on a DataContext change or when IsAutoBinding is turned
        /// off and on.
        /// </summary>
        public static readonly DependencyProperty VisibilityConverterTypeProperty = DependencyProperty.Register(
            "VisibilityConverterType",
            typeof(BoolToVisibilityEnums),
            typeof(IconButton),
            new FrameworkPropertyMetadata(BoolToVisibilityEnums.NormalVisible));
	
// ReSharper disable once RedundantNameQualifier
		public static readonly DependencyProperty LineHeightProperty = TextBlock.LineHeightProperty.AddOwner(typeof(IconButton));
		
// ReSharper disable once RedundantNameQualifier
		public static readonly DependencyProperty LineStackingStrategyProperty = TextBlock.LineStackingStrategyProperty.AddOwner(typeof (IconButton));

		/// <summary>
		/// Empty by default. Auto-binding fills it from the same Description member as Text, with a
		/// converter parameter made by joining LocalizationConverterExtension.Bilingual and the
		/// text of true.
		/// </summary>
		public static readonly DependencyProperty AdditionalTextProperty = DependencyProperty.Register(
            "AdditionalText", typeof (string), typeof (IconButton), new PropertyMetadata(string.Empty));
		
        static IconButton()
        {
            // Makes WPF look up the theme style keyed by IconButton instead of using Button's
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconButton), new FrameworkPropertyMetadata(typeof(IconButton)));
        }

		public BoolToVisibilityEnums VisibilityConverterType
		{
			get { return (BoolToVisibilityEnums)GetValue(VisibilityConverterTypeProperty); }
			set { SetValue(VisibilityConverterTypeProperty, value); }
		}

		public GridLength ButtonHeight
        {
			get { return (GridLength)GetValue(ButtonHeightProperty); }
			set { SetValue(ButtonHeightProperty, value); }
		}

		public GridLength ButtonWidth
        {
			get { return (GridLength)GetValue(ButtonWidthProperty); }
			set { SetValue(ButtonWidthProperty, value); }
		}
		
		public ImageSource Icon
        {
			get { return (ImageSource)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		public Geometry IconGeometry
        {
			get { return (Geometry)GetValue(IconGeometryProperty); }
			set { SetValue(IconGeometryProperty, value); }
		}

		public GridLength IconHeight
        {
			get { return (GridLength)GetValue(IconHeightProperty); }
			set { SetValue(IconHeightProperty, value); }
		}

		public GridLength IconPadding
        {
			get { return (GridLength)GetValue(IconPaddingProperty); }
			set { SetValue(IconPaddingProperty, value); }
		}

		public GridLength IconWidth
        {
			get { return (GridLength)GetValue(IconWidthProperty); }
			set { SetValue(IconWidthProperty, value); }
		}
		
        /// <summary>
        /// True by default, to match the DataContextChanged subscription made in the constructor.
        /// </summary>
        private bool _isAutoBinding = true;

		public bool IsAutoBinding
        {
			get { return _isAutoBinding; }
			set
			{
			    // Without this check, setting the same value twice would add the handler twice or
			    // clear bindings needlessly; each real transition adds or removes exactly one
			    // subscription.
			    if (_isAutoBinding == value)
			    {
			        return;
                }
				_isAutoBinding = value;
				// Turning auto-binding off drops the handler and clears the bindings at once.
				// Turning it on rebinds to the current DataContext straight away instead of
				// waiting for the next change.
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

		public Brush MaskBackground
        {
			get { return (Brush)GetValue(MaskBackgroundProperty); }
			set { SetValue(MaskBackgroundProperty, value); }
		}

		public Brush MaskBorderBrush
        {
			get { return (Brush)GetValue(MaskBorderBrushProperty); }
			set { SetValue(MaskBorderBrushProperty, value); }
		}

		public Thickness MaskBorderThickness
        {
			get { return (Thickness)GetValue(MaskBorderThicknessProperty); }
			set { SetValue(MaskBorderThicknessProperty, value); }
		}
		
		public Thickness MaskMargin
        {
			get { return (Thickness)GetValue(MaskMarginProperty); }
			set { SetValue(MaskMarginProperty, value); }
		}

		public Style MaskStyle
        {
			get { return (Style)GetValue(MaskStyleProperty); }
			set { SetValue(MaskStyleProperty, value); }
		}

		/// <summary>
		/// Shares TextBlock's Text property but overrides its default to the literal IconButton,
		/// which shows when nothing else supplies a caption, such as when the context is not an
		/// IViewModel.
		/// </summary>
		public string Text
        {
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public GridLength TextHeight
        {
			get { return (GridLength)GetValue(TextHeightProperty); }
			set { SetValue(TextHeightProperty, value); }
		}
		
		public Brush VerticalLineBrush
        {
			get { return (Brush)GetValue(VerticalLineBrushProperty); }
			set { SetValue(VerticalLineBrushProperty, value); }
		}
	
        /// <summary>
        /// LengthConverter lets markup give LineHeight with units such as pt, in or cm.
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
		public double LineHeight
		{
			get { return (double)GetValue(LineHeightProperty); }
			set { SetValue(LineHeightProperty, value); }
		}

		public LineStackingStrategy LineStackingStrategy
		{
			get { return (LineStackingStrategy)GetValue(LineStackingStrategyProperty); }
			set { SetValue(LineStackingStrategyProperty, value); }
		}

		public string AdditionalText
		{
			get { return (string)GetValue(AdditionalTextProperty); }
			set { SetValue(AdditionalTextProperty, value); }
		}

		public IconButton()
		{
			// The IsAutoBinding setter is the only place that removes this handler.
			DataContextChanged += OnDataContextChanged;
		}

		/// <summary>
		/// Clearing comes before setting, so when the context moves from A to B no binding still
		/// points at A. The bindings name the old context as an explicit Source and would not
		/// follow DataContext on their own. A change to null only clears.
		/// </summary>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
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

		/// <summary>
		/// Clears any binding on these properties, including one set in markup, such as a Command
		/// binding from XAML. Properties with no binding keep their values.
		/// </summary>
		private void ClearAutoBinidng()
		{
			BindingOperations.ClearBinding(this, IconGeometryProperty);
			BindingOperations.ClearBinding(this, IconProperty);
			BindingOperations.ClearBinding(this, TextProperty);
            BindingOperations.ClearBinding(this, IsEnabledProperty); 
            BindingOperations.ClearBinding(this, VisibilityProperty); 
            BindingOperations.ClearBinding(this, CommandProperty); 
            BindingOperations.ClearBinding(this, AdditionalTextProperty); 
        }

        private void SetAutoBinding()
		{
            // Guards the call from the IsAutoBinding setter, which can run before any DataContext
            // is set.
            if (DataContext == null)
            {
                return;
            }

            Binding binding;            
            // The interface checks below are independent, so a context that implements several of
            // them gets each group of bindings.
            var viewModel = this.DataContext as IViewModel;
            if (viewModel != null)
			{
                // Text

                binding = new Binding("Description")
                {
                    Source = this.DataContext,
                    Mode = BindingMode.OneWay,
                    Converter = LocalizationConverterExtension.Converter
                };

                this.SetBinding(TextProperty, binding);

                // Binds Description a second time to feed AdditionalText. Only the converter
                // parameter differs, so both captions come from one source member.
                binding = new Binding("Description")
                {
                    Source = this.DataContext,
                    Mode = BindingMode.OneWay,
                    Converter = LocalizationConverterExtension.Converter,
                    ConverterParameter = string.Format("{0}{1}", LocalizationConverterExtension.Bilingual, true)
                };

                this.SetBinding(AdditionalTextProperty, binding);

                // IsEnabled

                binding = new Binding("IsEnabled")
                {
                    Source = this.DataContext,
                    Mode = BindingMode.OneWay
                };

                this.SetBinding(IsEnabledProperty, binding);

                // Visibility

                binding = new Binding("IsVisible")
                {
                    Source = this.DataContext,
                    Mode = BindingMode.OneWay,
                    Converter = BoolToVisibilityConverterExtension.Converter,
                    ConverterParameter = VisibilityConverterType
                };

                this.SetBinding(VisibilityProperty, binding);
            }

            // Command

            var command = this.DataContext as ICommand;
            if (command != null)
            {
                // An empty path binds to the source object itself, so the DataContext becomes the
                // Command.
                binding = new Binding(String.Empty)
                {
                    Source = this.DataContext,
                    Mode = BindingMode.OneWay,
                };

                this.SetBinding(CommandProperty, binding);
            }

            // Icon

            var iconHost = this.DataContext as IIconHost;
            // Both icon properties read the same Icon member through different converters, so one
            // source can drive either an image or a geometry.
            if (iconHost != null)
            {
                binding = new Binding("Icon")
                {
                    Source = this.DataContext,
                    Converter = ToImageSourceConverterExtension.Converter,
                    Mode = BindingMode.OneWay
                };

                this.SetBinding(IconProperty, binding);

                binding = new Binding("Icon")
                {
                    Source = this.DataContext,
                    Converter = ToIconGeometryConverterExtension.Converter,
                    Mode = BindingMode.OneWay
                };

                this.SetBinding(IconGeometryProperty, binding);
            }
        }

		/// <summary>
		/// The using block disposes the AuditTrial after base.OnClick has raised Click and run the
		/// command, even if they throw. It is built from Text as it stands at click time.
		/// </summary>
		protected override void OnClick()
		{
		    using (new AuditTrial("User clicks Button:{0} ",Text))
		    {
		        base.OnClick();
		    }            
		}
	}
}
