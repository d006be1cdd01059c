/*
 * Provides three static commands whose parameter is routed-event or validation-error args, so each
 * handler works only from what the event carries. One pushes a control's bound value back to its
 * source. Another restores the source value into a control after a validation error. The third
 * clears a date picker's calendar and closes its drop-down.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Presentation.Controls.Commons
{
    public static class ControlUltilities
    {
        #region Events

        public static RelayCommand<RoutedEventArgs> UpdateBindingSourceCommand =
                                                                        new RelayCommand<RoutedEventArgs>(
                                                                        OnUpdateBindingSourceCommandExecute);

        public static RelayCommand<ValidationErrorEventArgs> RevertToBindingSourceValueCommand =
                                                                        new RelayCommand<ValidationErrorEventArgs>(
                                                                        OnRevertToBindingSourceValueCommandExecute);

        public static RelayCommand<RoutedEventArgs> ClearCalendarCommand
                                                                        = new RelayCommand<RoutedEventArgs>(
                                                                              OnClearCalendarCommandExecute);


        /// <summary>
        /// The source must be a DependencyObject, and UpdateSourceSupplement.GetProperty on it must
        /// name a dependency property registered on the source's own type, because both the owner
        /// and target type passed to FromName are that type. When that property has no binding,
        /// nothing is written.
        /// </summary>
        private static void OnUpdateBindingSourceCommandExecute(RoutedEventArgs e)
        {
            var dpObj = (DependencyObject)e.Source;
            var desp = DependencyPropertyDescriptor.FromName(
                UpdateSourceSupplement.GetProperty(dpObj), dpObj.GetType(), dpObj.GetType());
            var bindingExpress = BindingOperations.GetBindingExpression(dpObj, desp.DependencyProperty);
            if (bindingExpress != null)
            {
                bindingExpress.UpdateSource();
            }
        }

        private static void OnRevertToBindingSourceValueCommandExecute(ValidationErrorEventArgs e)
        {
            // Only newly added errors trigger a revert; removed-error notifications are ignored.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                var bindingExpress = e.Error.BindingInError as BindingExpression;
                if (bindingExpress != null)
                {
                    // Posting UpdateTarget at Background priority defers it until the dispatcher
                    // has finished higher-priority work, so the invalid input is overwritten with
                    // the source value after the current validation pass.
                    ServiceManager.MainDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                                              new System.Action(bindingExpress.UpdateTarget));
                }
            }
        }

        /// <summary>
        /// Expects a Button whose Tag holds the Calendar. The Calendar must sit directly in a Popup
        /// placed on a DatePickerTextBox inside a DatePicker template, since each cast in this walk
        /// assumes that layout.
        /// </summary>
        private static void OnClearCalendarCommandExecute(RoutedEventArgs e)
        {
            var calendar = ((Button)e.Source).Tag as Calendar;
            if (calendar != null)
            {
                calendar.SelectedDate = null;
                var textbox = (Popup)calendar.Parent;
                var txtBox = (DatePickerTextBox)textbox.PlacementTarget;
                var datePicker = (DatePicker)txtBox.TemplatedParent;
                datePicker.IsDropDownOpen = false;
            }
        }
        #endregion//events
    }
}
