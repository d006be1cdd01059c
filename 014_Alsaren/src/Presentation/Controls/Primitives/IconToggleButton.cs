/*
 * Defines a toggle-button counterpart of IconButton that takes most of its layout and brush
 * properties from IconButton through AddOwner, so it shares defaults such as the 88 by 90 pixel
 * size. Auto-binding follows IconButton's pattern on each DataContext change. It also binds
 * IsChecked when the context implements IIsCheckedAware: two-way for ITwoWayIsCheckedAware,
 * otherwise one-way with OverrideToggleBehaviour switched on so that clicks stop flipping the
 * state. A private flag records whether auto-binding made that switch, so clearing undoes only its
 * own change. OnToggle honours the switch, and OnClick runs inside an AuditTrial scope and then
 * logs the resulting IsChecked.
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
    public class IconToggleButton : ToggleButton
    {
        /// <summary>
        /// AddOwner without new metadata keeps IconButton's metadata, so this control also starts
        /// at 88 by 90 pixels with AffectsMeasure.
        /// </summary>
        public static readonly DependencyProperty ButtonHeightProperty = IconButton.ButtonHeightProperty.AddOwner(typeof(IconToggleButton));

        public static readonly DependencyProperty ButtonWidthProperty = IconButton.ButtonWidthProperty.AddOwner(typeof(IconToggleButton));

        public static readonly DependencyProperty IconGeometryProperty = IconButton.IconGeometryProperty.AddOwner(typeof(IconToggleButton));

        public static readonly DependencyProperty IconHeightProperty = IconButton.IconHeightProperty.AddOwner(typeof(IconToggleButton));

        public static readonly DependencyProperty IconPaddingProperty = IconButton.IconPaddingProperty.AddOwner(typeof(IconToggleButton));

        /// <summary>
        /// Takes its icon from Window's Icon property, the same property IconButton adds itself to.
        /// </summary>
        public static readonly DependencyProperty IconProperty = Window.IconProperty.AddOwner(typeof(IconToggleButton));

        public static readonly DependencyProperty IconWidthProperty = IconButton.IconWidthProperty.AddOwner(typeof(IconToggleButton));

        public static readonly DependencyProperty MaskBackgroundProperty = IconButton.MaskBackgroundProperty.AddOwner(typeof(IconToggleButton));

        public static readonly DependencyProperty MaskBorderBrushProperty = IconButton.MaskBorderBrushProperty.AddOwner(typeof(IconToggleButton));

        public static readonly DependencyProperty MaskBorderThicknessProperty = IconButton.MaskBorderThicknessProperty.AddOwner(typeof(IconToggleButton));

        public static readonly DependencyProperty MaskMarginProperty = IconButton.MaskMarginProperty.AddOwner(typeof(IconToggleButton));

        public static readonly DependencyProperty MaskStyleProperty = IconButton.MaskStyleProperty.AddOwner(typeof(IconToggleButton));

        /// <summary>
        /// Registered with no metadata, so it defaults to false and the normal toggle runs.
        /// </summary>
        public static readonly DependencyProperty OverrideToggleBehaviourProperty = DependencyProperty.Register("OverrideToggleBehaviour", typeof(bool), typeof(IconToggleButton));

        public static readonly DependencyProperty TextHeightProperty = IconButton.TextHeightProperty.AddOwner(typeof(IconToggleButton));

// ReSharper disable once RedundantNameQualifier
        public static readonly DependencyProperty TextProperty = TextBlock.TextProperty.AddOwner(typeof(IconToggleButton));

        public static readonly DependencyProperty VerticalLineBrushProperty = IconButton.VerticalLineBrushProperty.AddOwner(typeof(IconToggleButton));
	
// ReSharper disable once RedundantNameQualifier
		public static readonly DependencyProperty LineHeightProperty = TextBlock.LineHeightProperty.AddOwner(typeof(IconToggleButton));
		
// ReSharper disable once RedundantNameQualifier
		public static readonly DependencyProperty LineStackingStrategyProperty = TextBlock.LineStackingStrategyProperty.AddOwner(typeof(IconToggleButton));

        /// <summary>
        /// Shared with IconButton, so its default is the empty string.
        /// </summary>
        public static readonly DependencyProperty AdditionalTextProperty = IconButton.AdditionalTextProperty.AddOwner(typeof (IconToggleButton));

        static IconToggleButton()
        {
            // Makes WPF look up the theme style keyed by IconToggleButton instead of using
            // ToggleButton's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconToggleButton), new FrameworkPropertyMetadata(typeof(IconToggleButton)));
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

        /// <summary>
        /// Set only when SetAutoBinding itself switched OverrideToggleBehaviour on. For example, if
        /// markup sets OverrideToggleBehaviour to true and a one-way context then arrives, the
        /// check before the override leaves this flag false, so a later clear keeps the markup's
        /// true.
        /// </summary>
        private bool _isToggleOverriddenByAutoBinding;

		public bool IsAutoBinding
        {
			get { return _isAutoBinding; }
			set
			{
                // Keeps a repeated value from adding the handler twice or clearing needlessly.
                if (_isAutoBinding == value)
			    {
			        return;
                }
				_isAutoBinding = value;
				// Turning auto-binding off drops the handler and clears the bindings, which also
				// undoes an override that auto-binding set. Turning it on rebinds to the current
				// DataContext straight away.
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
        /// When true, OnToggle does nothing. A click still raises Click and runs Command, but
        /// IsChecked is left unchanged.
        /// </summary>
        public bool OverrideToggleBehaviour
        {
			get { return (bool)GetValue(OverrideToggleBehaviourProperty); }
			set { SetValue(OverrideToggleBehaviourProperty, value); }
		}
		
		/// <summary>
		/// Unlike IconButton, Text keeps TextBlock's default metadata, so with no binding or local
		/// value the caption is empty. OnClick reads it for the audit and log entries.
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

		public IconToggleButton()
		{
		    // The IsAutoBinding setter is the only place that removes this handler.
		    DataContextChanged += OnDataContextChanged;
		}
		
		/// <summary>
		/// A switch from one non-null context to another both clears and rebinds, in that order.
		/// Clearing first also drops an override made for the old context before the new one is
		/// examined, so a two-way context does not inherit it.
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
		/// Clears any binding on these properties, markup ones included, and it covers IsChecked as
		/// well as IconButton's set.
		/// </summary>
		private void ClearAutoBinidng()
		{
			BindingOperations.ClearBinding(this, IconGeometryProperty);
			BindingOperations.ClearBinding(this, IconProperty);
			BindingOperations.ClearBinding(this, TextProperty);
            BindingOperations.ClearBinding(this, IsEnabledProperty); 
            BindingOperations.ClearBinding(this, VisibilityProperty); 
            BindingOperations.ClearBinding(this, CommandProperty); 
            BindingOperations.ClearBinding(this, IsCheckedProperty); 
            BindingOperations.ClearBinding(this, AdditionalTextProperty); 
            // Resets the override only if auto-binding set it, and then forgets that it did. A
            // value the user set is left alone.
            if (_isToggleOverriddenByAutoBinding)
            {
                _isToggleOverriddenByAutoBinding = false;
                OverrideToggleBehaviour = false;
            }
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
            // The interface checks below are independent, so a context can receive several groups
            // of bindings.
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

                // Binds the same Description member a second time for AdditionalText, using a
                // bilingual converter parameter.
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
                    Converter = BoolToVisibilityConverterExtension.Converter
                };

                // No converter parameter is passed here, and this class has no
                // VisibilityConverterType property.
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
            // Both icon properties read the same Icon member through different converters.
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
            
            // IsChecked
            
            var isCheckedAware = this.DataContext as IIsCheckedAware;
            // Only contexts implementing IIsCheckedAware get an IsChecked binding; the check below
            // picks its direction.
            if (isCheckedAware != null)
            {
                var twoIsCheckedAware = DataContext as ITwoWayIsCheckedAware;
                if (twoIsCheckedAware != null)
                {
                    // With TwoWay, the built-in toggle flips IsChecked on a click and the new
                    // value is written back to the source, so no override is needed.
                    binding = new Binding("IsChecked")
                    {
                        Source = this.DataContext,
                        Mode = BindingMode.TwoWay,
                    };
                }
                else
                {
                    // A read-only checked source gets a OneWay binding. The built-in toggle is
                    // turned off here because a click would set IsChecked locally and break the
                    // binding. It is reset when the DataContext changes or IsAutoBinding is turned
                    // off.
                    if (!OverrideToggleBehaviour)
                    {
                        OverrideToggleBehaviour = true;
                        _isToggleOverriddenByAutoBinding = true;
                    }

                    binding = new Binding("IsChecked")
                    {
                        Source = this.DataContext,
                        Mode = BindingMode.OneWay,
                    };
                }

                // SetBinding replaces any IsChecked binding already present, such as one from
                // markup.
                this.SetBinding(IsCheckedProperty, binding);
            }
        }

		protected override void OnClick()
		{
		    // Read once before the click, so the audit scope and the log line name the same
		    // caption even if the click changes Text through a binding.
		    var toggleButtonTitle = Text;

		    using (new AuditTrial("User clicks ToggleButton:{0}", toggleButtonTitle))
		    {
		        base.OnClick();   
		    }		    

		    // Logged after base.OnClick, so IsChecked shows the state after the click: flipped by
		    // the normal toggle, or unchanged when OverrideToggleBehaviour is on and nothing else
		    // updated it.
		    Logger.WriteLineInfo("ToggleButton:{0} IsChecked:{1}", toggleButtonTitle, IsChecked);
		}

	    /// <summary>
	    /// ToggleButton's OnClick calls OnToggle before raising Click. Returning early here
	    /// therefore leaves IsChecked as it was, while Click and Command still happen.
	    /// </summary>
	    protected override void OnToggle()
	    {
	        if (OverrideToggleBehaviour)
	        {
	            return;
	        }

	        base.OnToggle();
	    }
	}
}
