using System;
using System.Collections.Generic;
using System.Threading;
using Alsaren.Infrastructure.UtilityService;
using UtilityService;
using Xunit;

namespace Alsaren.Tests.Foundation
{
    public class TaskManagerTests
    {
        public TaskManagerTests()
        {
            FoundationSetup.Run();
        }

        [Fact]
        public void AsyncTaskManagerRunsQueuedWorkAndWaitsForIt()
        {
            var manager = new AsyncTaskManager("test-run", 2);
            int done = 0;
            for (int i = 0; i < 5; i++)
            {
                manager.QueueUserWorkItem(() => { Thread.Sleep(20); Interlocked.Increment(ref done); });
            }
            manager.QueueUserWorkItem(() => { throw new InvalidOperationException("fails"); });

            Assert.True(manager.CompletedAllTask(5));
            Assert.Equal(5, done);
        }

        [Fact]
        public void AsyncTaskManagerCancelsWorkThatHasNotStarted()
        {
            var manager = new AsyncTaskManager("test-cancel", 1);
            var release = new ManualResetEventSlim();
            bool secondRan = false;
            manager.QueueUserWorkItem(() => release.Wait(10000));
            manager.QueueUserWorkItem(() => secondRan = true);

            Assert.False(manager.CompletedAllTask(0.2));
            Assert.True(manager.Busy);

            manager.CancelAllTask();
            release.Set();

            Assert.True(manager.CompletedAllTask(5));
            Thread.Sleep(100);
            Assert.False(secondRan);
        }

        [Fact]
        public void QueueManagerRunsItsItemsInOrderOnItsOwnThread()
        {
            var queue = new QueueManager<string>("test-queue");
            var seen = new List<string>();
            var threads = new HashSet<int>();
            var last = new ManualResetEventSlim();
            Action<string> record = s =>
            {
                lock (seen)
                {
                    seen.Add(s);
                    threads.Add(Thread.CurrentThread.ManagedThreadId);
                }
                if (s == "c")
                {
                    last.Set();
                }
            };

            queue.Enqueue("a", record);
            queue.Enqueue("b", record);
            queue.Enqueue("c", record);

            Assert.True(last.Wait(5000));
            Assert.Equal(new[] { "a", "b", "c" }, seen);
            Assert.DoesNotContain(Thread.CurrentThread.ManagedThreadId, threads);
        }

        [Fact]
        public void QueueManagerKeepsItemsAfterAFailureForTheNextEnqueue()
        {
            var queue = new QueueManager<string>("test-queue-failure");
            var seen = new List<string>();
            var done = new ManualResetEventSlim();
            var bothQueued = new ManualResetEventSlim();
            queue.Enqueue("bad", s => { bothQueued.Wait(5000); throw new InvalidOperationException(s); });
            queue.Enqueue("kept", s => seen.Add(s));
            bothQueued.Set();
            Thread.Sleep(300);
            Assert.Empty(seen);

            queue.Enqueue("next", s => { seen.Add(s); done.Set(); });

            Assert.True(done.Wait(5000));
            Assert.Equal(new[] { "kept", "next" }, seen);
        }
    }
}
