/*
 * Label control that binds its AdditionalText to the Description of an IViewModel data context
 * through a localization converter. The layout is reshaped by whether that text is empty. Each
 * DataContext change drops the old binding and creates a new one. The AdditionalText change
 * callback then switches between the normal and additional text blocks and resizes the grid rows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Alsaren.Controls.Extensions;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CustomControls
{
    /// <summary>
    /// Interaction logic for SpinLable.xaml
    /// </summary>
    public partial class SpinLable : UserControl
    {
        public SpinLable()
        {
            InitializeComponent();
            // Attached after InitializeComponent, so the handler fires on later DataContext
            // changes, including the first one from a parent.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
        }

        #region AdditionalText

        public string AdditionalText
        {
            get { return (string)GetValue(AdditionalTextProperty); }
            set { SetValue(AdditionalTextProperty, value); }
        }

        /// <summary>
        /// AddOwner shares IconButton's AdditionalText property with this control. The metadata
        /// here adds the callback that updates the layout.
        /// </summary>
        public static readonly DependencyProperty AdditionalTextProperty = IconButton.AdditionalTextProperty.AddOwner(typeof(SpinLable),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnAdditionalTextPropertyChanged)));

        private static void OnAdditionalTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpinLable spinLable = d as SpinLable;
            if (spinLable != null)
            {
                spinLable.OnAdditionalTextChanged();
            }
        }

        /// <summary>
        /// With no additional text, the two rows split 0.5/0.5 and the normal text block shows.
        /// Otherwise they split 0.6/0.4 and the additional block replaces it.
        /// </summary>
        private void OnAdditionalTextChanged()
        {
            if (string.IsNullOrEmpty(AdditionalText))
            {
                layoutGrid.RowDefinitions[0].Height = new GridLength(0.5, GridUnitType.Star);
                layoutGrid.RowDefinitions[1].Height = new GridLength(0.5, GridUnitType.Star);
                normalTextblock.Visibility = Visibility.Visible;
                additionalTextblock.Visibility = Visibility.Collapsed;
            }
            else
            {
                layoutGrid.RowDefinitions[0].Height = new GridLength(0.6, GridUnitType.Star);
                layoutGrid.RowDefinitions[1].Height = new GridLength(0.4, GridUnitType.Star);
                normalTextblock.Visibility = Visibility.Collapsed;
                additionalTextblock.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region Data context auto binding

        /// <summary>
        /// The old binding is cleared before a new one is set, so a null DataContext leaves
        /// AdditionalText unbound.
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

        private void ClearAutoBinidng()
        {
            BindingOperations.ClearBinding(this, AdditionalTextProperty);
        }

        /// <summary>
        /// Binds only when DataContext implements IViewModel. The converter parameter is
        /// LocalizationConverterExtension.Bilingual followed by "True", the text that
        /// true.ToString() returns.
        /// </summary>
        private void SetAutoBinding()
        {
            if (this.DataContext != null)
            {
                IViewModel viewModel = this.DataContext as IViewModel;
                if (viewModel != null)
                {
                    var localizationBinding = new Binding("Description")
                    {
                        Mode = BindingMode.OneWay,
                        Source = this.DataContext,
                        Converter = LocalizationConverterExtension.Converter,
                        ConverterParameter = LocalizationConverterExtension.Bilingual + true.ToString(),
                    };
                    SetBinding(SpinLable.AdditionalTextProperty, localizationBinding);
                }
            }
        }

        #endregion Data context auto binding
    }
}
