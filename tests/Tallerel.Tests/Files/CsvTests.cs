/*
 * Checks the separated-values export and import. Objects are written with a header row built from
 * their properties. They are parsed back either as typed objects or as header-keyed entries, and
 * each entry carries its source line number. A property type can control its own text through
 * ICommaSeparatedValuesSerializable, which Tag uses to round-trip its value.
 */
using System;
using System.IO;
using System.Linq;
using Tallerel.Format;
using Tallerel.IO;
using Xunit;

namespace Tallerel.Tests.Files
{
    public class CsvTests
    {
        public class Tag : ICommaSeparatedValuesSerializable
        {
            public string Text;

            /// <summary>
            /// Writes the text with a # prefix and strips leading # characters on reading, so the
            /// export shows #quiet and the import gives back quiet.
            /// </summary>
            public string SerializeValue() { return "#" + Text; }

            public void DeserializeValue(string value) { Text = value.TrimStart('#'); }
        }

        public class Row
        {
            public string Name { get; set; }
            public int Seats { get; set; }
            public Tag Tag { get; set; }
        }

        /// <summary>
        /// The second row holds quotes and the separator and leaves Tag null, to exercise quoting
        /// and empty fields.
        /// </summary>
        private static readonly Row[] Rows =
        {
            new Row { Name = "Oak", Seats = 4, Tag = new Tag { Text = "quiet" } },
            new Row { Name = "Say \"hi\"; bye", Seats = 12 },
        };

        [Fact]
        public void Export()
        {
            // Header cells come from the property names, and each data row ends with a trailing
            // separator before CRLF. Fields containing a quote or the separator are wrapped in
            // quotes, with inner quotes doubled, and a null Tag becomes an empty field.
            Assert.Equal("Name;Seats;Tag\r\nOak;4;#quiet;\r\n\"Say \"\"hi\"\"; bye\";12;;\r\n", new CommaSeparatedValues<Row>(Rows).ToString());
            // The selector expressions choose the columns and their order.
            Assert.Equal("Seats;Name\r\n4;Oak;\r\n", new CommaSeparatedValues<Row>(Rows.Take(1), new System.Linq.Expressions.Expression<Func<Row, object>>[] { x => x.Seats, x => x.Name }).ToString());
            // With a comma separator, the field holding quote characters is still wrapped in
            // quotes.
            Assert.Equal("Name,Seats,Tag\r\nOak,4,#quiet,\r\n\"Say \"\"hi\"\"; bye\",12,,\r\n", new CommaSeparatedValues<Row>(Rows, ',').ToString());
            // A line break inside a value is kept inside quotes, and an unset int exports as 0.
            Assert.Equal("Name;Seats;Tag\r\n\"two\nlines\";0;;\r\n", new CommaSeparatedValues<Row>(new[] { new Row { Name = "two\nlines" } }).ToString());
        }

        [Fact]
        public void ExportThenImportGivesTheObjectsBack()
        {
            var entries = CommaSeparatedValues.Parse<Row>(new CommaSeparatedValues<Row>(Rows).ToString()).ToList();
            Assert.Equal(new[] { 2, 3 }, entries.Select(x => x.SourceLineNumber));
            Assert.Equal(Rows.Select(x => x.Name), entries.Select(x => x.Value.Name));
            Assert.Equal(Rows.Select(x => x.Seats), entries.Select(x => x.Value.Seats));
            Assert.Equal("quiet", entries[0].Value.Tag.Text);
            Assert.Null(entries[1].Value.Tag);
        }

        [Fact]
        public void ImportEntries()
        {
            // The blank line after the header is skipped and not counted: Oak, on the third
            // physical line, is numbered 2.
            var csv = "Name;Seats\r\n\r\nOak;4\r\nElm;6\r\n";
            var entries = CommaSeparatedValues.Parse(csv).ToList();
            Assert.Equal(new[] { "Oak", "Elm" }, entries.Select(x => x["Name"]));
            Assert.Equal(new[] { 2, 3 }, entries.Select(x => x.SourceLineNumber));
            // A column name absent from the header reads as null.
            Assert.Null(entries[0]["Missing"]);

            // When headers are passed in, every line is data, so numbering starts at 1.
            var withHeaders = CommaSeparatedValues.Parse<Row>(new[] { "Name", "Seats" }, "Oak;4\r\nElm;6").ToList();
            Assert.Equal(new[] { 1, 2 }, withHeaders.Select(x => x.SourceLineNumber));
            Assert.Equal(6, withHeaders[1].Value.Seats);

            // The file is deleted in finally so that a failed assertion does not leave it behind.
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, csv);
                Assert.Equal("Elm", CommaSeparatedValues.Parse(new FilePath(file)).Last()["Name"]);
                Assert.Equal(4, CommaSeparatedValues.Parse<Row>(new FilePath(file)).First().Value.Seats);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ImportRefusesNoLinesAndNoHeaders()
        {
            // Blank-only input fails as soon as Parse<Row> is called, while the next two failures
            // surface only when ToList enumerates the results. A header with no data rows gives an
            // empty sequence.
            Assert.Throws<ArgumentException>(() => CommaSeparatedValues.Parse<Row>("\r\n"));
            Assert.Throws<IndexOutOfRangeException>(() => CommaSeparatedValues.Parse("").ToList());
            Assert.Throws<ArgumentException>(() => CommaSeparatedValues.Parse<Row>(new string[0], "Oak;4").ToList());
            Assert.Empty(CommaSeparatedValues.Parse<Row>("Name;Seats"));
        }
    }
}
