/*
 * Holds one exam date and measured value, with property-change notification on both, for binding
 * in the graph views.
 */
namespace Alsaren.Modules.MeasureModule.View.OBGraphs
{
    using System;

    using Alsaren.Infrastructure.ViewModels;

    public class HistoricalMeasuredValue : NotificationObject
    {
        private DateTime? _examDate;

        private double _measuredValue;

        public DateTime? ExamDate
        {
            get
            {
                return _examDate;
            }
            set
            {
                // ExamDate notifies on every set, even when the value is unchanged. MeasuredValue
                // notifies only when the value changes, using exact double equality.
                _examDate = value;
                base.RaisePropertyChanged(() => ExamDate);
            }
        }

        public double MeasuredValue
        {
            get
            {
                return _measuredValue;
            }
            set
            {
                if (_measuredValue != value)
                {
                    _measuredValue = value;
                    base.RaisePropertyChanged(() => MeasuredValue);
                }
            }
        }
    }
}
