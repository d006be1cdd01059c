using System;
using System.Windows.Threading;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Modules.StatusInfoModule;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.UI
{
    /// <summary>
    /// The status line: a message stays the configured number of seconds, a fixed one until replaced.
    /// </summary>
    [Collection("Foundation statics")]
    public class StatusLineTests
    {
        /// <summary>Runs the UI thread's dispatcher for the given time, as the program's message loop does.</summary>
        private static void RunFor(TimeSpan time)
        {
            var frame = new DispatcherFrame();
            var stop = new DispatcherTimer { Interval = time };
            stop.Tick += (s, e) => { stop.Stop(); frame.Continue = false; };
            stop.Start();
            Dispatcher.PushFrame(frame);
        }

        [Fact]
        public void AMessageClearsAfterTheDisplayTimeAndAFixedOneStays()
        {
            using (var settings = new ModelSettings())
            {
                settings.Set("Status", "MaxDisplayedTimeForText", "1");
                var status = new StatusInfoDisplayImpl();
                ((IPostInitialize)status).PostInitialize();
                var changes = 0;
                status.StatusTextChanged += (s, e) => changes++;

                status.StatusText = "Image stored";
                RunFor(TimeSpan.FromMilliseconds(1500));
                Assert.Equal(string.Empty, status.StatusText);
                Assert.Equal(2, changes);

                status.FixedStatusText = true;
                status.StatusText = "Printing";
                RunFor(TimeSpan.FromMilliseconds(1500));
                Assert.Equal("Printing", status.StatusText);
            }
        }
    }
}
