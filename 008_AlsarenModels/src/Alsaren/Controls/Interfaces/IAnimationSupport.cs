/*
 * Declares the animation operations for switching between UI windows and panels. Each transition
 * takes a completion callback, which is optional for the element-based ones. AddNewWindow and
 * DeleteWindow add and remove windows, and EnableAnimation is a settable flag.
 */
using System;
using System.Windows;
using Alsaren.Infrastructure.Interfaces;

namespace Alsaren.Controls.Interfaces
{
    public interface IAnimationSupport
    {
        void HideUiAnimation(IWindow oldUi, IWindow newUi, Action onAnimationDone);

        void ShowPanelAnimation(IScrollViewer scrollViewer, IWindow targetWindow, Action onAnimationDone);

        void ShowUiAnimation(FrameworkElement oldUi, FrameworkElement newUi, Action onAnimationDone = null);
        void BackToTargetWindow(FrameworkElement target, Action onAnimationDone = null);
        void AddNewWindow(IWindow newUi);
        void DeleteWindow(IWindow window);

        bool EnableAnimation { get; set; }
    }
}
