/*
 * Concrete processing queue that hands each dequeued item to a delegate given at construction.
 * Exceptions from that delegate are reported through the ProcessingFailed event, whose arguments
 * carry the failing item together with its exception.
 */
using System;
using System.Threading;

namespace Tallerel.Processing
{
    public class ProcessingFailedEventArgs<T> : EventArgs
    {
        public T Task { get; private set; }
        public Exception Exception { get; private set; }

        public ProcessingFailedEventArgs(T task, Exception exception)
        {
            Task = task;
            Exception = exception;
        }
    }

    public class DefaultProcessingQueue<T> : ProcessingQueue<T> where T : class
    {
        private readonly Action<T> _processor;

        public event EventHandler<ProcessingFailedEventArgs<T>> ProcessingFailed;

        public DefaultProcessingQueue(Action<T> processor) : this(processor, ApartmentState.Unknown) { }
        public DefaultProcessingQueue(Action<T> processor, ApartmentState apartmentState) : base(apartmentState)
        {
            if (processor == null) throw new ArgumentNullException("processor");
            _processor = processor;
        }

        /// <summary>
        /// Runs on the base class's consumer thread; being sealed, it cannot be overridden to
        /// bypass the delegate.
        /// </summary>
        protected sealed override void Process(T task)
        {
            _processor(task);
        }

        protected override void OnProcessingFailure(T task, Exception exception)
        {
            // Raised on the consumer thread; with no subscribers the failure is dropped and the
            // queue moves on to the next item.
            if (ProcessingFailed != null)
                ProcessingFailed(this, new ProcessingFailedEventArgs<T>(task, exception));
        }
    }
}
