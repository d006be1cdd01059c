/*
 * View model for one tutorial category. Its organ list is built from the subdirectories of the
 * category's folder under the tutorials media directory, sorted by name. Selecting an organ clears
 * the previous organ's sub-items and stops its player. It then asks the tutorials service for the
 * new organ's sub-items, adds them, and activates and selects the first one. IsSelected raises a
 * property change and a SelectedChanged event only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Mode.Interfaces.Tutorials;
using Alsaren.Modules.TouchPanelModule.Tutorials;
using System.IO;

namespace Alsaren.Presentation.ViewModels.TouchPanel.Tutorials
{
    public class TutorialCategoryViewModel : ViewModel
    {
        public event EventHandler<CategorySelectedChangedEventArgs> SelectedChanged;

        private readonly ITutorialsService _tutorialsService;
        /// <summary>
        /// Backing list for Organs; outside code sees it only through the read-only wrapper, so
        /// organs are added only in InitializeOrgans.
        /// </summary>
        private readonly ObservableCollection<TutorialOrganViewModel> _organs;
        private TutorialOrganViewModel _selectedOrgan;
        private bool _isSelected;

        public string Name { get; private set; }
        public ReadOnlyObservableCollection<TutorialOrganViewModel> Organs { get; private set; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Assigning the current value again raises neither the property change nor
                // SelectedChanged.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                    OnSelectedChanged(_isSelected);
                }
            }
        }

        public TutorialOrganViewModel SelectedOrgan
        {
            get { return _selectedOrgan; }
            set
            {
                // The previous organ is cleaned up before the switch, so its sub-items are not
                // left behind and its playback stops. This also runs when the same organ is
                // assigned again, which clears and then reloads its sub-items.
                if (_selectedOrgan != null)
                {
                    _selectedOrgan.ClearSubItems();
                    _selectedOrgan.StopPlayer();
                }

                _selectedOrgan = value;
                RaisePropertyChanged(() => SelectedOrgan);

                SetOrganSubItems();
            }
        }

        public TutorialCategoryViewModel(string name)
        {
            Name = name;

            _tutorialsService = ServiceManager.Instance.GetService<ITutorialsService>();

            _organs = new ObservableCollection<TutorialOrganViewModel>();
            Organs = _organs.AsReadOnly();

            InitializeOrgans();
        }

        private void InitializeOrgans()
        {
            // GetDirectories throws if the category folder does not exist; nothing here catches
            // that, so the exception leaves the constructor.
            DirectoryInfo directory = new DirectoryInfo(Path.Combine(TutorialsViewModel.MediaDirectory, Name));
            var organDirectories = directory.GetDirectories().OrderBy(x => x.Name);

            foreach (var item in organDirectories)
            {
                var organ = new TutorialOrganViewModel(item.Name);
                _organs.Add(organ);
            }
        }

        private void SetOrganSubItems()
        {
            if (SelectedOrgan != null)
            {
                // Any failure while loading sub-items is logged and swallowed, leaving the organ
                // selected with whatever sub-items were added before the error.
                try
                {
                    SelectedOrgan.SoundCommand.RaiseCanExecuteChanged();

                    // The lookup passes the organ's Description, while each SubItemViewModel is
                    // given the organ's Name plus the entry's key and value as returned.
                    var subItems = _tutorialsService.GetOrganSubItemsInfo(TutorialsViewModel.MediaDirectory, Name, SelectedOrgan.Description);

                    foreach (var item in subItems)
                    {
                        SelectedOrgan.AddSubItem(new SubItemViewModel(SelectedOrgan.Name, item.Key, item.Value));
                    }

                    // With no sub-items, nothing is activated and SelectedSubItem is left
                    // unchanged.
                    if (SelectedOrgan.SubItems.Count > 0)
                    {
                        SelectedOrgan.SubItems[0].IsActive = true;
                        SelectedOrgan.SelectedSubItem = SelectedOrgan.SubItems[0];
                    }

                }
                catch (Exception ex)
                {
                    Alsaren.Infrastructure.Logger.WriteLineError("Tutorials read directory error: {0}", ex.Message);
                }
            }
        }

        private void OnSelectedChanged(bool isSelected)
        {
            // Copying the delegate to a local before the null check keeps a concurrent unsubscribe
            // from clearing it between the check and the call.
            var handler = SelectedChanged;
            if (handler != null)
            {
                var args = new CategorySelectedChangedEventArgs(isSelected);
                handler(this, args);
            }
        }

        public void SetDefaultOrgan()
        {
            // With no organ directories this assigns null, which only cleans up the previous organ
            // and loads nothing.
            SelectedOrgan = Organs.FirstOrDefault();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
