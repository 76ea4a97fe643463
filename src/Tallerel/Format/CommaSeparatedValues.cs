namespace Tallerel.Format
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using IO;

    /// <summary>
    /// Semicolon-separated text, split into lines only on "\r\n".
    /// </summary>
    public static class CommaSeparatedValues
    {
        /// <summary>
        /// Parses csv to entries where multiple entries share the same header values
        /// </summary>
        public static IEnumerable<CsvEntry> Parse(FilePath path)
        {
            return Parse(path.ReadAllText());
        }

        /// <summary>
        /// Parses csv to entries where multiple entries share the same header values
        /// </summary>
        public static IEnumerable<CsvEntry> Parse(string csv)
        {
            // This is an iterator, so nothing is parsed until enumeration. Input with no non-empty
            // line fails at csvLines[0] on the first MoveNext, not at the call.
            var csvLines = SplitLines(csv);
            // Assume first line is the header
            var headers = csvLines[0].TrimEnd(';').Split(';');
            // The header is line 1, so the first entry is line 2. Blank lines were removed, so
            // numbers count only non-empty lines.
            int sourceLineNumber = 1;

            foreach (var valueRow in csvLines.Skip(1))
            {
                yield return new CsvEntry(headers, valueRow, ++sourceLineNumber);
            }
        }

        /// <summary>
        /// Parses an object from a csv file using the first line
        /// as csv header
        /// </summary>
        public static IEnumerable<CsvEntry<T>> Parse<T>(FilePath path) where T : class, new()
        {
            return Parse<T>(path.ReadAllText());
        }

        /// <summary>
        /// Parses an object from the csv.
        /// </summary>
        public static IEnumerable<CsvEntry<T>> Parse<T>(string csv) where T : class, new()
        {
            var csvLines = SplitLines(csv);
            return Parse<T>(csvLines);
        }

        /// <summary>
        /// Parses an object from the csv.
        /// </summary>
        public static IEnumerable<CsvEntry<T>> Parse<T>(string[] headers, string csv) where T : class, new()
        {
            var csvLines = SplitLines(csv);
            return Parse<T>(headers, csvLines);
        }

        /// <summary>
        /// Parses an object from the lines using the first line
        /// as csv header
        /// </summary>
        public static IEnumerable<CsvEntry<T>> Parse<T>(string[] lines) where T : class, new()
        {
            // Not an iterator, so this check throws at the call.
            if (lines.Length == 0)
            {
                throw new ArgumentException("Cannot be empty", "lines");
            }

            // The header is line 1, so the first data line is numbered 2.
            return Parse<T>(lines[0].TrimEnd(';').Split(';'), lines.Length > 1 ? lines.Skip(1).ToArray() : new string[0], 2);
        }

        /// <summary>
        /// Parses an object from the lines.
        /// </summary>
        public static IEnumerable<CsvEntry<T>> Parse<T>(string[] headers, string[] lines) where T : class, new()
        {
            // With explicit headers, the first line is data and is numbered 1.
            return Parse<T>(headers, lines, 1);
        }

        /// <summary>
        /// Iterator method: the header check runs on the first MoveNext, not at the call.
        /// </summary>
        private static IEnumerable<CsvEntry<T>> Parse<T>(string[] headers, string[] lines, int lineNumberOfFirstEntry) where T : class, new()
        {
            if (headers.Length == 0)
            {
                throw new ArgumentException("Cannot be empty", "headers");
            }

            if (lines.Length == 0)
            {
                yield break;
            }

            for (int i = 0; i < lines.Length; i++)
            {
                var sourceLineNumber = i + lineNumberOfFirstEntry;
                yield return new CsvEntry<T>(headers, lines[i], sourceLineNumber);
            }
        }

        private static string[] SplitLines(string value)
        {
            // A lone "\n" stays inside a line. RemoveEmptyEntries drops blank lines, even
            // consecutive ones.
            return value.Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
        }

        internal static string ToCsvValue(object value, string separator)
        {
            // Null becomes an empty field.
            if (value == null)
            {
                return "";
            }

            var csvValue = value.ToString();
            if (value is ICommaSeparatedValuesSerializable)
            {
                // The serializable interface takes precedence over ToString.
                csvValue = (value as ICommaSeparatedValuesSerializable).SerializeValue();
            }


            // A value with a quote, the separator or a line break is quoted and its quotes are
            // doubled: a"b;c becomes "a""b;c".
            if (csvValue.Contains("\"") || csvValue.Contains(separator) || csvValue.Contains("\n") || csvValue.Contains("\r"))
            {
                // Need to escape quotes by a preceding quote, otherwise excel complains about the csv
                csvValue = csvValue.Replace("\"", "\"\"");
                return string.Format("\"{0}\"", csvValue);
            }
            return csvValue;
        }
    }
}
