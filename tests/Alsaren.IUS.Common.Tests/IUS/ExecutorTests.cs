/*
 * Checks the order a SequenceExecutor keeps, as seen from outside: jobs added to one executor run
 * one at a time in the order added, a job that returns false holds the queue until another Add,
 * and Close waits for the running and queued jobs while the executor still runs jobs added
 * afterwards. Each test records the argument of every finished job in a concurrent queue and polls
 * it through WaitFor.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Alsaren.IUS.Common.Utilities.Executors;
using Xunit;

namespace Alsaren.IUS.Common.Tests.IUS
{
    public class ExecutorTests
    {
        private static bool WaitFor(System.Func<bool> condition)
        {
            // SpinUntil gives up after 5000 ms and returns false, so a stuck executor fails the
            // Assert.True around it instead of hanging the test run.
            return SpinWait.SpinUntil(condition, 5000);
        }

        [Fact]
        public void QueuedJobsRunOneAfterAnotherInOrder()
        {
            var executor = new SequenceExecutor<string>("test");
            var done = new ConcurrentQueue<string>();
            var running = 0;
            foreach (var name in new[] { "a", "b", "c", "d" })
            {
                executor.Add(x =>
                {
                    // The counter must be exactly 1 when a job starts; if two jobs overlapped, the
                    // second would read 2 and fail this assertion inside the job.
                    Assert.Equal(1, Interlocked.Increment(ref running));
                    // The sleep widens the window in which an overlapping job would be caught.
                    Thread.Sleep(20);
                    done.Enqueue(x);
                    Interlocked.Decrement(ref running);
                    return true;
                }, name);
            }
            Assert.True(WaitFor(() => done.Count == 4));
            Assert.Equal(new[] { "a", "b", "c", "d" }, done.ToArray());
        }

        [Fact]
        public void FailedJobHoldsTheQueueUntilTheNextAdd()
        {
            var executor = new SequenceExecutor<string>("test");
            var done = new ConcurrentQueue<string>();
            var release = new ManualResetEvent(false);
            // The first job blocks on release, so "waits" is surely queued behind it before it
            // returns false.
            executor.Add(x => { release.WaitOne(); done.Enqueue(x); return false; }, "fails");
            executor.Add(x => { done.Enqueue(x); return true; }, "waits");
            release.Set();
            Assert.True(WaitFor(() => done.Count == 1));
            // The extra wait shows "waits" has still not run well after the failure, not merely
            // not yet.
            Thread.Sleep(100);
            Assert.Single(done);

            // The new Add lets the held "waits" run first and then "next", which gives three
            // entries in that order.
            executor.Add(x => { done.Enqueue(x); return true; }, "next");
            Assert.True(WaitFor(() => done.Count == 3));
            Assert.Equal(new[] { "fails", "waits", "next" }, done.ToArray());
        }

        [Fact]
        public void CloseRunsTheLeftJobsOnce()
        {
            var executor = new SequenceExecutor<string>("test");
            var done = new ConcurrentQueue<string>();
            var release = new ManualResetEvent(false);
            executor.Add(x => { release.WaitOne(); done.Enqueue(x); return true; }, "running");
            executor.Add(x => { done.Enqueue(x); return true; }, "left");
            // Close runs on another task because it is expected to block while "running" is held.
            var closing = System.Threading.Tasks.Task.Run(() => executor.Close());
            // Gives Close time to begin before the release, so it starts with a job still left in
            // the queue.
            Thread.Sleep(50);
            release.Set();
            Assert.True(closing.Wait(5000));

            // "after" shows the executor still runs jobs added after Close; the exact three
            // entries after the sleep show "left" ran once and not again.
            executor.Add(x => { done.Enqueue(x); return true; }, "after");
            Assert.True(WaitFor(() => done.Count >= 3));
            Thread.Sleep(100);
            Assert.Equal(new[] { "running", "left", "after" }, done.ToArray());
        }
    }
}
