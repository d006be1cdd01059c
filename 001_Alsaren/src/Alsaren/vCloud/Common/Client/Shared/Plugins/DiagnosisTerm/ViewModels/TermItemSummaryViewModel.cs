/*
 * Wraps a term item's summary for its own view and forwards every change of Summary to the owning
 * TermItemViewModel's ItemSummary, whose setter may persist it.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels
{
    public class TermItemSummaryViewModel : ViewModel
    {
        private readonly TermItemViewModel _termItemViewModel;

        private string _summary;

        public string Summary
        {
            get { return _summary; }
            set
            {
                if (_summary != value)
                {
                    _summary = value;

                    OnPropertyChanged(() => Summary);

                    _termItemViewModel.ItemSummary = value;
                }
            }
        }

        public TermItemSummaryViewModel(TermItem itemInfo, TermItemViewModel termItemViewModel)
        {
            _termItemViewModel = termItemViewModel;

            // This goes through the setter because _summary starts as null, so a non-null summary
            // is also written back to the item view model during construction.
            Summary = itemInfo.Summary;
        }
    }
}
