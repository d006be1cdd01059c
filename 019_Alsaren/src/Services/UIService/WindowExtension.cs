/*
 * Opens a window modally from a timer tick while the caller waits in a nested dispatcher frame. A
 * Send-priority DispatcherTimer waits 0.1 s, stops itself so the dialog opens only once, and calls
 * ShowDialog. When ShowDialog returns, the tick clears frame.Continue, so PushFrame returns and
 * the caller resumes after the window has closed.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Alsaren.Infrastructure;

namespace Alsaren.Services.UIService
{
    /// <summary>
    /// Add some extension method for WPF window.
    /// </summary>
    public static class WindowExtension   
    {
        /// <summary>
        /// Display the current wpf window.
        /// </summary>
        /// <param name="window">current wpf window</param>
        public static void ShowDialogExtension(this Window window)
        {
            var frame = new DispatcherFrame();

            var showDialogTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromSeconds(0.1)
                };
            showDialogTimer.Tick += (sender, e) =>
                {
                    showDialogTimer.Stop();
                    try
                    {
                        window.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        // Logs the window title and error message before rethrowing, so the
                        // failure stays visible even though it surfaces from a timer tick.
                        Logger.WriteLineError("Window({0}).ShowDialog failed. ex:{1}", window.Title, ex.Message);
                        throw;
                    }
                    frame.Continue = false;
                };

            showDialogTimer.Start();
            Dispatcher.PushFrame(frame);
        }
    }
}
