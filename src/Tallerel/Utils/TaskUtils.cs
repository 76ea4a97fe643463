/*
 * Helps wait for things from synchronous code. RetryUntilSuccessOrTimeout polls a condition with
 * pauses until it holds or time runs out. TaskEventResponder turns the first raising of an event
 * into a task; a responder is subscribed by assigning it to an event through its implicit
 * conversion to EventHandler, then read with GetEventArgs.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Tallerel.Utils
{
    public static class TaskUtils
    {
        public static TaskEventResponder<TEventArgs> CaptureEvent<TEventArgs>() where TEventArgs : EventArgs
        {
            return new TaskEventResponder<TEventArgs>();
        }

        public static bool RetryUntilSuccessOrTimeout(Func<bool> task, TimeSpan timeout)
        {
            return RetryUntilSuccessOrTimeout(task, timeout, TimeSpan.FromMilliseconds(500));
        }
        
        public static bool RetryUntilSuccessOrTimeout(Func<bool> task, TimeSpan timeout, TimeSpan pause)
        {
            if (pause.TotalMilliseconds < 0d)
            {
                throw new ArgumentException("pause must be >= 0 milliseconds");
            }

            var sw = Stopwatch.StartNew();

            // The do-while calls the task at least once, even with a zero timeout. It sleeps after
            // each failure before checking the clock, so the total can exceed the timeout by one
            // pause plus one call.
            do
            {
                if (task())
                    return true;

                // The pause is truncated to whole milliseconds.
                Thread.Sleep((int)pause.TotalMilliseconds);
            }
            while (sw.Elapsed < timeout);

            return false;
        }
    }

    public class TaskEventResponder<TEventArgs> where TEventArgs : EventArgs
    {
        private readonly TaskCompletionSource<TEventArgs> _tcs = new TaskCompletionSource<TEventArgs>();

        public Task<TEventArgs> EventTask
        {
            get { return _tcs.Task; }
        }
        
        public TEventArgs GetEventArgs(int millisecondsTimeout)
        {
            var task = EventTask;
            // A timeout throws TimeoutException; -1 waits without limit.
            if (!task.Wait(millisecondsTimeout))
                throw new TimeoutException();
            return task.Result;
        }

        public static implicit operator EventHandler<TEventArgs>(TaskEventResponder<TEventArgs> responder)
        {
            return responder.Handler;
        }

        private void Handler(object sender, TEventArgs args)
        {
            // Only the first event sets the result; later ones are ignored.
            _tcs.TrySetResult(args);
        }
    }
}
