namespace Tallerel.Utils
{
    using System;

    /// <summary>
    /// Given an Action, execute it when disposed. E.g.:
    /// using(new Disposable(delegate {// code to execute after using block }))
    /// {
    ///  // code executed before this block is disposed
    /// }
    /// </summary>
    public class Disposable : IDisposable
    {
        /// <summary>
        /// Runs the action once, on the first Dispose; later calls do nothing.
        /// </summary>
        private readonly Action _action;
        private bool _isDisposed;

        public Disposable(Action action)
        {
            _action = action;
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            // Set before invoking, so an action that throws or disposes again is never run a
            // second time.
            _isDisposed = true;
            _action.Invoke();
        }
    }
}
