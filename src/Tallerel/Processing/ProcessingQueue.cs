/*
 * Single-consumer work queue. Producers call Enqueue from any thread, and a background thread
 * started in the constructor dequeues items in FIFO order and passes each one to the abstract
 * Process. An auto-reset event wakes the consumer when items arrive; each time it finds the queue
 * empty it marks itself not processing, raises ProcessingStateChanged and sleeps. Dispose enqueues
 * a null marker, so a null task would act as that marker, and then waits for the consumer to reach
 * it. Exceptions from Process go to OnProcessingFailure and do not stop the loop.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;

namespace Tallerel.Processing
{
    /// <summary>
    /// Event payload telling subscribers whether the consumer has just started or stopped working
    /// through the queue.
    /// </summary>
    public class ProcessesingStateChangedEvent : EventArgs
    {
        private readonly bool _isProcessing;
        public bool IsProcessing { get { return _isProcessing; } }

        public ProcessesingStateChangedEvent(bool isProcessing)
        {
            _isProcessing = isProcessing;
        }
    }

    public abstract class ProcessingQueue<T> : IProcessor, IDisposable where T : class
    {
        /// <summary>
        /// Static, so every instance of the same closed ProcessingQueue&lt;T&gt; type shares one
        /// lock, and enqueueing on one queue contends with the others.
        /// </summary>
        private static object locker = new object();
        private readonly Queue<T> m_Queue = new Queue<T>();
        /// <summary>
        /// Auto-reset: each Set releases one wait, and a Set made while the consumer is busy stays
        /// signalled so the next WaitOne returns at once. This keeps an item added between the
        /// empty check and the wait from being missed.
        /// </summary>
        private readonly EventWaitHandle m_WaitHandle = new AutoResetEvent(false);
        private readonly Thread m_ConsumerThread;

        /// <summary>
        /// Written only by the consumer thread; other threads read it through IsProcessing without
        /// taking the lock.
        /// </summary>
        private bool m_IsProcessing;

        #region Abstract and Virtual Methods

        protected abstract void Process(T task);
        public event EventHandler<ProcessesingStateChangedEvent> ProcessingStateChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Max number of tasks processor will ever hold.
        /// </summary>
        public int Capacity { get; set; }

        /// <summary>
        /// Throw on capacity overrun.
        /// </summary>
        public bool ThrowOnCapacityOverRun { get; set; }

        /// <summary>
        /// Discard remaining tasks on disposal of the processor
        /// </summary>
        public bool DiscardRemainingOnDispose { get; set; }

        /// <summary>
        /// Number of milliseconds to timeout on Join during Dispose.
        /// </summary>
        public int? JoinTimeout { get; set; }


        public bool IsProcessing
        {
            get { return m_IsProcessing; }
        }
        #endregion

        #region Construction and Initialization

        protected ProcessingQueue() : this(ApartmentState.Unknown) { }

        protected ProcessingQueue(ApartmentState apartmentState)
        {
            // Default max capacity.
            Capacity = int.MaxValue;

            // Setup consumer thread.
            m_ConsumerThread = new Thread(ProcessQueue);
            // A background thread, so it does not keep the process alive if Dispose is never
            // called.
            m_ConsumerThread.IsBackground = true;
            // Unknown leaves the runtime default; any other value, such as STA, has to be set
            // before Start.
            if (apartmentState != ApartmentState.Unknown)
                m_ConsumerThread.SetApartmentState(apartmentState);

            m_ConsumerThread.Start();
        }

        #endregion

        #region IProcessor implementation

        /// <summary>
        /// Enqueue the specified processor item.
        /// </summary>
        public void Enqueue(T task)
        {
            lock (locker)
            {
                // With the default int.MaxValue this check never trips. With Capacity 10 and 10
                // items queued, 10 + 1 > 10, so an 11th task either throws or is silently dropped,
                // depending on ThrowOnCapacityOverRun.
                if (m_Queue.Count + 1 > Capacity)
                {
                    if (ThrowOnCapacityOverRun)
                        throw new Exception("The queue can only contain " + Capacity + " items");
                }
                else
                {
                    
                    // A null task would be taken as the shutdown marker and would stop the
                    // consumer.
                    m_Queue.Enqueue(task);   
                }
                
            }
            
            // Set outside the lock; an extra signal costs at most one more pass through the loop.
            m_WaitHandle.Set();
        }
        #endregion

        private void ProcessQueue()
        {
            while (true)
            {
                T task = null;

                // Only the dequeue is locked; Process runs outside the lock, so producers are not
                // blocked by slow work.
                lock (locker)
                {
                    // Check queue
                    if (m_Queue.Count > 0)
                    {
                        // Get next processor item.
                        task = m_Queue.Dequeue();

                        // Check for the shutdown processor item.
                        if (task == null)
                            break;
                    }
                }

                // Process task.
                if (task != null)
                {
                    // The started event fires once per busy period, not once per task.
                    if (!m_IsProcessing)
                    {
                        m_IsProcessing = true;
                        OnProcessingStateChanged();
                    }

                    // A failing task is reported and skipped, and the loop carries on with the
                    // next one.
                    try
                    {
                        Process(task);
                    }
                    catch (Exception exception)
                    {
                        OnProcessingFailure(task, exception);
                    }
                }
                else
                {
                    // Reached every time the queue is found empty, including wake-ups with nothing
                    // queued, so the stopped event can fire more than once in a row.
                    m_IsProcessing = false;
                    OnProcessingStateChanged();
                    // Blocks until Enqueue or Dispose sets the event.
                    m_WaitHandle.WaitOne();
                }
            }
        }

        public void Dispose()
        {
            // Uses the same lock as Enqueue, so tasks queued before the marker are processed first
            // unless they are discarded.
            lock (locker)
            {
                if (DiscardRemainingOnDispose)
                    m_Queue.Clear();

                // The marker goes in whatever the capacity, so the consumer always ends.
                m_Queue.Enqueue(null);
            }
            // Wakes the consumer in case it is waiting on an empty queue.
            m_WaitHandle.Set();

            // With a timeout, running past it is only logged, and the consumer thread may still be
            // running when Dispose returns; without one, Join waits indefinitely.
            if (JoinTimeout.HasValue)
            {
                var stopWatch = new Stopwatch();
                stopWatch.Start();

                m_ConsumerThread.Join(JoinTimeout.Value);

                stopWatch.Stop();

                if (stopWatch.ElapsedMilliseconds > JoinTimeout.Value)
                    Log.Info(ApplicationLogEvents.QueueTimeout, "ConsumerThread.Join timed out.", new {stopWatch.ElapsedMilliseconds, JoinTimeout.Value}); 
            }
            else
                m_ConsumerThread.Join();

            m_WaitHandle.Close();
        }

        /// <summary>
        /// The default ignores failures; DefaultProcessingQueue overrides it to raise an event.
        /// </summary>
        protected virtual void OnProcessingFailure(T task, Exception exception)
        {
            
        }

        private void OnProcessingStateChanged()
        {
            // Handler exceptions are logged and swallowed, so a throwing subscriber cannot end the
            // consumer thread.
            try
            {
                ProcessingStateChanged?.Invoke(this, new ProcessesingStateChangedEvent(m_IsProcessing));
            }
            catch (Exception exception)
            {
                Log.Error(ApplicationLogEvents.QueueStateChangeError, "Exception caught in OnProcessingStateChanged.",  exception);
            }
        }
    }
}
