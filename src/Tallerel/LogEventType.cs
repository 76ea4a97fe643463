namespace Tallerel
{
    /// <summary>
    /// A coded log event: a category prefix and a numeric code.
    /// </summary>
    public abstract class LogEventType
    {
        protected LogEventType(int code)
        {
            Code = code;
        }

        public int Code { get; }

        public abstract string Prefix { get; }

        public override string ToString()
        {
            return Prefix + Code;
        }
    }
}
