/*
 * Shows a modal message box with a translated title and message, and maps the clicked button to a
 * MessageBoxResult. The constructor sets the captions, hides the negative button for Ok, and
 * presets the result. Each click handler stores its result and closes the window. Show and
 * ShowAsync run ShowDialog on the window's dispatcher and hand back whatever result was stored
 * when it closed.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using MessageBoxResult = Alsaren.vCloud.Common.Client.Shared.Common.Enums.MessageBoxResult;

namespace vCloud.Windows
{
    /// <summary>
    /// The client's message box: a translated title and message, and one or two buttons. The
    /// negative and positive texts, when given, replace the buttons' default captions.
    /// </summary>
    public partial class MessageBoxWindow : ModalWindow, IMessageBox
    {
        private readonly MessageBoxButtonEnum _buttons;
        private MessageBoxResult _result;

        public MessageBoxWindow(string title, string message, MessageBoxButtonEnum buttons, IPage owner = null, string negativeText = "", string positiveText = "")
            : base(true, owner as Window)
        {
            InitializeComponent();
            _buttons = buttons;
            Title = TranslateHelper.Translate(title ?? string.Empty);
            MessageText.Text = TranslateHelper.Translate(message ?? string.Empty);
            var isYesNo = buttons == MessageBoxButtonEnum.YesNo;
            // Custom captions are shown exactly as given; only the default captions go through
            // translation.
            PositiveButton.Content = !string.IsNullOrEmpty(positiveText) ? positiveText : TranslateHelper.Translate(isYesNo ? "Yes" : "OK");
            NegativeButton.Content = !string.IsNullOrEmpty(negativeText) ? negativeText : TranslateHelper.Translate(isYesNo ? "No" : "Cancel");
            NegativeButton.Visibility = buttons == MessageBoxButtonEnum.Ok ? Visibility.Collapsed : Visibility.Visible;
            // Closing the window without clicking a button, such as with the close button, keeps
            // this preset: No for YesNo, Cancel otherwise.
            _result = buttons == MessageBoxButtonEnum.YesNo ? MessageBoxResult.No : MessageBoxResult.Cancel;
        }

        private void OnPositiveClick(object sender, RoutedEventArgs e)
        {
            // Every button set other than YesNo reports Ok for the positive button.
            _result = _buttons == MessageBoxButtonEnum.YesNo ? MessageBoxResult.Yes : MessageBoxResult.Ok;
            Close();
        }

        private void OnNegativeClick(object sender, RoutedEventArgs e)
        {
            _result = _buttons == MessageBoxButtonEnum.YesNo ? MessageBoxResult.No : MessageBoxResult.Cancel;
            Close();
        }

        /// <summary>
        /// Shows the box as a dialog on the window's own thread and returns the button chosen.
        /// </summary>
        public new MessageBoxResult Show()
        {
            // Invoke lets any thread call Show. It blocks until ShowDialog returns, which happens
            // when the window closes.
            return Dispatcher.Invoke(() =>
            {
                ShowDialog();
                return _result;
            });
        }

        public Task<MessageBoxResult> ShowAsync()
        {
            // Queues Show on the dispatcher and returns a task that completes with the result once
            // the dialog closes. Show's own Invoke then runs inline, since it is already on that
            // thread.
            return Dispatcher.InvokeAsync(new Func<MessageBoxResult>(Show)).Task;
        }
    }
}
