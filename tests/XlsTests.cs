/*
 * Checks OsmxlsIF's conversions between tab-separated text, .xls and CSV, each test in its own
 * temporary folder that is removed with its contents afterwards. Success is expected as the return
 * value 1, and a missing source as Constants.FILENOTFOUND.
 */
using System;
using System.IO;
using VelmeDor;
using Xunit;

namespace VelmeDor.Tests
{
    public class XlsTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "VelmeDorTests" + Guid.NewGuid().ToString("N"));

        public XlsTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RoundTripsASheetThroughXls()
        {
            string text = Path.Combine(dir, "in.txt");
            string xls = Path.Combine(dir, "book.xls");
            File.WriteAllText(text, "name\tcity\nAnn\tOslo, NO\n");

            Assert.Equal(1, OsmxlsIF.convertTexttoXLS(text, xls));
            Assert.Equal(1, OsmxlsIF.convertXLStoText(xls, Path.Combine(dir, "out.txt")));
            Assert.Equal(1, OsmxlsIF.convertXLStoCSV(xls, Path.Combine(dir, "out.csv")));

            // The comma in "Oslo, NO" stays bare in the text output but is quoted in the CSV
            // output below.
            Assert.Equal(new[] { "name\tcity", "Ann\tOslo, NO" }, File.ReadAllLines(Path.Combine(dir, "out.txt")));
            Assert.Equal(new[] { "name,city", "Ann,\"Oslo, NO\"" }, File.ReadAllLines(Path.Combine(dir, "out.csv")));
            // No file named Osmtempbook.xls may be left beside the workbook after the conversions.
            Assert.False(File.Exists(Path.Combine(dir, "Osmtempbook.xls")));
        }

        [Fact]
        public void ConvertsXlsIntoANewFolder()
        {
            string xls = Path.Combine(dir, "book.xls");
            File.WriteAllText(Path.Combine(dir, "in.txt"), "a\tb\n");
            OsmxlsIF.convertTexttoXLS(Path.Combine(dir, "in.txt"), xls);

            // The folders new1 and new2 do not exist beforehand, so each conversion must create
            // its destination folder; TrimEnd drops the final line break before comparing.
            Assert.Equal(1, OsmxlsIF.convertXLStoText(xls, Path.Combine(dir, "new1", "out.txt")));
            Assert.Equal(1, OsmxlsIF.convertXLStoCSV(xls, Path.Combine(dir, "new2", "out.csv")));
            Assert.Equal("a\tb", File.ReadAllText(Path.Combine(dir, "new1", "out.txt")).TrimEnd());
            Assert.Equal("a,b", File.ReadAllText(Path.Combine(dir, "new2", "out.csv")).TrimEnd());
        }

        [Fact]
        public void MissingSourceAnswersFileNotFound()
        {
            string missing = Path.Combine(dir, "none.xls");

            // Every entry point is checked against the same missing source file.
            Assert.Equal(Constants.FILENOTFOUND, OsmxlsIF.convertTexttoXLS(missing, Path.Combine(dir, "a.xls")));
            Assert.Equal(Constants.FILENOTFOUND, OsmxlsIF.convertXLStoText(missing, Path.Combine(dir, "a.txt")));
            Assert.Equal(Constants.FILENOTFOUND, OsmxlsIF.convertXLStoCSV(missing, Path.Combine(dir, "a.csv")));
        }
    }
}
