/*
 * Shows or collapses the control based on the IsEnabled flag of a CineProgressbarViewModel data
 * context. It moves its subscription to that view model's IsEnabledChanged event whenever the data
 * context is replaced.
 */
using System;
using System.Windows;
using Alsaren.Modules.ClipboardModule.View.CineReplay;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer
{
    public partial class CineProgressbar
    {
        public CineProgressbar()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
        }
        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the old view model stops it from toggling this control after it is
            // replaced.
            if (e.OldValue is CineProgressbarViewModel oldViewModel)
            {
                oldViewModel.IsEnabledChanged -= OnIsEnabledChanged;
            }
            if (e.NewValue is CineProgressbarViewModel newViewModel)
            {
                newViewModel.IsEnabledChanged += OnIsEnabledChanged;

                // Applies the current flag right away instead of waiting for the next change
                // event.
                OnIsEnabledChanged(newViewModel, EventArgs.Empty);
            }

        }
        void OnIsEnabledChanged(object sender, EventArgs e)
        {
            if (sender is CineProgressbarViewModel viewModel)
            {
                Visibility = viewModel.IsEnabled ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
