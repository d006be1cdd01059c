using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.UIService.ViewModels;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.MessageBox
{
    // Written for the build (declared nowhere; LorvizoMessageBoxService creates them): the display's message
    // boxes, the plainest windows over the workstation's message box view models, which the service reads back.

    /// <summary>
    /// A window showing its view model, titled by it, centred on a visible owner.
    /// </summary>
    public class DisplayMessageBoxWindowBase : Window
    {
        protected void Initialize(Window owner, object viewModel)
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            if (owner != null && owner.IsVisible)
            {
                Owner = owner;
            }
            DataContext = viewModel;
            Content = viewModel;
            SetBinding(TitleProperty, "Title");
        }
    }

    public class MessageBoxWindow : DisplayMessageBoxWindowBase
    {
        public MessageBoxWindow(string title, string info, MessageBoxButtonEnum buttonType, Window owner)
        {
            Initialize(owner, new MessageBoxViewModel(title, info, buttonType, this));
        }
    }

    public class MultiChoiceMessageBoxWindow : DisplayMessageBoxWindowBase
    {
        public MultiChoiceMessageBoxWindow(string title, string info, ChoicesViewModel<SelectionItem> choices, bool cancelVisible)
        {
            Initialize(null, new ChoiceMessageBoxViewModel(title, info, choices, this, cancelVisible));
        }
    }

    /// <summary>
    /// The content is shown with the template of key contentTemplate, the buttons with the template of key
    /// commandTemplate (the plain buttons when there is none).
    /// </summary>
    public class MessageBoxWindowEx : DisplayMessageBoxWindowBase
    {
        public MessageBoxWindowEx(string title, object content, string contentTemplate, string commandTemplate,
            Brush background, MessageBoxButtonEnum buttonType, Window owner)
        {
            var viewModel = new MessageBoxViewModel(title, null, buttonType, this);
            Initialize(owner, viewModel);
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new ContentPresenter
            {
                Content = content,
                ContentTemplate = contentTemplate == null ? null : TryFindResource(contentTemplate) as DataTemplate
            });
            panel.Children.Add(new ItemsControl
            {
                ItemsSource = viewModel.Commands,
                ItemTemplate = commandTemplate == null ? null : TryFindResource(commandTemplate) as DataTemplate
            });
            Content = panel;
            if (background != null)
            {
                Background = background;
            }
        }
    }

    public class ActionMessageBoxWindow : DisplayMessageBoxWindowBase
    {
        public ActionMessageBoxWindow(IActionMessageBoxController controller, Window owner)
        {
            Initialize(owner, new ActionMessageBoxViewModel(controller, this));
        }
    }
}
