/*
 * Code-behind for the OBGraph view. A count-to-visibility converter is registered before the XAML
 * loads. GenerateViewModel always ends with a new ObGraphViewModel as DataContext. When the LMP or
 * BBT date picker's calendar closes, a valid date is uploaded to that view model. A missing or
 * rejected date is undone by refreshing the picker from its binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.View.OBGraphs;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.MeasureModule.OBTables
{
    public partial class OBGraph
    {
        public OBGraph()
        {
            // Stored in Resources before InitializeComponent so resource references in the XAML
            // can find it while loading.
            Resources["ItemsCountToLineVisibility"] = new ItemsCountToLineVisibilityConverter();
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            // The base call runs first. If the DataContext it leaves is an ObGraphViewModel, that
            // instance is disposed, and it is then replaced regardless of the dataContext
            // argument.
            var vm = DataContext as ObGraphViewModel;
            if (vm != null)
            {
                vm.Dispose();
            }
            DataContext = new ObGraphViewModel();
        }

        #region Private Methods
        /// <summary>
        /// Focus is queued at Background priority, so it runs after higher-priority dispatcher work
        /// queued during loading.
        /// </summary>
        private void OnTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, 
                new Action<FrameworkElement>(control => control.Focus()), sender);
        }

        private void TxtLMP_OnCalendarClosed(object sender, RoutedEventArgs e)
        {
            UpdateLMPBBT(txtLMP, GestationalAgeOrigin.LMP);
        }

        private void TxtBBT_OnCalendarClosed(object sender, RoutedEventArgs e)
        {
            UpdateLMPBBT(txtBBT, GestationalAgeOrigin.BBT);
        }

        private void UpdateLMPBBT(DatePicker datePicker, GestationalAgeOrigin gestationalAgeOrigin)
        {
            var vm = datePicker.DataContext as ObGraphViewModel;
            if (vm != null)
            {
                if (datePicker.SelectedDate != null)
                {
                    // The upload receives the selected date in UTC. Validation compares the local
                    // selected date with the exam date converted to local time.
                    var selectedRaiseDate = datePicker.SelectedDate.Value.ToUniversalTime();
                    if (PatientUtilities.ValidateLMPorBBT(vm.ExamDate.ToLocalTime(), datePicker.SelectedDate.Value))
                    {
                        vm.UploadOBInfo(gestationalAgeOrigin, selectedRaiseDate, -1);
                        return;
                    }
                }
                // Reached when no date is selected or validation fails. UpdateTarget rewrites the
                // picker's Text from the bound source, discarding the user's entry.
                var bindingExpression = datePicker.GetBindingExpression(DatePicker.TextProperty);
                if (bindingExpression != null) bindingExpression.UpdateTarget();
            }
        }
        #endregion

        #region Nested type: ItemsCountToLineVisibilityConverter

        internal class ItemsCountToLineVisibilityConverter : IValueConverter
        {
            #region IValueConverter Members
            /// <summary>
            /// The value's string form must parse as an int. "Horizontal" is visible for counts 3
            /// and 4; "Vertical" for 2, 3 and 4; e.g. count 2 collapses the horizontal line and
            /// shows the vertical one. Any other parameter or a non-numeric value yields
            /// UnsetValue. Both value and parameter must be non-null, since ToString is called on
            /// each.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                int count;
                bool isInt = int.TryParse(value.ToString(), out count);
                if (isInt)
                {
                    if (parameter.ToString() == "Horizontal")
                    {
                        if (count == 3 || count == 4)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    }
                    else if (parameter.ToString() == "Vertical")
                    {
                        if (count == 2 || count == 3 || count == 4)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    }

                }
                return DependencyProperty.UnsetValue;
            }

            /// <summary>
            /// One-way only.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
            #endregion
        }

        #endregion
    }
}
