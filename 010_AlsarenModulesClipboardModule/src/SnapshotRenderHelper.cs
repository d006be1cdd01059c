/*
 * Renders a scan-image template to a bitmap: it shows the template as the window's content, pumps
 * a nested dispatcher loop until WPF reports that content rendered, then draws the window into the
 * template's RenderTargetImage. ContentRenderHandler owns the DispatcherFrame that
 * GenerateBmpFromTemplate pushes, and it ends that frame from the window's ContentRendered event.
 * Timings are logged only when the DebugLog setting is on.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Times;
using Alsaren.Models.Base;

namespace Alsaren.Modules.ClipboardModule
{
    internal static class SnapshotRenderHelper
    {
        private class ContentRenderHandler : IDisposable
        {
            private readonly Window _window;

            public DispatcherFrame Frame { get; private set; }

            public ContentRenderHandler(Window window)
            {
                if (window == null) throw new ArgumentNullException("window");
                _window = window;
                Frame = new DispatcherFrame();
                window.ContentRendered += OnWindowContentRendered;
            }

            void OnWindowContentRendered(object sender, EventArgs e)
            {
                // Unsubscribing first means only the first render ends the frame, and posting the
                // stop through BeginInvoke lets the nested loop exit after the current dispatcher
                // work.
                _window.ContentRendered -= OnWindowContentRendered;
                ServiceManager.MainDispatcher.BeginInvoke((Action)(() =>
                {
                    Frame.Continue = false;
                }));
            }

            public void Dispose()
            {
                // Also removes the subscription if an exception leaves the using block before the
                // event fires.
                _window.ContentRendered -= OnWindowContentRendered;
            }
        }

        private static bool _debugIt;

        static SnapshotRenderHelper()
        {
            _debugIt = ResourceManager.GetValue("DebugLog", "StoreImage.Performance", false);
        }

        public static BitmapSource GenerateBmpFromTemplate(Window window, IScanImageContainer template, out IRelayoutImageViewPort viewPort, bool parseViewPort = false)
        {
            var clock = new CpuClock();
            using (var handler = new ContentRenderHandler(window))
            {
                template.Active = true;
                window.Content = template;
                // Blocks here while still processing dispatcher messages, until
                // OnWindowContentRendered sets Continue to false.
                Dispatcher.PushFrame(handler.Frame);

                if (_debugIt)
                {
                    Logger.ForceWriteLine("ImageStorage, Wait snapshot window content to be rendered, {0} ms", clock.TotalMilliSeconds);
                }
            }

            // Restarted so the second log line times only the bitmap render, not the wait.
            clock = new CpuClock();
            template.RenderTargetImage.Render(window);
            viewPort = parseViewPort ? template.GetViewPort() : null;

            template.Active = false;
            window.Content = null;

            if (_debugIt)
            {
                Logger.ForceWriteLine("ImageStorage, Render window content to bitmap, {0} ms", clock.TotalMilliSeconds);
            }

            return template.RenderTargetImage;
        }
    }
}
