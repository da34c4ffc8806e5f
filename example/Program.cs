using System;
using System.Data;
using System.IO;
using VelmeDor;

namespace Example
{
    /// <summary>
    /// Prints the rows of the CSV file named on the command line, then converts it to .txt, to .xls
    /// and back to .csv beside it, printing each return code.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            string source = Path.GetFullPath(args[0]);
            string stem = Path.Combine(Path.GetDirectoryName(source), Path.GetFileNameWithoutExtension(source));

            DataTable dt = SoltazoCSVIF.readCSVinDT(source);
            foreach (DataRow row in dt.Rows)
            {
                Console.WriteLine(string.Join(" | ", row.ItemArray));
            }

            Console.WriteLine("convertCSVtoText: " + SoltazoCSVIF.convertCSVtoText(source, stem + "-out.txt"));
            Console.WriteLine("convertTexttoXLS: " + OsmxlsIF.convertTexttoXLS(stem + "-out.txt", stem + "-out.xls"));
            Console.WriteLine("convertXLStoCSV: " + OsmxlsIF.convertXLStoCSV(stem + "-out.xls", stem + "-out.csv"));
        }
    }
}
