/*
 * Builds a standard set of buttons from a MessageBoxButtonEnum and records which button closed the
 * window. The buttons are created once, in the constructor. Each button's handler writes
 * MessageBoxResult and then closes the window passed in, so the caller reads MessageBoxResult
 * after the window has closed.
 */
namespace Alsaren.Services.UIService.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Windows;

    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.Enums;

    public class MessageBoxViewModel : MessageBoxViewModelBase
    {
        private readonly ObservableCollection<ButtonCommand> _commands;

        /// <summary>
        /// Only read when the constructor builds the buttons.
        /// </summary>
        private MessageBoxButtonEnum _messageBoxButtonType;

        private readonly Window _messageBoxWindow;

        public ObservableCollection<ButtonCommand> Commands => _commands;

        public MessageBoxButtonEnum MessageBoxButtonType
        {
            get
            {
                return _messageBoxButtonType;
            }
            set
            {
                _messageBoxButtonType = value;
                // Changing the type later raises the notification, but Commands is not rebuilt.
                RaisePropertyChanged(() => MessageBoxButtonType);
            }
        }

        /// <summary>
        /// If the window closes without a button being pressed, this keeps whatever value it had
        /// before.
        /// </summary>
        public MessageBoxResultExtend MessageBoxResult { get; set; }

        public MessageBoxViewModel(string title, string info, MessageBoxButtonEnum buttonType, Window window)
        {
            Title = title;
            Info = info;

            _messageBoxWindow = window;
            _messageBoxButtonType = buttonType;

            _commands = new ObservableCollection<ButtonCommand>();

            // Buttons are built once, in the constructor.
            CreateCommands(_messageBoxButtonType);
        }

        /// <summary>
        /// The order of the adds is the order of the buttons. For example, YESNOCANCEL gives Yes,
        /// No, Cancel, and OK_CANCEL_RETRY gives OK, Cancel, Retry. An enum value with no case
        /// leaves Commands empty, so the box has no button that closes it.
        /// </summary>
        private void CreateCommands(MessageBoxButtonEnum buttonType)
        {
            switch (buttonType)
            {
                case MessageBoxButtonEnum.OK:
                {
                        _commands.Add(new ButtonCommand("OK", OnOkCommandExecute)
                        {
                            IsEnabled = true,
                            Description = "OK"
                        });

                        break;
                    }
                // The Close button shares the OK handler, so closing the box this way reports
                // MessageBoxResultExtend.OK.
                case MessageBoxButtonEnum.CLOSE:
                {
                        _commands.Add(new ButtonCommand("Close", OnOkCommandExecute)
                        {
                            IsEnabled = true,
                            Description = "Close"
                        });

                        break;
                    }
                case MessageBoxButtonEnum.OK_CANCEL:
                    {
                        _commands.Add(new ButtonCommand("OK", OnOkCommandExecute)
                        {
                            IsEnabled = true,
                            Description = "OK"
                        });

                        _commands.Add(new ButtonCommand("Cancel", OnCancelCommandExecute)
                        {
                            IsEnabled = true,
                            Description = "Cancel"
                        });
                        break;
                    }
                case MessageBoxButtonEnum.OK_CANCEL_RETRY:
                    {
                        _commands.Add(new ButtonCommand("OK", OnOkCommandExecute)
                        {
                            IsEnabled = true,
                            Description = "OK"
                        });

                        _commands.Add(new ButtonCommand("Cancel", OnCancelCommandExecute)
                        {
                            IsEnabled = true,
                            Description = "Cancel"
                        });

                        _commands.Add(new ButtonCommand("Retry", OnRetryCommandExecute)
                        {
                            IsEnabled = true,
                            Description = "Retry"
                        });
                        break;
                    }

                case MessageBoxButtonEnum.YESNO:
                    {
                        _commands.Add(new ButtonCommand("Yes", OnYesCommandExecute)
                        {
                            IsEnabled = true,
                            Description = "Yes"
                        });

                        _commands.Add(new ButtonCommand("No", OnNoCommandExecute)
                        {
                            IsEnabled = true,
                            Description = "No"
                        });
                        break;
                    }

                case MessageBoxButtonEnum.YESNOCANCEL:
                    {
                        _commands.Add(new ButtonCommand("Yes", OnYesCommandExecute)
                        {
                            IsEnabled = true,
                            Description = "Yes"
                        });

                        _commands.Add(new ButtonCommand("No", OnNoCommandExecute)
                        {
                            IsEnabled = true,
                            Description = "No"
                        });

                        _commands.Add(new ButtonCommand("Cancel", OnCancelCommandExecute)
                        {
                            IsEnabled = true,
                            Description = "Cancel"
                        });
                        break;
                    }
            }

        }

        /// <summary>
        /// This handles both OK and Close, so the result cannot tell those two buttons apart.
        /// </summary>
        private void OnOkCommandExecute(object e)
        {
            MessageBoxResult = MessageBoxResultExtend.OK;
            _messageBoxWindow.Close();
        }

        /// <summary>
        /// Used by OK_CANCEL, OK_CANCEL_RETRY and YESNOCANCEL.
        /// </summary>
        private void OnCancelCommandExecute(object e)
        {
            MessageBoxResult = MessageBoxResultExtend.Cancel;
            _messageBoxWindow.Close();
        }

        private void OnYesCommandExecute(object e)
        {
            MessageBoxResult = MessageBoxResultExtend.Yes;
            _messageBoxWindow.Close();
        }

        private void OnNoCommandExecute(object e)
        {
            MessageBoxResult = MessageBoxResultExtend.No;
            _messageBoxWindow.Close();
        }

        private void OnRetryCommandExecute(object e)
        {
            MessageBoxResult = MessageBoxResultExtend.Retry;
            _messageBoxWindow.Close();
        }
    }
}
