/*
 * Holds one color map entry for the config window: Value is the raw map identifier passed to the
 * config function, and Category is the raw category key. IsSelected raises IsSelectedChanged,
 * which the window model handles, before raising PropertyChanged, and only when the value actually
 * changes. IsWorking marks membership in the working list and notifies on every assignment.
 */
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.TouchPanelModule.ColorMapPresetViewModels
{
    public class ColorMapViewModel : ViewModel
    {
        #region Variables

        private bool _isSelected;
        private bool _isWorking;
        /// <summary>
        /// A plain field, so changing it raises no notification.
        /// </summary>
        public string Value;

        #endregion

        #region Properties

        /// <summary>
        /// Only real changes fire IsSelectedChanged, which stops the window model's select-and-sync
        /// calls from re-entering endlessly.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnIsSelectedChanged();
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        public bool IsWorking
        {
            get { return _isWorking; }
            set
            {
                // Notifies even when the value is unchanged.
                _isWorking = value;
                RaisePropertyChanged(() => IsWorking);
            }
        }

        public string Category { get; set; }

        #endregion

        #region Constructors

        public event System.EventHandler IsSelectedChanged;

        protected void OnIsSelectedChanged()
        {
            System.EventHandler eh = IsSelectedChanged;
            if (eh != null)
                eh(this, System.EventArgs.Empty);
        }

        public int Index = 0;

        public ColorMapViewModel()
               
        {
        }

        #endregion
    }
}
