namespace Tallerel.Format
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;

    /// <summary>
    /// One row of a semicolon-separated file: its values by header and its line number in the
    /// source. Quoted fields are read back as ToCsvValue writes them.
    /// </summary>
    public class CsvEntry
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public CsvEntry(string[] headers, string valueRow, int sourceLineNumber)
        {
            SourceLineNumber = sourceLineNumber;
            var fields = SplitFields(valueRow);
            for (int i = 0; i < headers.Length; i++)
            {
                _values[headers[i]] = i < fields.Count ? fields[i] : null;
            }
        }

        public int SourceLineNumber { get; }

        /// <summary>
        /// The value under the header; null for a header the file does not have.
        /// </summary>
        public string this[string header]
        {
            get
            {
                string value;
                _values.TryGetValue(header, out value);
                return value;
            }
        }

        private static List<string> SplitFields(string row)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (int i = 0; i < row.Length; i++)
            {
                var c = row[i];
                if (quoted && c == '"' && i + 1 < row.Length && row[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == ';' && !quoted)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            fields.Add(field.ToString());
            return fields;
        }
    }

    /// <summary>
    /// A row read into a new T: each writable property named by a header gets the header's value;
    /// empty values are left out.
    /// </summary>
    public class CsvEntry<T> : CsvEntry where T : class, new()
    {
        public CsvEntry(string[] headers, string valueRow, int sourceLineNumber)
            : base(headers, valueRow, sourceLineNumber)
        {
            Value = new T();
            foreach (var property in typeof(T).GetProperties())
            {
                var text = this[property.Name];
                if (!property.CanWrite || string.IsNullOrEmpty(text))
                {
                    continue;
                }

                object value;
                if (typeof(ICommaSeparatedValuesSerializable).IsAssignableFrom(property.PropertyType))
                {
                    var serializable = (ICommaSeparatedValuesSerializable)Activator.CreateInstance(property.PropertyType);
                    serializable.DeserializeValue(text);
                    value = serializable;
                }
                else
                {
                    value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromString(text);
                }
                property.SetValue(Value, value, null);
            }
        }

        public T Value { get; }
    }
}
