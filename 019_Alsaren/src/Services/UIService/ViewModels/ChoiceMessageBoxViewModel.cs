    /*
     * Presents a titled list of choices taken from a ChoicesViewModel, with an optional Cancel
     * button. The list is read once from the choices view model in the constructor. Cancel records
     * MessageBoxResultExtend.Cancel and closes the window. That is the only result set in this
     * class, so any other outcome has to be read from ChoicesViewModel.
     */
    using System.Windows;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.DataTypes;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

    namespace Alsaren.Services.UIService.ViewModels
    {
        public class ChoiceMessageBoxViewModel : MessageBoxViewModelBase
        {
            private readonly IReadableList<SelectionItem> _commands;

            private readonly Window _messageBoxWindow;

            private ButtonCommand _cancelcommand;

            public IReadableList<SelectionItem> Commands => _commands;

            public ButtonCommand CancelCommand => _cancelcommand;

            public ChoicesViewModel<SelectionItem> ChoicesViewModel { get; set; }

            public Visibility UiElementVisibility { get; set; }

            public MessageBoxResultExtend MessageBoxResult { get; set; }

            public ChoiceMessageBoxViewModel(string title, string info, ChoicesViewModel<SelectionItem> viewModel, Window window, bool cancelVisible = false)
            {
                Title = title;
                Info = info;
                // Hidden rather than Collapsed keeps the element's layout space when Cancel is not
                // shown.
                UiElementVisibility = cancelVisible ? Visibility.Visible : Visibility.Hidden;             
                ChoicesViewModel = viewModel;
                _messageBoxWindow = window;
                // This captures the Items list that exists now. Replacing ChoicesViewModel later
                // does not change Commands.
                _commands = ChoicesViewModel.Items;
                _cancelcommand = new ButtonCommand("Cancel", OnCancelCommandExecute)
                                    {
                                        IsEnabled = true,
                                        Description = "Cancel"
                                    };
            }

            private void OnCancelCommandExecute(object e)
            {
                MessageBoxResult = MessageBoxResultExtend.Cancel;
                _messageBoxWindow.Close();
            }
        }
    }
