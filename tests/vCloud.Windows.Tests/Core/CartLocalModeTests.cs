using System;
using System.Collections.Generic;
using vCloud.Windows.CartSystem;
using Xunit;

namespace vCloud.Windows.Tests.Core
{
    // The cart system's local mode: the VBox's picture establishes it, a picture that stops drops it.
    public class CartLocalModeTests
    {
        [Fact]
        public void FirstFrameEstablishesLocalModeAndAStoppedPictureMeansTheVBoxIsGone()
        {
            var watcher = new RealTimeStatusWatcher();
            var found = new List<RefreshStatus>();
            watcher.RefreshCaseHappened += (s, e) => found.Add(e);

            watcher.Start(false);
            watcher.Watch();
            watcher.Watch();
            watcher.Check(DateTime.UtcNow.AddSeconds(2));
            watcher.Check(DateTime.UtcNow.AddSeconds(6));
            watcher.Check(DateTime.UtcNow.AddSeconds(60));

            Assert.Equal(new[] { RefreshStatus.LocalModeEstablished, RefreshStatus.VBoxDisConnect }, found.ToArray());
        }

        [Fact]
        public void NoPictureInTheWaitTimeWaitsAgainOnlyWithAutoRetry()
        {
            var watcher = new RealTimeStatusWatcher();
            var found = new List<RefreshStatus>();
            watcher.RefreshCaseHappened += (s, e) => found.Add(e);

            watcher.SetAutoRetry(true);
            watcher.Start(false);
            watcher.Check(DateTime.UtcNow.AddSeconds(10));
            watcher.Check(DateTime.UtcNow.AddSeconds(31));
            watcher.SetAutoRetry(false);
            watcher.Start(false);
            watcher.Check(DateTime.UtcNow.AddSeconds(31));

            Assert.Equal(new[] { RefreshStatus.IntoLocalModeWaitQueue, RefreshStatus.VBoxDisConnect }, found.ToArray());
        }
    }
}
