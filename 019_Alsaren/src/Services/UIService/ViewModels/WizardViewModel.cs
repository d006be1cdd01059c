/*
 * Copies a WizardServiceImpl's current state into bindable properties while the view model is
 * active. Activating subscribes to StateChanged and pulls the state at once; deactivating
 * unsubscribes. Each state change is moved onto the main dispatcher, where UpdateProperty copies
 * the title and message, works out the progress display from ProgressValue, and rebuilds Commands
 * only when the button array is a different instance. Executing a command passes its WizardButton
 * back to the service, except for Custom buttons.
 */
namespace Alsaren.Services.UIService.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Globalization;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Infrastructure.ViewModels;

    public class WizardViewModel : ActivableViewModel
    {
        private readonly WizardServiceImpl _wizardService;

        private string _title;

        private string _message;

        private string _progressText;

        /// <summary>
        /// Kept only to compare references, so that Commands is rebuilt when the service supplies a
        /// new array.
        /// </summary>
        private WizardButton[] _wizardButtons;

        private bool _showProgress;

        /// <summary>
        /// Each WizardButton is paired with its command. OnCommandExecute ignores any argument that
        /// is not a WizardButton.
        /// </summary>
        public ObservableCollection<Tuple<WizardButton, Command>> Commands { get; private set; }

        public bool IsOpen => _wizardService.IsOpen;

        public string Title
        {
            get { return _title; }
            set
            {
                // Each setter compares first, so repeated state updates raise no redundant
                // notifications.
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    RaisePropertyChanged(() => Message);
                }
            }
        }

        public string ProgressText
        {
            get { return _progressText; }
            set
            {
                if (_progressText != value)
                {
                    _progressText = value;
                    RaisePropertyChanged(() => ProgressText);
                }
            }
        }

        public bool ShowProgress
        {
            get
            {
                return _showProgress;
            }

            set
            {
                if (_showProgress != value)
                {
                    _showProgress = value;
                    RaisePropertyChanged(()=>ShowProgress);
                }
            }
        }

        public WizardViewModel(WizardServiceImpl wizardService)
        {
            if (wizardService == null) throw new ArgumentNullException("wizardService");

            _wizardService = wizardService;
            Commands = new ObservableCollection<Tuple<WizardButton, Command>>();
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                _wizardService.StateChanged += WizardServicePropertySetChanged;
                // The handler ignores its arguments, so nulls are fine here. This call fills the
                // properties at once instead of waiting for the next state change.
                WizardServicePropertySetChanged(null, null);
            }
            else
            {
                _wizardService.StateChanged -= WizardServicePropertySetChanged;
            }
        }

        private void CreateCommands(IEnumerable<WizardButton> wizardButtons)
        {
            Commands.Clear();

            foreach (var button in wizardButtons)
            {
                // A Custom button is shown only when it has a description, starts disabled, and is
                // never forwarded to the service. One with an empty description is dropped.
                if (button.ButtonType == WizardButtonEnum.Custom)
                {
                    if (!string.IsNullOrEmpty(button.Description))
                    {
                        var command = new Command(button.Description, OnCommandExecute)
                                          {
                                              IsEnabled = false
                                          };
                        Commands.Add(new Tuple<WizardButton, Command>(button, command));
                    }
                }
                else
                {
                    var description = button.Description;
                    if (string.IsNullOrEmpty(description))
                    {
                        // A non-Custom type that has no description and is missing from
                        // ButtonDescriptions makes this indexer throw KeyNotFoundException.
                        description = ButtonDescriptions[button.ButtonType];
                    }

                    var command = new Command(description, OnCommandExecute);
                    Commands.Add(new Tuple<WizardButton, Command>(button, command));
                }
            }
        }

        private void OnCommandExecute(object args)
        {
            var wizardButton = args as WizardButton;
            if (wizardButton != null && wizardButton.ButtonType != WizardButtonEnum.Custom)
            {
                _wizardService.HandleButtonClick(wizardButton);
            }
        }

        private void WizardServicePropertySetChanged(object sender, EventArgs e)
        {
            // When the caller is already on the main dispatcher the update runs inline. Otherwise
            // Invoke blocks the calling thread until the update has finished.
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                UpdateProperty();
            }
            else
            {
                ServiceManager.MainDispatcher.Invoke((Action)UpdateProperty);
            }
        }

        private void UpdateProperty()
        {
            Title = _wizardService.State.Title;
            Message = _wizardService.State.Message;

            var progressValue = _wizardService.State.ProgressValue;
            // NaN shows progress with no percentage text. A value from 0 to 100 shows rounded
            // text: 42.6 gives "43%" and 100 gives "100%". Anything else, such as -1 or 150, hides
            // the progress.
            if (double.IsNaN(progressValue))
            {
                ShowProgress = true;
                ProgressText = null;
            }
            else if (progressValue >= 0 && progressValue <= 100)
            {
                ShowProgress = true;
                ProgressText = string.Format(CultureInfo.InvariantCulture, "{0:n0}%", progressValue);
            }
            else
            {
                ShowProgress = false;
                ProgressText = null;
            }

            // This compares references. A new array holding the same buttons still rebuilds
            // Commands, and changes made inside the same array are not picked up.
            if (_wizardButtons != _wizardService.State.WizardButtons)
            {
                _wizardButtons = _wizardService.State.WizardButtons;
                CreateCommands(_wizardButtons);
            }
        }

        /// <summary>
        /// Default labels for buttons that have no description. ForceClose and Close share the
        /// label "Close".
        /// </summary>
        private static readonly Dictionary<WizardButtonEnum, string> ButtonDescriptions = new Dictionary<WizardButtonEnum, string>
                                                                                         {
                                                                                             {WizardButtonEnum.Ok, "OK"},
                                                                                             {WizardButtonEnum.Cancel, "Cancel"},
                                                                                             {WizardButtonEnum.Yes, "Yes"},
                                                                                             {WizardButtonEnum.No, "No"},
                                                                                             {WizardButtonEnum.Retry, "Retry"},
                                                                                             {WizardButtonEnum.Close, "Close"},
                                                                                             {WizardButtonEnum.ForceClose, "Close"},
                                                                                         };
    }
}
