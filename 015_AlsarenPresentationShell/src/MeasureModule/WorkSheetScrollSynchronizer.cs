/*
 * A single shared, change-notifying object holds two vertical scroll offsets. Views bound to the
 * same property keep their scroll positions in step through it. Each setter stores the value and
 * raises PropertyChanged on every assignment, even when the value is unchanged.
 */
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Presentation.Shell.MeasureModule
{
    public class WorkSheetScrollSynchronizer : NotificationObject
    {
        /// <summary>
        /// Filled on the first read of Instance.
        /// </summary>
        private static WorkSheetScrollSynchronizer _instance = null;

        private double _verticalOffSet;

        private double _obCompareVerticalOffSet;

        public static WorkSheetScrollSynchronizer Instance
        {
            // Lazily creates the instance on first access; later reads return that same object.
            get { return _instance ?? (_instance = new WorkSheetScrollSynchronizer()); }
        }

        /// <summary>
        /// Shared offset for the worksheet views.
        /// </summary>
        public double VerticalOffSet
        {
            get { return _verticalOffSet; }
            set
            {
                _verticalOffSet = value;
                RaisePropertyChanged(() => VerticalOffSet);
            }
        }

        /// <summary>
        /// A separate offset, so the views bound here scroll independently of VerticalOffSet.
        /// </summary>
        public double OBCompareVerticalOffSet
        {
            get { return _obCompareVerticalOffSet; }
            set
            {
                _obCompareVerticalOffSet = value;
                RaisePropertyChanged(() => OBCompareVerticalOffSet);
            }
        }
    }
}
