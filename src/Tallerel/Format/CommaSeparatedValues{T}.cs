namespace Tallerel.Format
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Text;
    using SyreTor.Reflection;

    /// <summary>
    /// Generator util for Microsoft Excel Comma Separated Value format.
    /// </summary>
    public class CommaSeparatedValues<T>
    {
        /// <summary>
        /// Semicolon is the default because Excel on PC and Mac opens it directly.
        /// </summary>
        private const char DEFAULT_CSV_SEPARATOR = ';';
        private const string LineSeparator = "\r\n";
        private readonly IEnumerable<T> _values;
        private readonly IList<PropertyInfo> _exportedProperties;
        private readonly string _separator;

        /// <summary>
        /// Export generator with all properties as csv columns, and using the default separator for Mac/PC Excel
        /// </summary>
        public CommaSeparatedValues(IEnumerable<T> values)
            : this(values, DEFAULT_CSV_SEPARATOR)
        {
        }

        /// <summary>
        /// Export generator with all properties as csv columns.
        /// </summary>
        /// <param name="separator">Default 
        /// <c>;</c> Works well with PC/Mac Excel</param>
        public CommaSeparatedValues(IEnumerable<T> values, char separator)
            : this(values, typeof(T).GetProperties(), separator)
        {
        }

        /// <summary>
        /// Export generator for a subset of an object's properties.
        /// </summary>
        public CommaSeparatedValues(IEnumerable<T> values, IEnumerable<Expression<Func<T, object>>> properties)
            : this(values, properties, DEFAULT_CSV_SEPARATOR)
        {
        }

        /// <summary>
        /// Export generator for a subset of an object's properties.
        /// </summary>
        public CommaSeparatedValues(IEnumerable<T> values, IEnumerable<Expression<Func<T, object>>> properties, 
            char separator)
            : this(values, properties.Select(x => ReflectionHelper.GetAccessor(x).InnerProperty), separator)
        {
        }

        /// <summary>
        /// Properties are copied once into a list, and their order fixes the column order. Values
        /// are kept as given and enumerated again on every ToString.
        /// </summary>
        private CommaSeparatedValues(IEnumerable<T> values, 
            IEnumerable<PropertyInfo> properties,
            char separator)
        {
            _values = values;
            _exportedProperties = new List<PropertyInfo>(properties);
            // Kept as a string for string.Join and Contains in ToCsvValue.
            _separator = separator.ToString();
        }

        /// <summary>
        /// Converts the specified data set into a Microsoft Excel Comma Separated Value document.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            GenerateHeaderColumns(sb);
            GenerateEntries(sb);

            return sb.ToString();
        }

        private void GenerateHeaderColumns(StringBuilder sb)
        {
            var headerColumns = new List<string>();
            foreach (var property in _exportedProperties)
            {
                headerColumns.Add(CsvHeaderFor(property));
            }

            // The header row has no trailing separator, but every data row ends with one: "A;B"
            // then "1;2;".
            sb.Append(string.Join(_separator, headerColumns.ToArray())).Append(LineSeparator);
        }

        private void GenerateEntries(StringBuilder sb)
        {
            foreach (var t in _values)
            {
                GenerateEntry(t, sb);
            }
        }

        /// <summary>
        /// Header names are not passed through ToCsvValue, so they are never quoted.
        /// </summary>
        private string CsvHeaderFor(PropertyInfo property)
        {
            return property.Name;
        }

        private void GenerateEntry(T t, StringBuilder sb)
        {
            var csvEntry = new StringBuilder();
            foreach (var property in _exportedProperties)
            {
                var value = property.GetValue(t, null);
                // Nulls become empty fields, and quoting follows ToCsvValue.
                csvEntry.Append(CommaSeparatedValues.ToCsvValue(value, _separator));
                csvEntry.Append(_separator);
            }
            // Rows end with "\r\n" on every platform, which matches how Parse splits lines.
            sb.Append(csvEntry.ToString()).Append(LineSeparator);
        }
    }
}
