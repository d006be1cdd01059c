/*
 * Adapts one auto-trace item for binding: IsAvailable reads and writes the item's IsEnabled flag
 * directly, so the item holds the only copy of that state.
 */
using System;
using System.Linq.Expressions;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Primitives;
namespace Alsaren.Modules.MeasureModule.View
{
    public class AutoMeasureItemVM : ViewModel
    {
        private readonly IAutoTraceItem _item;

        public bool IsAvailable
        {
            get { return _item.IsEnabled; }
            set
            {
                // Writes back only on a real change, so setting the same value raises no
                // notification.
                if (value == _item.IsEnabled) return;
                _item.IsEnabled = value;
                RaisePropertyChanged(() => IsAvailable);
            }
        }

        public AutoMeasureItemVM(IAutoTraceItem item)
        {
            _item = item;
            Description = _item.Description;
            // Changes made on the item itself, not through IsAvailable, still reach the view
            // through this handler.
            _item.IsEnabledChanged += OnIsEnabledChanged;
        }

        private void OnIsEnabledChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsAvailable);
        }
    }
}
