/*
 * Base for a measure menu entry that wraps one Carotid3DMeasureItem and may hold child entries in
 * MultiItems. Choosing a child of a stenosis item passes the child's measure item to it as
 * SelectedInnerItem.
 */
using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure.Tools
{
    public abstract class Carotid3DMeasureItemViewModel : ViewModel
    {
        private Carotid3DMeasureItemViewModel _selectedMultiItem;
        private bool _isExpand;
        private string _explain;

        public string Explain
        {
            get { return _explain; }
            set
            {
                // Explain is stored only when the current language is Chinese; in other languages
                // the value is dropped and Explain keeps its previous value, which is null by
                // default.
                if (TranslateHelper.CurrentLanguage == "Chinese")
                {
                    _explain = value;
                    OnPropertyChanged(nameof(Explain));
                }
            }
        }

        public bool IsExpand
        {
            get { return _isExpand; }
            set
            {
                // Entries without children never change IsExpand, so the menu's expansion toggling
                // only affects entries that have children, such as stenosis.
                if (MultiItems.Count <= 0) return;
                if (_isExpand != value)
                {
                    _isExpand = value;
                    OnPropertyChanged("IsExpand");
                }
            }
        }
        public ObservableCollection<Carotid3DMeasureItemViewModel> MultiItems { get; }
        public Carotid3DMeasureItemViewModel SelectedMultiItem
        {
            get
            {
                return _selectedMultiItem;
            }

            set
            {
                // A null value or the current child is ignored, so a child selection can be
                // changed but never cleared.
                if (value != null && _selectedMultiItem != value)
                {
                    _selectedMultiItem = value;
                    if (Carotid3DMeasureItem is StenosisMeasureItem stenosisMeasureItem)
                    {
                        stenosisMeasureItem.SelectedInnerItem = _selectedMultiItem.Carotid3DMeasureItem;
                    }

                    OnPropertyChanged(nameof(SelectedMultiItem));

                }
            }
        }

        public Carotid3DMeasureItem Carotid3DMeasureItem { get; private set; }

        protected Carotid3DMeasureItemViewModel(Carotid3DMeasureItem carotid3DMeasureItem)
        {
            Carotid3DMeasureItem = carotid3DMeasureItem;
            // Created here, before the derived constructor body runs, so subclasses can add
            // children in their constructors.
            MultiItems = new ObservableCollection<Carotid3DMeasureItemViewModel>();
        }
    }
}
