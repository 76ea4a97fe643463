/*
 * Drives the background queues, retry helpers, circuit breaker, error recorder, event capture and
 * disposal helpers. Work runs on other threads, and the tests then check order, thread identity
 * and timing outcomes. Leaving a queue's using block is relied on to wait for queued work, so
 * assertions placed after it see finished results. Timing checks either poll with
 * RetryUntilSuccessOrTimeout or sleep past the breaker's interval. The recorder test swaps the
 * static SystemTime.UtcNow clock, and the class's Dispose, which xUnit calls after each test, puts
 * the real clock back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tallerel.Processing;
using Tallerel.Utils;
using Xunit;

namespace Tallerel.Tests.Utilities
{
    public class ProcessingAndResilienceTests : IDisposable
    {
        public void Dispose()
        {
            // Restores the shared static clock; without this a frozen time from one test would
            // leak into later tests.
            SystemTime.UtcNow = () => DateTime.UtcNow;
        }

        [Fact]
        public void ActionQueueRunsActionsInOrderOnItsOwnThread()
        {
            var ran = new ConcurrentQueue<int>();
            var states = new ConcurrentQueue<bool>();
            var threads = new ConcurrentBag<int>();
            // Disposing the queue at the end of this block must wait until all five actions have
            // run; the assertions below depend on it.
            using (var queue = new ActionQueue())
            {
                queue.ProcessingStateChanged += (s, e) => states.Enqueue(e.IsProcessing);
                for (var i = 0; i < 5; i++)
                {
                    // Copies the loop variable so each action records its own index instead of the
                    // final value of i.
                    var n = i;
                    queue.Enqueue(() =>
                    {
                        threads.Add(Thread.CurrentThread.ManagedThreadId);
                        ran.Enqueue(n);
                    });
                }
            }
            // Actions ran in enqueue order, all on one thread that is not the test thread, and the
            // state event reported processing starting at least once.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, ran);
            Assert.Single(threads.Distinct());
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, threads.First());
            Assert.Contains(true, states);
        }

        [Fact]
        public void ProcessingQueueReportsFailuresAndGoesOn()
        {
            var failures = new List<string>();
            var done = new List<string>();
            // The handler throws for one item. The queue must report that through ProcessingFailed
            // and go on to later items.
            using (var queue = new DefaultProcessingQueue<string>(task =>
            {
                if (task == "bad") throw new InvalidOperationException(task);
                done.Add(task);
            }))
            {
                queue.ProcessingFailed += (s, e) => failures.Add(e.Task + ":" + e.Exception.Message);
                queue.Enqueue("a");
                queue.Enqueue("bad");
                queue.Enqueue("b");
            }
            // The failure entry joins the task and the exception message, both of which are the
            // same word here.
            Assert.Equal(new[] { "bad:bad" }, failures);
            Assert.Equal(new[] { "a", "b" }, done);
            Assert.Throws<ArgumentNullException>(() => new DefaultProcessingQueue<string>(null));
        }

        [Fact]
        public void CapacityAndDisposal()
        {
            var done = new ConcurrentQueue<string>();
            using (var gate = new ManualResetEventSlim())
            {
                // The gate holds the first task inside the handler, keeping the worker busy while
                // more items arrive. Capacity 1 lets only one item wait.
                var queue = new DefaultProcessingQueue<string>(task => { gate.Wait(); done.Enqueue(task); }) { Capacity = 1 };
                queue.Enqueue("first");
                // Waits until the worker has taken the first item, so its waiting slot is free for
                // the second.
                Assert.True(TaskUtils.RetryUntilSuccessOrTimeout(() => queue.IsProcessing, TimeSpan.FromSeconds(5), TimeSpan.FromMilliseconds(10)));
                queue.Enqueue("second");
                // An item over capacity is dropped silently while ThrowOnCapacityOverRun is false.
                // Once it is true, overrun throws exactly Exception.
                queue.Enqueue("dropped");
                queue.ThrowOnCapacityOverRun = true;
                Assert.Throws<Exception>(() => queue.Enqueue("refused"));
                // Dispose finds the queue full: its shutdown marker still goes in.
                Task.Run(() => { Thread.Sleep(100); gate.Set(); });
                // Dispose blocks until the gate opens and both accepted items are handled; the
                // dropped and refused items never run.
                queue.Dispose();
                Assert.Equal(new[] { "first", "second" }, done);
            }

            var discarded = new ConcurrentQueue<string>();
            using (var gate = new ManualResetEventSlim())
            {
                // DiscardRemainingOnDispose makes Dispose clear waiting items instead of running
                // them; JoinTimeout is given 5000 alongside it.
                var queue = new DefaultProcessingQueue<string>(task => { gate.Wait(); discarded.Enqueue(task); }) { DiscardRemainingOnDispose = true, JoinTimeout = 5000 };
                queue.Enqueue("running");
                Assert.True(TaskUtils.RetryUntilSuccessOrTimeout(() => queue.IsProcessing, TimeSpan.FromSeconds(5), TimeSpan.FromMilliseconds(10)));
                queue.Enqueue("pending");
                // The running task ends only after Dispose has discarded what is pending.
                Task.Run(() => { Thread.Sleep(100); gate.Set(); });
                queue.Dispose();
            }
            // Only the task already running when Dispose was called completed.
            Assert.Equal(new[] { "running" }, discarded);
        }

        [Fact]
        public void TaskQueueStartsTasksOneAfterAnother()
        {
            var order = new ConcurrentQueue<int>();
            var running = 0;
            var overlapped = false;
            // The tasks are created unstarted, and the queue must start each one only after the
            // previous finishes. The shared counter flags any moment when two bodies run at once.
            var tasks = Enumerable.Range(0, 4).Select(i => new Task(() =>
            {
                if (Interlocked.Increment(ref running) > 1) overlapped = true;
                Thread.Sleep(20);
                order.Enqueue(i);
                Interlocked.Decrement(ref running);
            })).ToList();
            // Enqueue returns without waiting, so completion is polled below.
            new TaskQueue().Enqueue(tasks);
            Assert.True(TaskUtils.RetryUntilSuccessOrTimeout(() => order.Count == 4, TimeSpan.FromSeconds(5), TimeSpan.FromMilliseconds(10)));
            Assert.Equal(new[] { 0, 1, 2, 3 }, order);
            Assert.False(overlapped);
        }

        [Fact]
        public void CircuitBreakerTripsRefusesAndRecovers()
        {
            var breaker = new CircuitBreaker(TimeSpan.FromMilliseconds(100));
            Assert.Equal(1, breaker.ExecuteAction(() => 1));
            // A failing action's exception passes through unchanged and opens the breaker. While
            // it is open, calls are refused with CircuitBreakerOpenException, whose inner
            // exception is the failure that tripped it.
            Assert.Throws<TimeoutException>(() => breaker.ExecuteAction<int>(() => throw new TimeoutException()));
            Assert.True(breaker.IsOpen);
            var refused = Assert.Throws<CircuitBreakerOpenException>(() => breaker.ExecuteAction(() => 2));
            Assert.IsType<TimeoutException>(refused.InnerException);

            // After the 100 ms interval one trial call is let through. Its failure is rethrown,
            // and the breaker stays open for another interval.
            Thread.Sleep(200);
            Assert.Throws<InvalidOperationException>(() => breaker.ExecuteAction<int>(() => throw new InvalidOperationException()));
            Assert.True(breaker.IsOpen);
            Thread.Sleep(200);
            // A successful trial after the next interval closes the breaker.
            Assert.Equal(3, breaker.ExecuteAction(() => 3));
            Assert.True(breaker.IsClosed);
            Assert.Throws<ArgumentOutOfRangeException>(() => new CircuitBreaker(TimeSpan.Zero));
        }

        [Fact]
        public void ExecutorRetries()
        {
            var calls = 0;
            // A retry count of 2 allows three attempts: the action fails twice and succeeds on the
            // third, so calls ends at 3. With count 1 and constant failure it runs twice and the
            // last exception propagates.
            Assert.Equal("ok", Executor<string>.Retry(2, TimeSpan.FromMilliseconds(10), () => ++calls < 3 ? throw new InvalidOperationException() : "ok"));
            Assert.Equal(3, calls);

            calls = 0;
            Assert.Throws<InvalidOperationException>(() => Executor<string>.Retry(1, () => { calls++; throw new InvalidOperationException(); }));
            Assert.Equal(2, calls);
            Assert.Equal(5, Executor<int>.Execute(() => 5));
            // Negative retry counts and negative delays are refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => Executor<int>.Retry(-1, () => 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => Executor<int>.Retry(1, TimeSpan.FromSeconds(-1), () => 1));
        }

        [Fact]
        public void ErrorRecorderDropsRecordsByAgeAndCount()
        {
            var now = new DateTime(2024, 3, 5, 10, 0, 0, DateTimeKind.Utc);
            SystemTime.UtcNow = () => now;
            // Keeps records for ten minutes and at most two of them.
            var recorder = new ErrorRecorder(TimeSpan.FromMinutes(10), 2);
            var first = new Exception("first");
            recorder.Record(first);
            now = now.AddMinutes(6);
            recorder.Record(new Exception("second"));
            // GetRecords returns a snapshot, so the later third record leaves taken unchanged.
            var taken = recorder.GetRecords();
            Assert.Equal(new[] { "first", "second" }, taken.Select(x => x.Exception.Message));
            recorder.Record(new Exception("third"));
            Assert.Equal(new[] { "first", "second" }, taken.Select(x => x.Exception.Message));
            // With room for two, the oldest record is evicted when the third arrives.
            Assert.Equal(new[] { "second", "third" }, recorder.GetRecords().Select(x => x.Exception.Message));
            // The clock is now 17 minutes after the first record and 11 after the others, so every
            // record is past the ten-minute limit.
            now = now.AddMinutes(11);
            Assert.Empty(recorder.GetRecords());
        }

        public class Ticked : EventArgs
        {
        }

        private event EventHandler<Ticked> Tick;

        [Fact]
        public void TaskUtilsRetryAndCaptureEvents()
        {
            var tries = 0;
            // With zero delay the condition is retried back to back, and it succeeds on the third
            // try.
            Assert.True(TaskUtils.RetryUntilSuccessOrTimeout(() => ++tries == 3, TimeSpan.FromSeconds(5), TimeSpan.Zero));
            Assert.Equal(3, tries);
            // A condition that never holds returns false once the 50 ms timeout passes. A negative
            // delay throws ArgumentException.
            Assert.False(TaskUtils.RetryUntilSuccessOrTimeout(() => false, TimeSpan.FromMilliseconds(50), TimeSpan.FromMilliseconds(10)));
            Assert.Throws<ArgumentException>(() => TaskUtils.RetryUntilSuccessOrTimeout(() => true, TimeSpan.Zero, TimeSpan.FromMilliseconds(-1)));

            // CaptureEvent returns a handler to subscribe. GetEventArgs waits up to the given
            // milliseconds and returns the very args instance that was raised.
            var responder = TaskUtils.CaptureEvent<Ticked>();
            Tick += responder;
            var args = new Ticked();
            Task.Run(() => Tick(this, args));
            Assert.Same(args, responder.GetEventArgs(5000));

            // When nothing is raised within 50 ms, GetEventArgs throws TimeoutException. Running
            // it in a task turns that into the task's exception, and WaitAny keeps a hang from
            // stalling the test.
            var silent = Task.Run(() => TaskUtils.CaptureEvent<Ticked>().GetEventArgs(50));
            Assert.Equal(0, Task.WaitAny(new Task[] { silent }, 5000));
            Assert.IsType<TimeoutException>(silent.Exception.InnerException);
        }

        /// <summary>
        /// Counts each release hook so the test can show that repeated Dispose releases only once.
        /// </summary>
        private class Resource : Tallerel.DisposableObject
        {
            public int Managed;
            public int Unmanaged;

            protected override void ReleaseManagedResources() { Managed++; }

            protected override void ReleaseUnmanagedResources() { Unmanaged++; }
        }

        [Fact]
        public void DisposablesReleaseOnce()
        {
            var runs = 0;
            var disposable = new Disposable(() => runs++);
            disposable.Dispose();
            disposable.Dispose();
            // The delegate ran on the first Dispose only.
            Assert.Equal(1, runs);

            var resource = new Resource();
            resource.Dispose();
            resource.Dispose();
            // The second Dispose does nothing: each release hook ran exactly once, and IsDisposed
            // is true.
            Assert.True(resource.IsDisposed);
            Assert.Equal(1, resource.Managed);
            Assert.Equal(1, resource.Unmanaged);
        }
    }
}
