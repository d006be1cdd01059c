/*
 * Presents the carotid 3D measure tools as a menu. Each of the measure manager's items is wrapped
 * in a matching entry. Selecting an entry makes its item the manager's current item, and executes
 * the item and registers its feature when needed. Measuring stays paused while the menu is
 * inactive. An immerse-mode image change forces the intima detection item to re-run on its next
 * selection.
 */
using System.Collections.ObjectModel;
using vCloud.Windows.Displayers.CarotidDisplayer.Manager;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure.Tools;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure
{
    public class Carotid3DMeasureMenuViewModel : MenuItemViewModel
    {
        #region Fields and Constructor
        
        /// <summary>
        /// Set by OnImageParameterChanged and cleared only when the intima detection item is
        /// selected, so the flag can wait through selections of other entries.
        /// </summary>
        private bool _imageParameterChanged;

        private Carotid3DMeasureItemViewModel _selectedMeasureItem;

        private readonly ICarotidMeasureManager _carotidMeasureManager;

        
        public ObservableCollection<Carotid3DMeasureItemViewModel> MeasureItems { get; private set; }


        public Carotid3DMeasureItemViewModel SelectedMeasureItem
        {
            get { return _selectedMeasureItem; }

            set
            {
                if (value != null)
                {
                    if (value.Carotid3DMeasureItem.ItemType == ItemType.Measure)
                    {
                        // After an immerse-mode image change, intima detection is executed and its
                        // feature added even if the manager already holds one; clearing the flag
                        // first means a burst of changes causes only one re-run.
                        if (value.Carotid3DMeasureItem.GetType() == typeof(IntimaDetectionMeasureItem)
                            && _imageParameterChanged)
                        {
                            _imageParameterChanged = false;
                            value.Carotid3DMeasureItem.Execute();
                            _carotidMeasureManager.AddFeature(value.Carotid3DMeasureItem.Feature);
                        }

                        // Other measure items execute only while the manager lacks their feature,
                        // so reselecting one of them reuses its existing result.
                        if (!_carotidMeasureManager.ContainsFeature(value.Carotid3DMeasureItem.Feature))
                        {
                            value.Carotid3DMeasureItem.Execute();
                            _carotidMeasureManager.AddFeature(value.Carotid3DMeasureItem.Feature);
                        }
                    }
                    else value.Carotid3DMeasureItem.Feature = null;

                    // Non-measure items had their feature cleared just above. The old entry's
                    // expansion flips, then the new one's; reselecting the same entry flips it
                    // twice and leaves it as it was.
                    if (_selectedMeasureItem != null)
                    {
                        _selectedMeasureItem.IsExpand = !_selectedMeasureItem.IsExpand;
                    }
                    _selectedMeasureItem = value;
                    _selectedMeasureItem.IsExpand = !_selectedMeasureItem.IsExpand;

                    _carotidMeasureManager.CurrentMeasureItem = value.Carotid3DMeasureItem;
                    RaisePropertyChanged(() => SelectedMeasureItem);
                }
                else if (_carotidMeasureManager.CurrentMeasureItem?.ItemType == ItemType.Measure)
                {
                    // A null selection clears the entry only while the manager's current item is a
                    // measure item, otherwise the old selection stays; CurrentMeasureItem itself
                    // is not reset here.
                    _selectedMeasureItem = null;
                    RaisePropertyChanged(() => SelectedMeasureItem);
                }
            }
        }

        public Carotid3DMeasureMenuViewModel()
        {
            Description = "Measure";
            _carotidMeasureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();
            // Measuring starts paused until OnActive lifts the pause.
            _carotidMeasureManager.IsMeasurePause = true;
            AppManager.Instance.GetManager<ICarotidModelAdjustManager>().ImageParameterChanged += OnImageParameterChanged;
            // Runs after the manager is fetched because the entries are built from its
            // CarotidMeasureItems.
            InitializeMeasureItems();
        }


        #endregion


        #region EventHandler

        private void OnImageParameterChanged(object sender, Carotid3DImagesArgBase e)
        {
            // Other display modes do not flag a re-run.
            if (e.DisplayMode == Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.DisplayMode.Immerse)
            {
                _imageParameterChanged = true;
            }
        }
        #endregion

        #region private method

        private void InitializeMeasureItems()
        {
            MeasureItems = new ObservableCollection<Carotid3DMeasureItemViewModel>();
            foreach (var measureItem in _carotidMeasureManager.CarotidMeasureItems)
            {
                // The first matching case wins, so an item matching several cases gets the earlier
                // entry; an item matching none gets no entry.
                switch (measureItem)
                {
                    case StraightLineMeasureItem _:
                        MeasureItems.Add(new StraightLineItemViewModel(measureItem));
                        break;
                    case AreaMeasureItem _:
                        MeasureItems.Add(new AreaItemViewModel(measureItem));
                        break;
                    case AntMeasureItem _:
                        MeasureItems.Add(new AntItemViewModel(measureItem));
                        break;
                    case PostMeasureItem _:
                        MeasureItems.Add(new PostItemViewModel(measureItem));
                        break;
                    case AntAndPostMeasureItem _:
                        MeasureItems.Add(new AntAndPostItemViewModel(measureItem));
                        break;
                    case PlaqueDetectionMeasureItem _:
                        MeasureItems.Add(new PlaqueDetectionViewModel(measureItem));
                        break;
                    case IntimaDetectionMeasureItem _:
                        MeasureItems.Add(new IntimaDetectionItemViewModel(measureItem));
                        break;
                    case StenosisMeasureItem _:
                        MeasureItems.Add(new StenosisItemViewModel(measureItem));
                        break;
                }
            }
        }
        #endregion

        #region Override
        protected override void OnIsActiveChanged()
        {
            if (IsActive)
            {
                OnActive();
            }
            else
            {
                OnDeActive();
            }

            base.OnIsActiveChanged();
        }

        private void OnActive()
        {
            // Activation also shows the menu, while deactivation only pauses measuring and leaves
            // IsVisible unchanged.
            IsVisible = true;
            _carotidMeasureManager.IsMeasurePause = false;
        }

        private void OnDeActive()
        {
            _carotidMeasureManager.IsMeasurePause = true;
        }
        #endregion
    }
}
