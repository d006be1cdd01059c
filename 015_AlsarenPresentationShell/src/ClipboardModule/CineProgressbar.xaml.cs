/*
 * Sizes a control from the width in app settings and shows or collapses it to follow the IsEnabled
 * flag of a CineProgressbarViewModel data context. When the data context changes, the
 * IsEnabledChanged subscription moves from the old view model to the new one, and the visibility
 * is then applied once from the new model's current state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.ClipboardModule.View.CineReplay;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Shell.ClipboardModule
{
    /// <summary>
    /// Interaction logic for CineProgressbar.xaml
    /// </summary>
    public partial class CineProgressbar : UserControl
    {
        public CineProgressbar()
        {
            // Uses an en-US culture whose NaN symbol is "--", so a number that is not a number
            // shows as dashes.
            var culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            culture.NumberFormat.NaNSymbol = "--";
            // The resource is added before InitializeComponent, so it already exists when the
            // markup loads.
            this.Resources.Add("NumberCulture", culture);
            InitializeComponent();

            // Reads the width setting, which defaults to "200", and parses it with the current
            // thread culture.
            this.Width = double.Parse(ResourceManager.AppSettings("PanelResources", "CineProgressBarWidth", "200"));
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as CineProgressbarViewModel;
            if (oldViewModel != null)
            {
                // Unhooks the old model so that a replaced view model no longer changes this
                // control.
                oldViewModel.IsEnabledChanged -= OnIsEnabledChanged;
            }
            var newViewModel = e.NewValue as CineProgressbarViewModel;
            if (newViewModel != null)
            {
                newViewModel.IsEnabledChanged += OnIsEnabledChanged;
                // The event only reports later changes, so this call applies the current IsEnabled
                // state at once.
                OnIsEnabledChanged(newViewModel, EventArgs.Empty);
            }
        }

        private void OnIsEnabledChanged(object sender, EventArgs e)
        {
            var cineProgressbarViewModel = sender as CineProgressbarViewModel;
            if (cineProgressbarViewModel != null)
            {
                // Collapsed, unlike Hidden, also gives up the control's layout space.
                this.Visibility = cineProgressbarViewModel.IsEnabled ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
