/*
 * Runs tasks strictly one after another in the order queued. The first enqueue starts a task
 * straight away, and each task's continuation dequeues and starts the next one. Tasks must be
 * passed in created but not started, because the queue calls Start on them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Tallerel.Processing
{
    public class TaskQueue
    {
        private readonly Queue<Task> _queue = new Queue<Task>();
        private bool _isProcessing;

        public void Enqueue(Task task)
        {
            lock (_queue)
            {
                _queue.Enqueue(task);
                // Only when the queue is idle is the task taken straight back out and started;
                // otherwise it waits for the running task's continuation.
                if (!_isProcessing)
                {
                    _isProcessing = true;
                    var nextTask = _queue.Dequeue();
                    // Started while the lock is held; the continuation takes the same lock, so it
                    // cannot dequeue until Enqueue returns.
                    ProcessNextTask(nextTask);
                }
            }
        }

        public void Enqueue(IEnumerable<Task> tasks)
        {
            tasks.ForEach(Enqueue);
        }

        private void ProcessNextTask(Task task)
        {
            // The continuation runs however the task ends, so a faulted or cancelled task does not
            // stop the chain.
            task.ContinueWith(_ =>
                                  {
                                      Task nextTask;
                                      lock (_queue)
                                      {
                                          // Clearing the flag under the lock lets the next Enqueue
                                          // restart the chain.
                                          _isProcessing = _queue.Count > 0;
                                          if (!_isProcessing) return;

                                          nextTask = _queue.Dequeue();
                                      }

                                      ProcessNextTask(nextTask);
                                  });
            task.Start();
        }
    }
}
