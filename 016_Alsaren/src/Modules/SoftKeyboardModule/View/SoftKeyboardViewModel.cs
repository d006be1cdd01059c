/*
 * Presents the SoftKeyboard singleton to the view as commands: one command per key assignment and
 * per function key, one view model per installed layout and per candidate, plus hide and
 * composition commands. The child collections are filled once in the constructor. While active, it
 * listens to the keyboard's layout, state and composition events and pushes them into the child
 * commands. Activation also syncs the current state at once and passes IsActive down to every key
 * and candidate.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.SoftKeyboardModule.View
{
    public class SoftKeyboardViewModel:ActivableViewModel
    {
        private readonly NamedList<byte, KeyCommand> _characterKeys = new NamedList<byte, KeyCommand>(null, 4);
        private readonly NamedList<FunctionKeyCommand> _functionKeys = new NamedList<FunctionKeyCommand>(null, 4);
        private readonly NotificationList<CandidateItemViewModel> _candidateItems = new NotificationList<CandidateItemViewModel>(null, 4);
        private readonly SoftKeyboard _softKeyboard;

        public INamedList<byte, KeyCommand> CharacterKeys
        {
            get { return _characterKeys; }
        }
        public INamedList<FunctionKeyCommand> FunctionKeys
        {
            get { return _functionKeys; }
        }

        public Command HideCommand { get; private set; }
        public ObservableCollection< KeyboardLayoutViewModel> SupportedKeyboards { get; private set; }
        public KeyboardLayoutViewModel CurrentKeyboard
        {
            get
            {
                // Returns the layout view model that wraps the keyboard's current layout, or null
                // if no installed layout matches.
                return SupportedKeyboards.FirstOrDefault(x => x.KeyboardLayout == _softKeyboard.CurrentKeyboardLayout);
            }
            set
            {
                // Values not in SupportedKeyboards, including null, are ignored and nothing
                // changes.
                if (SupportedKeyboards.Contains(value))
                {
                    _softKeyboard.CurrentKeyboardLayout = value.KeyboardLayout;
                }
            }
        }

        public IReadableList<CandidateItemViewModel> CandidateItems
        {
            get { return _candidateItems; }
        }
        public Command CompositionCommand { get; private set; }
        public bool IsIMEOpen
        {
            get
            {
                // Read from the current layout on each get; OnKeyboardStatesChanged and
                // OnKeyboardLayoutChanged raise its change notification.
                return _softKeyboard.CurrentKeyboardLayout.IsIMEOpen;
            }
        }

        public SoftKeyboardViewModel()
        {
            _softKeyboard = SoftKeyboard.Instance;
            // Construction fails at once when the singleton is not available.
            if (_softKeyboard == null)
            {
                throw new ArgumentNullException("SoftKeyboard");
            }

            foreach (var keyAssignment in _softKeyboard.KeyAssignments)
            {
                _characterKeys.Add(new KeyCommand(keyAssignment));
            }
            foreach (var functionKey in _softKeyboard.FunctionKeys)
            {
                _functionKeys.Add(new FunctionKeyCommand(functionKey));
            }

            HideCommand = new Command("Hide", OnHideCommandExecuted);
            SupportedKeyboards = new ObservableCollection< KeyboardLayoutViewModel>();
            // Starts with an empty description, so the command can't execute until a composition
            // string arrives.
            CompositionCommand = new Command("Composition", OnCompositionCommandExecuted, OnCompositionCommandCanExecuted) { Description = String.Empty };
            foreach (var keyboardLayout in _softKeyboard.InstalledKeyboards)
            {
                SupportedKeyboards.Add(new KeyboardLayoutViewModel(keyboardLayout));
            }

            foreach(var candidateItem in _softKeyboard.CandidateList)
            {
                _candidateItems.Add(new CandidateItemViewModel(candidateItem));
            }
        }

        private void OnHideCommandExecuted(object obj)
        {
            // Hides the keyboard through the static HideCommand with true, not through any
            // instance member.
            SoftKeyboard.HideCommand.Execute(true);
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                _softKeyboard.KeyboardLayoutChanged += OnKeyboardLayoutChanged;
                _softKeyboard.KeyboardStatesChanged += OnKeyboardStatesChanged;
                _softKeyboard.CompositionStringChanged += OnCompositionStringChanged;
                // Both handlers are called directly, so the view shows the current layout, key
                // states and composition string right after activation instead of waiting for the
                // next event.
                OnKeyboardLayoutChanged(_softKeyboard, EventArgs.Empty);
                OnCompositionStringChanged(_softKeyboard,EventArgs.Empty);
            }
            else
            {
                _softKeyboard.KeyboardLayoutChanged -= OnKeyboardLayoutChanged;
                _softKeyboard.KeyboardStatesChanged -= OnKeyboardStatesChanged;
                _softKeyboard.CompositionStringChanged -= OnCompositionStringChanged;
            }
            // Runs on both activation and deactivation, so every child command follows this view
            // model's active state.
            foreach (var functionKeyCommand in FunctionKeys)
            {
                functionKeyCommand.IsActive = IsActive;
            }
            foreach (var keyCommand in CharacterKeys)
            {
                keyCommand.IsActive = IsActive;
            }
            foreach (var candidateItem in CandidateItems)
            {
                candidateItem.IsActive = IsActive;
            }
        }




        private void OnKeyboardStatesChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsIMEOpen);
            foreach (var characterKey in _characterKeys)
            {
                // Each character key receives the whole KeyboardStates value and updates itself
                // from it.
                characterKey.OnKeyboardStatesChanged(_softKeyboard.KeyboardStates);
            }
        }


        private void OnKeyboardLayoutChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => CurrentKeyboard);
            RaisePropertyChanged(() => IsIMEOpen);
            // A layout change also refreshes the key states, which raises IsIMEOpen a second time.
            OnKeyboardStatesChanged(sender, e);
            foreach(var functionKeyCommand in _functionKeys)
            {
                functionKeyCommand.OnKeyboardLayoutChanged();
            }
        }

        private void OnCompositionStringChanged(object sender, EventArgs e)
        {
            // The description carries the composition string; the command is visible and
            // executable only when that string is non-empty. The can-execute check reads
            // Description, so it must be set before RaiseCanExecuteChanged.
            CompositionCommand.Description = _softKeyboard.CompositionString;
            CompositionCommand.IsVisible = !String.IsNullOrEmpty(CompositionCommand.Description);
            CompositionCommand.RaiseCanExecuteChanged();
        }

        private bool OnCompositionCommandCanExecuted(object arg)
        {
            return !String.IsNullOrEmpty(CompositionCommand.Description);
        }

        private void OnCompositionCommandExecuted(object obj)
        {
            _softKeyboard.CompleteCompositionString();
        }
    }
}
