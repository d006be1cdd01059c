/*
 * Mirrors an IActionMessageBoxController into a message-box window. The constructor gives the
 * controller the window's dispatcher, subscribes to six controller events, and seeds Commands by
 * replaying the controller's current commands as an all-added change. Title and Info are copied
 * into the base properties only when their change events fire, so they stay unset until then.
 * Input and ShowInput read through to the controller, and their events only re-raise
 * notifications. Closed closes the window. Dispose only detaches the handlers.
 */
namespace Alsaren.Services.UIService.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;

    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.Interfaces;

    public class ActionMessageBoxViewModel : MessageBoxViewModelBase, IDisposable
    {
        private readonly IActionMessageBoxController _controller;

        private readonly Window _window;

        public string Input
        {
            get { return _controller.Input; }
            set { _controller.Input = value; }
        }

        public bool ShowInput => _controller.ShowInput;

        public ObservableCollection<ButtonCommand> Commands { get; private set; }

        public ActionMessageBoxViewModel(IActionMessageBoxController controller, Window window)
        {
            Commands = new ObservableCollection<ButtonCommand>();

            _window = window;
            _controller = controller;
            _controller.Dispatcher = _window.Dispatcher;

            _controller.TitleChanged += ControllerOnTitleChanged;
            _controller.InfoChanged += ControllerOnInfoChanged;
            _controller.InputChanged += ControllerOnInputChanged;
            _controller.ShowInputChanged += ControllerOnShowInputChanged;
            _controller.Closed += ControllerOnClosed;
            _controller.CommandsChanged += ControllerOnCommandsChanged;

            // ToList takes a snapshot, and the null removed list makes this pass add every current
            // command once.
            ControllerOnCommandsChanged(_controller, new CollectionChangedArgs<ButtonCommand>(null, _controller.Commands.ToList()));
        }

        /// <summary>
        /// Removals are applied before additions. Removing a command that is not present has no
        /// effect, and a command added twice appears twice.
        /// </summary>
        private void ControllerOnCommandsChanged(object sender, CollectionChangedArgs<ButtonCommand> e)
        {
            if (e.RemovedItems != null)
            {
                foreach (var command in e.RemovedItems)
                {
                    Commands.Remove(command);
                }
            }

            if (e.AddedItems != null)
            {
                foreach (var command in e.AddedItems)
                {
                    Commands.Add(command);
                }
            }
        }

        private void ControllerOnInputChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(() => Input);
        }

        private void ControllerOnShowInputChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(() => ShowInput);
        }

        private void ControllerOnClosed(object sender, EventArgs eventArgs)
        {
            // The controller decides when the box ends, and this only closes the window it was
            // given.
            _window.Close();
        }

        private void ControllerOnTitleChanged(object sender, EventArgs eventArgs)
        {
            Title = _controller.Title;
        }

        private void ControllerOnInfoChanged(object sender, EventArgs eventArgs)
        {
            Info = _controller.Info;
        }

        /// <summary>
        /// This only detaches the handlers, so the controller no longer references this view model.
        /// The window is left open.
        /// </summary>
        public void Dispose()
        {
            _controller.TitleChanged -= ControllerOnTitleChanged;
            _controller.InfoChanged -= ControllerOnInfoChanged;
            _controller.InputChanged -= ControllerOnInputChanged;
            _controller.ShowInputChanged -= ControllerOnShowInputChanged;
            _controller.Closed -= ControllerOnClosed;
            _controller.CommandsChanged -= ControllerOnCommandsChanged;
        }
    }
}
