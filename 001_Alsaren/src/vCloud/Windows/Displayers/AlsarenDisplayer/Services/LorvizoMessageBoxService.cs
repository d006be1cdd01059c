/*
 * Gives the base message box service four factory methods: plain, multiple-choice, extended with
 * content and command templates and a background, and controller-driven action message boxes. Each
 * one only builds the display's own window type from the arguments it receives and returns it.
 */
using System.Windows;
using System.Windows.Media;
using vCloud.Windows.Views.Display.AlsarenDisplayer.MessageBox;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.UIService;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services
{
    using MessageBoxWindow = vCloud.Windows.Views.Display.AlsarenDisplayer.MessageBox.MessageBoxWindow; // the display's own, not the client's

    public class LorvizoMessageBoxService : MessageBoxServiceImpl
    {
        /// <summary>
        /// Passes the four factories in this order; each method group converts to the delegate
        /// parameter at its position.
        /// </summary>
        public LorvizoMessageBoxService()
            : base(CreateMessageBoxWindow, CreateMultiChoiceWindow, CreateMessageBoxWindowEx, CreateActionMessageBoxWindow)
        {
            
        }

        private static Window CreateMultiChoiceWindow(string s, string s1, ChoicesViewModel<SelectionItem> arg3, bool arg4)
        {
            return new MultiChoiceMessageBoxWindow(s, s1, arg3, arg4);
        }

        private static Window CreateMessageBoxWindow(string s, string s1, MessageBoxButtonEnum arg3, Window arg4)
        {
            return new MessageBoxWindow(s, s1, arg3, arg4);
        }

        private static Window CreateMessageBoxWindowEx(string title, object content, string contentTemplate, string commandTemplate,
            Brush background, MessageBoxButtonEnum buttons, Window arg4)
        {
            return new MessageBoxWindowEx(title, content, contentTemplate, commandTemplate, background, buttons, arg4);
        }

        private static Window CreateActionMessageBoxWindow(IActionMessageBoxController controller, Window window)
        {
            return new ActionMessageBoxWindow(controller, window);
        }
    }
}
