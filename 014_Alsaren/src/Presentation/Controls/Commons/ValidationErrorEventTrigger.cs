/*
 * Ties the base routed-event trigger to Validation.Error, which bindings that notify on validation
 * errors raise when an error is added or removed; assigning RoutedEvent throws instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Alsaren.Presentation.Controls.Commons
{
    public class ValidationErrorEventTrigger : RoutedEventTrigger
    {
        public override RoutedEvent RoutedEvent
        {
            get { return Validation.ErrorEvent; }
            set { throw new InvalidOperationException("Fixed to Validation.Error event, not allowed to change."); }//禁止手动设置
        }
    }
}
