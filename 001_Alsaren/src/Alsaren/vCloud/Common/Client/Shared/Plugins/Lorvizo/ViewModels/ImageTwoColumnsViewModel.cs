/*
 * Holds two items of one type for a two-column row. IsRightColumnExists is computed once in the
 * constructor from whether the right item was null.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class ImageTwoColumnsViewModel<T> : ViewModel, IShowDataContainer
    {
        public T LeftColumn { get; private set; }
        public T RightColumn { get; set; }

        private bool _isRightColumnExists;
        public bool IsRightColumnExists { get; private set; }

        public ImageTwoColumnsViewModel(T leftColumn, T rightColumn)
        {
            LeftColumn = leftColumn;
            RightColumn = rightColumn;
            IsRightColumnExists = rightColumn != null;
        }
    }
}
