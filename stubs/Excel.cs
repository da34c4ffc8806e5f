// A stand-in for Excel's interop assembly: Excel and COM cannot run here, so these few types do the
// work that VelmeDor asks of Excel by handing it on to NPOI. Only what OsmxlsIF calls is here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Visible is a plain property in this stub and setting it changes nothing, while in Excel it
    /// shows or hides the application window.
    /// </summary>
    public enum XlWBATemplate { xlWBATWorksheet = -4167 }
    public enum XlPlatform { xlWindows = 2 }
    public enum XlFileFormat { xlTextWindows = 20, xlCSVWindows = 23, xlWorkbookNormal = -4143 }
    public enum XlSaveAsAccessMode { xlExclusive = 3 }
    public enum XlSaveConflictResolution { xlLocalSessionChanges = 2 }

    public class Application
    {
        public bool Visible { get; set; }
        public bool AlertBeforeOverwriting { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();

        /// <summary>
        /// This stub's Quit has an empty body, so nothing is shut down or released; Excel's Quit
        /// closes the Excel application.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class Workbooks
    {
        /// <summary>
        /// This stub ignores the template argument and starts the workbook with no rows, while
        /// Excel's Add builds a new workbook from the template, a single worksheet for
        /// xlWBATWorksheet.
        /// </summary>
        public Workbook Add(object template)
        {
            return new Workbook(new List<string[]>());
        }

        /// <summary>
        /// Reads the first sheet of an .xls or .xlsx workbook, or, when the file is not a workbook,
        /// its lines as tab-separated text. The other arguments only steer Excel's own dialogs.
        /// </summary>
        public Workbook Open(string fileName, object updateLinks, object readOnly, object format, object password,
            object writeResPassword, object ignoreReadOnlyRecommended, object origin, object delimiter, object editable,
            object notify, object converter, object addToMru, object local, object corruptLoad)
        {
            List<string[]> rows = new List<string[]>();
            byte[] data = File.ReadAllBytes(fileName);
            IWorkbook book;
            try
            {
                book = WorkbookFactory.Create(new MemoryStream(data));
            }
            catch (Exception)
            {
                foreach (string line in File.ReadAllLines(fileName))
                {
                    rows.Add(line.Split('\t'));
                }
                return new Workbook(rows);
            }
            ISheet sheet = book.GetSheetAt(0);
            DataFormatter formatter = new DataFormatter();
            for (int r = 0; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                string[] values = new string[row == null ? 0 : Math.Max((int)row.LastCellNum, 0)];
                for (int c = 0; c < values.Length; c++)
                {
                    values[c] = formatter.FormatCellValue(row.GetCell(c));
                }
                rows.Add(values);
            }
            return new Workbook(rows);
        }
    }

    public class Workbook
    {
        private readonly List<string[]> rows;

        internal Workbook(List<string[]> rows)
        {
            this.rows = rows;
        }

        /// <summary>
        /// Writes the sheet as tab-separated text, comma-separated text or an .xls workbook. A
        /// destination that can't be written throws.
        /// </summary>
        public void SaveAs(object fileName, object fileFormat, object password, object writeResPassword,
            object readOnlyRecommended, object createBackup, XlSaveAsAccessMode accessMode, object conflictResolution,
            object addToMru, object textCodepage, object textVisualLayout, object local)
        {
            string file = (string)fileName;
            switch ((XlFileFormat)fileFormat)
            {
                case XlFileFormat.xlTextWindows:
                    WriteText(file, '\t');
                    break;
                case XlFileFormat.xlCSVWindows:
                    WriteText(file, ',');
                    break;
                default:
                    HSSFWorkbook book = new HSSFWorkbook();
                    ISheet sheet = book.CreateSheet("Sheet1");
                    for (int r = 0; r < rows.Count; r++)
                    {
                        IRow row = sheet.CreateRow(r);
                        for (int c = 0; c < rows[r].Length; c++)
                        {
                            row.CreateCell(c).SetCellValue(rows[r][c]);
                        }
                    }
                    using (FileStream stream = new FileStream(file, FileMode.Create, FileAccess.Write))
                    {
                        book.Write(stream);
                    }
                    break;
            }
        }

        public void Close(object saveChanges, object fileName, object routeWorkbook)
        {
            if (true.Equals(saveChanges))
            {
                SaveAs(fileName, XlFileFormat.xlWorkbookNormal, null, null, null, null, XlSaveAsAccessMode.xlExclusive,
                    null, null, null, null, null);
            }
        }

        private void WriteText(string file, char separator)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string[] row in rows)
            {
                for (int c = 0; c < row.Length; c++)
                {
                    string value = row[c];
                    if (separator == ',' && value.IndexOfAny(new char[] { ',', '"', '\n', '\r' }) >= 0)
                    {
                        value = "\"" + value.Replace("\"", "\"\"") + "\"";
                    }
                    sb.Append(c > 0 ? separator.ToString() : "").Append(value);
                }
                sb.Append("\r\n");
            }
            File.WriteAllText(file, sb.ToString());
        }
    }
}
