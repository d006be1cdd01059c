/*
 * Suppresses the right-click context menu in the hosted browser by emptying the menu model, while
 * leaving command handling and display to CefSharp's default behavior.
 */
using CefSharp;

namespace vCloud.Windows.Views.AgentSetting
{
    public class MenuHandler : IContextMenuHandler
    {
        void IContextMenuHandler.OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IContextMenuParams parameters, IMenuModel model)
        {
            // With every item removed, there is nothing for the default menu runner to show.
            model.Clear();
        }

        bool IContextMenuHandler.OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            // False marks the command as unhandled.
            return false;
        }

        void IContextMenuHandler.OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
        }

        bool IContextMenuHandler.RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            // False lets CefSharp run its default menu using the now-empty model.
            return false;
        }
    }
}
