namespace System
{
    /// <summary>
    /// Indicates a time resolution for the DateTimeRange class
    /// </summary>
    public enum DateTimePrecision
    {
        /// <summary>
        /// Indicates Hour resolution
        /// </summary>
        Hour,
        /// <summary>
        /// Indicates Minute resolution
        /// </summary>
        Minute,
        /// <summary>
        /// Indicates Second resolution
        /// </summary>
        Second,
        /// <summary>
        /// Indicates Millisecond resolution
        /// </summary>
        Millisecond
    }
}
