/*
 * Presents one tutorial organ: its deduplicated sub-items, the selected sub-item, the scan-method
 * and standard-image panels, and voice playback. Selecting a sub-item gives its material to the
 * tutorials service, re-evaluates whether the sound icon shows, and stops any playback. The sound
 * toggle plays the selected item's voice mp3 through one shared MediaPlayer and clears its checked
 * state when the media ends. The display name drops a leading digit-and-underscore prefix from the
 * description.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Mode.Interfaces.Tutorials;
using Alsaren.Modules.TouchPanelModule.Tutorials;
using MediaPlayer = System.Windows.Media.MediaPlayer;

namespace Alsaren.Presentation.ViewModels.TouchPanel.Tutorials
{
    public class TutorialOrganViewModel : ViewModel
    {
        private readonly ITutorialsService _tutorialsService;
        private readonly ObservableCollection<SubItemViewModel> _subItems;
        /// <summary>
        /// One player serves all sub-items; selecting another item stops it, so only one voice
        /// plays at a time.
        /// </summary>
        private readonly MediaPlayer _player;

        private SubItemViewModel _selectedSubItem;

        public string Name { get; private set; }
        public ReadOnlyObservableCollection<SubItemViewModel> SubItems { get; private set; }
        public Command SelectedSubItemCommand { get; private set; }
        public ToggleCommand SoundCommand { get; private set; }
        public TutorialMaterialViewModel ScanMethod { get; private set; }
        public TutorialMaterialViewModel StandardImage { get; private set; }
        public SubItemViewModel SelectedSubItem
        {
            get { return _selectedSubItem; }
            set
            {
                if (_selectedSubItem != value)
                {
                    _selectedSubItem = value;
                    RaisePropertyChanged(() => SelectedSubItem);

                    // Pushes the selected material to the shared tutorials service, so other views
                    // show this item's content.
                    _tutorialsService.ApplicationTutorialMaterial = _selectedSubItem.ApplicationTutorialMaterial;
                    RaisePropertyChanged(() => IsShowSoundIcon);
                    StopPlayer();
                }
            }
        }
        /// <summary>
        /// True only when the selected item has Audio/Voice material and that file still exists on
        /// disk; it also decides whether the sound command can run.
        /// </summary>
        public bool IsShowSoundIcon
        {
            get
            {
                if (SelectedSubItem != null)
                {
                    var material = SelectedSubItem.ApplicationTutorialMaterial.Materials
                        .FirstOrDefault(x => x.MediaType == TutorialMeterialMediaEnum.Audio &&
                                             x.MeterialType == TutorialMeterialTypeEnum.Voice);
                    if (material == null)
                    {
                        return false;
                    }
                    if (File.Exists(material.SourceFile))
                    {
                        return true;
                    }
                }
                
                return false;

            }
        }

        public TutorialOrganViewModel(string name)
        {
            Description = name;
            // Drops the first two characters for a digit-underscore pattern, so "3_Liver" becomes
            // "Liver" while Description keeps "3_Liver".
            Name = Regex.IsMatch(name, @"\b\d_\w*") ? name.Substring(2) : name;
            _tutorialsService = ServiceManager.Instance.GetService<ITutorialsService>();

            _subItems = new ObservableCollection<SubItemViewModel>();
            // Callers get a read-only view; changes go through AddSubItem and ClearSubItems.
            SubItems = _subItems.AsReadOnly();

            _player = new MediaPlayer();
            _player.MediaEnded += PlayerOnMediaEnded;

            SoundCommand = new ToggleCommand("Sound", OnExecuteSound, OnCanExecuteSound);

            SelectedSubItemCommand = new Command("SelectedSubItem", OnSelectSubItemCommandExecute);

            // Both panels get the prefix-stripped Name together with their material type.
            ScanMethod = new TutorialMaterialViewModel(Name, TutorialMeterialTypeEnum.Video);
            StandardImage = new TutorialMaterialViewModel(Name, TutorialMeterialTypeEnum.StandardImage);
        }

        private void OnExecuteSound(object obj)
        {
            if (SelectedSubItem != null)
            {
                var material = SelectedSubItem.ApplicationTutorialMaterial.Materials
                            .FirstOrDefault(x => x.MediaType == TutorialMeterialMediaEnum.Audio && 
                                                 x.MeterialType == TutorialMeterialTypeEnum.Voice);
                // When the toggle is on, a press always stops playback, whether or not a voice
                // material exists.
                if (SoundCommand.IsChecked)
                {
                    SoundCommand.IsChecked = false;
                    if (_player != null)
                    {
                        _player.Stop();
                    }
                }
                else if (material != null)
                {
                    // Path.Combine returns the second path unchanged when it is rooted, so the
                    // full paths stored by SubItemViewModel are used as-is.
                    var path = Path.Combine(TutorialsViewModel.MediaDirectory, material.SourceFile);

                    if (File.Exists(path) && _player != null)
                    {
                        _player.Open(new Uri(path, UriKind.RelativeOrAbsolute));
                        _player.Play();
                        // Checked only after Play is called; a missing file leaves the toggle off.
                        SoundCommand.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the toggle when the voice finishes on its own, so the next press plays it again.
        /// </summary>
        private void PlayerOnMediaEnded(object sender, EventArgs eventArgs)
        {
            SoundCommand.IsChecked = false;
        }

        private bool OnCanExecuteSound(object obj)
        {
            return IsShowSoundIcon;
        }

        public void StopPlayer()
        {
            if (_player != null)
            {
                _player.Stop();
            }
            SoundCommand.IsChecked = false;
            // Makes the sound button re-query IsShowSoundIcon, which depends on the newly selected
            // item.
            SoundCommand.RaiseCanExecuteChanged();
        }

        private void OnSelectSubItemCommandExecute(object parameter)
        {
            var subItemViewModel = parameter as SubItemViewModel;

            // Ignores parameters that are not sub-items, and disabled sub-items, so the selection
            // stays unchanged.
            if (subItemViewModel != null && subItemViewModel.IsEnabled)
            {
                SelectedSubItem = subItemViewModel;
            }
        }

        public void AddSubItem(SubItemViewModel subItem)
        {
            // Deduplicates by Description; a second sub-item with the same name is dropped, but
            // the change notification still fires.
            if (_subItems.All(x => x.Description != subItem.Description))
            {
                _subItems.Add(subItem);
            }
            RaisePropertyChanged(() => SubItems);
        }

        public void ClearSubItems()
        {
            _subItems.Clear();
            RaisePropertyChanged(() => SubItems);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
