/*
 * Checks SoltazoCSVIF's reading and writing of CSV with xUnit, each test working in its own
 * temporary folder that the constructor creates and Dispose deletes with everything in it. Write
 * puts text into a file in that folder, and Fields feeds one string through an in-memory
 * StreamReader to readNextLineInArray. The cases cover quoted fields holding commas, doubled
 * quotes and line breaks, loading into a DataTable, quoting and appending on write, empty and null
 * values, and conversion between CSV and tab-separated text, with the return codes for success and
 * failure.
 */
using System;
using System.Data;
using System.IO;
using VelmeDor;
using Xunit;

namespace VelmeDor.Tests
{
    public class CsvTests : IDisposable
    {
        /// <summary>
        /// The GUID gives every test instance a folder of its own; xUnit builds a new instance for
        /// each test, and XlsTests uses the same prefix, so runs never share files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "VelmeDorTests" + Guid.NewGuid().ToString("N"));

        public CsvTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string Write(string name, string text)
        {
            string file = Path.Combine(dir, name);
            File.WriteAllText(file, text);
            return file;
        }

        private static string[] Fields(string line)
        {
            using (StreamReader reader = new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(line))))
            {
                return SoltazoCSVIF.readNextLineInArray(reader);
            }
        }

        [Fact]
        public void ReadsHeaderAndQuotedRecords()
        {
            // The second record has a comma and doubled quotes inside quotes; the third has a
            // quoted field that spans two physical lines.
            Write("in.csv", "name,note\n\"Smith, J\",\"say \"\"hi\"\"\"\nx,\"two\nlines\"\n");

            // The folder and the name are passed separately, and the reads below share the open
            // reader left in the static filehndl, so they must come in this order.
            Assert.Equal(Constants.ACTIONSUCCESS, SoltazoCSVIF.fileopen(dir, "in.csv"));
            // The header comes back as the raw first line, not split into fields.
            Assert.Equal("name,note", SoltazoCSVIF.readHeader(SoltazoCSVIF.filehndl));
            Assert.Equal(new[] { "Smith, J", "say \"hi\"" }, SoltazoCSVIF.readNextLineInArray(SoltazoCSVIF.filehndl));
            Assert.Equal(new[] { "x", "two\nlines" }, SoltazoCSVIF.readNextLineInArray(SoltazoCSVIF.filehndl));
            // The end of input is expected as null, not as an empty array.
            Assert.Null(SoltazoCSVIF.readNextLineInArray(SoltazoCSVIF.filehndl));
            SoltazoCSVIF.filehndl.Close();
        }

        [Fact]
        public void ReadsTildesAndQuotedFieldsStartingWithComma()
        {
            // A tilde in the data comes back unchanged when fields are returned as an array.
            Assert.Equal(new[] { "a~b", "c" }, Fields("a~b,c"));
            Assert.Equal(new[] { "x", "a\nb~c" }, Fields("x,\"a\nb~c\""));
            // A quoted field that begins with a comma is checked both as the first and as the last
            // field.
            Assert.Equal(new[] { ",abc", "x" }, Fields("\",abc\",x"));
            Assert.Equal(new[] { "x", ",abc" }, Fields("x,\",abc\""));
            using (StreamReader reader = new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("x,\",abc\""))))
            {
                // readNextLine joins the fields with '~', so "x" and ",abc" give "x~,abc".
                Assert.Equal("x~,abc", SoltazoCSVIF.readNextLine(reader, Constants.DBG_NOBUG, ""));
            }
        }

        [Fact]
        public void ReadsCsvIntoDataTable()
        {
            string file = Write("in.csv", "id,city\n1,\"Oslo, NO\"\n2,Rome\n");

            DataTable dt = SoltazoCSVIF.readCSVinDT(file);

            // The first line supplies the column names, so it is not counted among the rows.
            Assert.Equal(new[] { "id", "city" }, new[] { dt.Columns[0].ColumnName, dt.Columns[1].ColumnName });
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("Oslo, NO", dt.Rows[0]["city"]);
            Assert.Equal("Rome", dt.Rows[1]["city"]);
            // Overwriting the source checks that readCSVinDT left no handle open on it, since an
            // open handle would make this write fail.
            File.WriteAllText(file, "closed");
        }

        [Fact]
        public void WritesQuotedValuesAndAppends()
        {
            string file = Path.Combine(dir, "out.csv");

            // Only values holding a comma or a quote are wrapped in quotes, with inner quotes
            // doubled; the second call appends.
            SoltazoCSVIF.writeArrayToCSV(file, new[] { "plain", "a,b", "say \"hi\"" }, false);
            SoltazoCSVIF.writeArrayToCSV(file, new[] { "second" }, true);

            Assert.Equal(new[] { "plain,\"a,b\",\"say \"\"hi\"\"\"", "second" }, File.ReadAllLines(file));
        }

        [Fact]
        public void WritesEmptyValuesAsOneFieldEach()
        {
            string file = Path.Combine(dir, "out.csv");

            SoltazoCSVIF.writeArrayToCSV(file, new[] { "a", "" }, false);
            SoltazoCSVIF.writeArrayToCSV(file, new[] { "", "b" }, true);
            // A null value is written like an empty one, so the expected line is "x,,z".
            SoltazoCSVIF.writeArrayToCSV(file, new[] { "x", null, "z" }, true, Constants.DBG_NOBUG, "");

            Assert.Equal(new[] { "a,", ",b", "x,,z" }, File.ReadAllLines(file));
            // A trailing comma reads back as a final empty field, giving two fields.
            Assert.Equal(new[] { "a", "" }, Fields("a,"));
        }

        [Fact]
        public void ConvertsCsvToText()
        {
            string source = Write("in.csv", "a,\"b,c\"\n1,2\n");
            string log = Path.Combine(dir, "debug.log");

            Assert.Equal(Constants.ACTIONSUCCESS, SoltazoCSVIF.convertCSVtoText(source, Path.Combine(dir, "out.txt")));
            // Every field is followed by a tab, the last one too, and the CSV quotes are dropped:
            // "a,\"b,c\"" becomes "a\tb,c\t".
            Assert.Equal(new[] { "a\tb,c\t", "1\t2\t" }, File.ReadAllLines(Path.Combine(dir, "out.txt")));
            Assert.Equal(Constants.FILENOTFOUND, SoltazoCSVIF.convertCSVtoText(Path.Combine(dir, "none.csv"), Path.Combine(dir, "out.txt")));

            // The folder "sub" does not exist yet, so the conversion must create it; with
            // DBG_MAJOR the log file must also record the end of the conversion.
            Assert.Equal(Constants.ACTIONSUCCESS, SoltazoCSVIF.convertCSVtoText(source, Path.Combine(dir, "sub", "out2.txt"), Constants.DBG_MAJOR, log));
            Assert.Contains(":: End of ConvertCSVToText", File.ReadAllText(log));
            Assert.Equal(2, File.ReadAllLines(Path.Combine(dir, "sub", "out2.txt")).Length);
        }

        [Fact]
        public void ConvertCsvToTextIntoAFolderFails()
        {
            string source = Write("in.csv", "a,b\n");
            Directory.CreateDirectory(Path.Combine(dir, "folder"));

            // A destination that is a folder is expected to give ACTIONFAILED, not an exception.
            Assert.Equal(Constants.ACTIONFAILED, SoltazoCSVIF.convertCSVtoText(source, Path.Combine(dir, "folder")));
        }

        [Fact]
        public void ConvertsTextToCsv()
        {
            string source = Write("in.txt", "a\tb,c\n\n1\t2\n");
            string destination = Write("out.csv", "old row\n");

            // The blank line is expected to be dropped and the old row replaced rather than
            // appended to, with "b,c" quoted.
            SoltazoCSVIF.convertTexttoCSV(source, destination);

            Assert.Equal(new[] { "a,\"b,c\"", "1,2" }, File.ReadAllLines(destination));
        }
    }
}
