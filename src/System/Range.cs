/*
 * A base for ranges whose Start and End are serialized by hand under those two names. The
 * protected SerializationInfo constructor reads them back, so each serializable subclass needs its
 * own such constructor that calls it.
 */
using System.Runtime.Serialization;

namespace System
{
    /// <summary>
    /// A range from Start to End.
    /// </summary>
    [Serializable]
    public abstract class Range<T> : ISerializable
    {
        protected Range() {}

        protected Range(T start, T end)
        {
            Start = start;
            End = end;
        }

        protected Range(SerializationInfo info, StreamingContext context)
        {
            Start = (T)info.GetValue("Start", typeof(T));
            End = (T)info.GetValue("End", typeof(T));
        }

        public T Start { get; private set; }

        public T End { get; private set; }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Start", Start);
            info.AddValue("End", End);
        }
    }
}
