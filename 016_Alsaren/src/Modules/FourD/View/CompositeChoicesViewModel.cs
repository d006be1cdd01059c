namespace Alsaren.Modules.FourD.View
{
    using System;
    using System.Collections.Generic;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

    /// <summary>
    /// The composite choices view model class.
    /// </summary>
    public class CompositeChoicesViewModel : ViewModel
    {
        /// <summary>
        /// _singleChoiceMode field data.
        /// </summary>
        private readonly bool _singleChoiceMode;

        /// <summary>
        /// Gets the choices view models.
        /// </summary>
        public List<ChoicesViewModel> ChoicesViewModel { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeChoicesViewModel"/> class.
        /// </summary>
        /// <param name="description">
        /// The description.
        /// </param>
        /// <param name="choicesViewModels">
        /// The choicesViewModels. 
        /// </param>
        /// <param name="singleChoiceMode">
        /// The singleChoiceMode. 
        /// </param>
        public CompositeChoicesViewModel(string description, IEnumerable<ChoicesViewModel> choicesViewModels, bool singleChoiceMode = true)
        {
            // In single choice mode, whichever list last reports a selection becomes SelectedItem.
            // Otherwise SelectedItem changes only through SelectChoiseViewModel.
            _singleChoiceMode = singleChoiceMode;
            Description = description;

            ChoicesViewModel = new List<ChoicesViewModel>();
            // A null sequence gives an empty group whose SelectedItem stays null.
            if (choicesViewModels != null)
            {
                ChoicesViewModel.AddRange(choicesViewModels);

                if (_singleChoiceMode)
                {
                    foreach (var item in ChoicesViewModel)
                    {
                        item.SelectItemChanged += ChoicesViewModelSelectedItemChanged;
                        // Initial sync walks the lists in order, so the last list that already has
                        // a selection wins.
                        if (item.SelectedItem != null)
                            this.ChoicesViewModelSelectedItemChanged(item, null);
                    }
                }
            }
        }

        /// <summary>
        /// choicesViewModels.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="eventArgs">
        /// The event Args.
        /// </param>
        private void ChoicesViewModelSelectedItemChanged(object sender, EventArgs eventArgs)
        {
            ChoicesViewModel choicesViewModel = sender as ChoicesViewModel;
            // A list changing to no selection (index < 0) does not clear the group's SelectedItem.
            if (choicesViewModel == null || choicesViewModel.SelectedIndex < 0)
            {
                return;
            }

            this.SelectedItem = choicesViewModel;
            this.RaisePropertyChanged(() => this.SelectedItem);
        }

        /// <summary>
        /// Gets the selected item.
        /// </summary>
        /// <value>
        /// The selected item.
        /// </value>
        public ChoicesViewModel SelectedItem { get; private set; }

        /// <summary>
        /// SelectedChoiseViewModel.
        /// </summary>
        /// <param name="index">
        /// The index set.
        /// </param>
        public void SelectChoiseViewModel(int index)
        {
            // The index must be within ChoicesViewModel, or an ArgumentOutOfRangeException is
            // thrown. Selections inside the lists are not changed.
            this.SelectedItem = ChoicesViewModel[index];
            this.RaisePropertyChanged(() => this.SelectedItem);
        }
    }
}
