/*
 * Reads and writes comma-separated files with quoted fields, doubled quotes and quoted line
 * breaks, and converts them to and from tab-separated text. readNextLine does the parsing: it
 * masks special characters, takes fields off the front of the line (reading further lines while a
 * quoted field is open) and returns them joined by "~". readNextLineInArray splits that string,
 * readCSVinDT loads it into a DataTable and convertCSVtoText writes it out with tabs.
 * writeArrayToCSV quotes one row at a time, and convertTexttoCSV feeds it each tab-separated line.
 * All state is static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Data.Odbc;

namespace VelmeDor
{
    public class SoltazoCSVIF
    {
        public static int FRvalue;
        /// <summary>
        /// Shared reader set by fileopen; it holds one file at a time, and the caller passes it to
        /// the read methods and closes it.
        /// </summary>
        public static StreamReader filehndl;
        /// <summary>
        /// Raw first line stored by readHeader, not split into fields.
        /// </summary>
        public static string fileHeader;
        /// <summary>
        /// Joins folder and name with a backslash and opens the file as text; a missing file throws
        /// from File.OpenText rather than returning FILENOTFOUND, so ACTIONSUCCESS is the only
        /// value returned.
        /// </summary>
        public static int fileopen(string filepath, string filename)
        {
            filehndl = File.OpenText(filepath + "\\" + filename);
            return Constants.ACTIONSUCCESS;
        }

        public static StreamWriter fileWriteHndl;
        /// <summary>
        /// An existing file is appended to and a missing one created; the writer stays open in
        /// fileWriteHndl for the caller to use and close.
        /// </summary>
        public static int fileOpenToWrite(string filepath, string filename)
        {
            if (File.Exists(filepath + "\\" + filename))
            {
                fileWriteHndl = File.AppendText(filepath + "\\" + filename);
            }
            else
            {
                fileWriteHndl = File.CreateText(filepath + "\\" + filename);
            }
            return Constants.ACTIONSUCCESS;
        }

        /// <summary>
        /// Reads one raw line without CSV parsing, so a header with quoted commas or line breaks
        /// comes back as it is; null at end of stream. The reader moves past the line, so later
        /// readNextLine calls start on the records.
        /// </summary>
        public static string readHeader(StreamReader ftt)
        {
            fileHeader = ftt.ReadLine();
            return fileHeader;
        }

        /// <summary>
        /// Reads and stores the line the same way as the one-argument overload.
        /// </summary>
        public static string readHeader(StreamReader ftt, int debugLevel, string debugFile)
        {
            fileHeader = ftt.ReadLine();
            return fileHeader;

        }

        /// <summary>
        /// Parses one CSV record, which may span several physical lines, into a string with fields
        /// separated by "~"; null only when the reader is already at end of stream. Surrounding
        /// quotes are removed, doubled quotes become one, and a literal "~" stays masked as
        /// "%^&amp;*" until readNextLineInArray restores it after splitting. Example: a,"x,y",b
        /// gives a~x,y~b.
        /// </summary>
        public static string readNextLine(StreamReader ftt)
        {
            string str = ftt.ReadLine();
            if (str == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();

            // Masking comes first: literal "|" and "^" move to markers because "|" will stand for
            // a doubled quote and "^" for four quotes, and the passes at the end undo them.
            str = str.Replace("|", "@@##$$%%");             // Replacing | with a special characters
            // A literal "~" is hidden because "~" becomes the field separator in the returned
            // string. Its marker holds a "^", so it is hidden before "^" is moved out of the way.
            str = str.Replace("~", "%^&*");
            str = str.Replace("^", "##$$%%@@");
            // Four quotes are replaced before pairs; done the other way round, """" would turn
            // into two "|" and the four-quote case would be lost.
            str = str.Replace("\"\"\"\"", "^");             // 4 " in my string to show full details

            // Pairs are taken left to right, so three quotes become "|" followed by one quote;
            // after this only single quote characters are left.
            str = str.Replace("\"\"", "|");

            // Any exception ends parsing; the catch logs it and the fields gathered so far are
            // still unmasked and returned.
            try
            {
                // Each pass removes one field from the front of str and appends it to sb followed
                // by ","; the last field is appended bare and ends the loop with break.
                while (true)
                {

                    // Record whether the field began with a doubled quote, now "|", or with four
                    // quotes, now "^"; both change how much of a quoted field is cut off below.
                    bool startsWithQuotesPipe = false;
                    bool startsWithQuotesCaret = false;
     

                    // Only one leading marker is removed: in a,"",b the empty quoted field reaches
                    // here as "|,b", leaves ",b" and is handled as an empty field by the plain
                    // branch.
                    if (str.StartsWith("|"))
                    {
                        str = str.Remove(0, 1);
                        startsWithQuotesPipe = true;
                    }
                    else if (str.StartsWith("^"))
                    {
                        str = str.Remove(0, 1);
                        startsWithQuotesCaret = true;
                    }
                    if (str.StartsWith("\""))
                    {

                        // A quoted field is still open while no quote-comma follows and the text
                        // does not end in a quote, or while str is only the opening quote. Each
                        // extra line is joined with "\n", so "ab at the end of one line and cd",x
                        // on the next give the field ab, line feed, cd.
                        while (((str.IndexOf("\",") < 0) && (str[str.Length - 1] != '"')) || (str.Length == 1))
                        {
                            // Continuation lines get the same five replacements as the first line,
                            // in the same order; the two lists must stay in step or the markers
                            // will not match at the end.
                            string newStr = ftt.ReadLine();
                            newStr = newStr.Replace("|", "@@##$$%%");             // Replacing | with a special characters
                            newStr = newStr.Replace("~", "%^&*");
                            newStr = newStr.Replace("^", "##$$%%@@");
                            newStr = newStr.Replace("\"\"\"\"", "^");             // 4 " in my string to show full details
                            newStr = newStr.Replace("\"\"", "|");
                            // When either piece is a single character the two are joined with no
                            // line feed between them.
                            if (str.Length == 1 || newStr.Length == 1)
                            {
                                str = str + newStr;
                            }
                            else
                            {
                                str = str + "\n" + newStr;
                            }
                        }
                    

                        // The first quote-comma closes the field; indexcalc is the position of its
                        // quote.
                        int indexcalc = str.IndexOf("\",");
                        if (indexcalc > 0)
                        {
                            string indexQuotes = "";
                            // With the pipe flag the opening quote went into the "|" pair, so
                            // index 0 is a literal quote and is kept: """abc",x reaches here as
                            // "abc",x and yields "abc.
                            if (startsWithQuotesPipe)
                            {
                                indexQuotes = str.Substring(0, indexcalc);
                            }
                            else 
                            {
                                // Otherwise index 0 is the opening quote and is skipped.
                                indexQuotes = str.Substring(1, indexcalc - 1);
                            }

                            // A field that began with four quotes gets its "^" back, which the
                            // final passes turn into two quote characters.
                            if (startsWithQuotesCaret)
                            {
                                indexQuotes = "^" + indexQuotes;
                            }

                            if (debug)
                            {
                                MessageBox.Show("Quote endQ = " + indexcalc + "sub = " + indexQuotes);
                            }
                            // Commas inside quoted text are hidden as "@&*%" so the comma-to-"~"
                            // pass at the end touches only separators.
                            indexQuotes = indexQuotes.Replace(",", "@&*%");
                            sb.Append(indexQuotes + ",");
                        }
                        else
                        {
                            // Here indexcalc is 0 or -1. A comma at index 1 means str begins with
                            // quote-comma (indexcalc 0), as """,x leaves it once the pipe is
                            // removed; otherwise the field runs to the quote that ends the record.
                            if (str.IndexOf(",") == 1)
                            {
                                // The quote is dropped and quote-comma searched again; if none
                                // follows, all of the rest but its last character is the final
                                // field.
                                str = str.Substring(1);
                                indexcalc = str.IndexOf("\",");
                                if (indexcalc > 0)
                                {
                                    string indexQuotes = str.Substring(0, indexcalc);
                                    indexQuotes = indexQuotes.Replace(",", "@&*%");
                                    sb.Append(indexQuotes + ",");
                                }
                                else
                                {
                                    string indexQuotes = str.Substring(0, str.Length - 1);
                                    indexQuotes = indexQuotes.Replace(",", "@&*%");
                                    sb.Append(indexQuotes);
                                    break;
                                }
                            }
                            else
                            {
                                // Last field of the record: with the pipe flag only the closing
                                // quote is cut, otherwise both quotes, so "z" at the end of a line
                                // yields z.
                                string indexQuotes = "";
                                if (startsWithQuotesPipe)
                                {
                                    indexQuotes = str.Substring(0, str.Length - 1);
                                }
                                else 
                                {
                                    indexQuotes = str.Substring(1, str.Length - 2);
                                }

                                if (startsWithQuotesCaret)
                                {
                                    indexQuotes = "^" + indexQuotes;
                                }

                                if (debug)
                                {
                                    MessageBox.Show("Last column - length =" + str.Length + " quotes sub = " + indexQuotes);
                                }
                                indexQuotes = indexQuotes.Replace(",", "@&*%");
                                sb.Append(indexQuotes);
                                break;
                            }
                        }
                        // Skips the closing quote and the comma; in the comma-at-1 branch
                        // indexcalc was recomputed on the shortened str, so the skip is measured
                        // from the right place.
                        str = str.Substring(indexcalc + 2);
                    }

                    else
                    {
                        // An unquoted field runs to the next comma, and a "|" left at either edge
                        // from a doubled quote is dropped rather than turned into a quote.
                        int endQ = str.IndexOf(",");
                        if (endQ > 0)
                        {
                            string sub = str.Substring(0, endQ);
                            if (sub.StartsWith("|"))
                            {
                                sub = sub.Remove(0, 1);
                            }
                            if (sub.EndsWith("|"))
                            {
                                sub = sub.Remove(sub.Length - 1, 1);
                            }
                            sb.Append(sub + ",");
                            if (debug)
                            {
                                MessageBox.Show("plain endQ = " + endQ + "sub = " + sub);
                            }
                        }
                        else
                        {
                            // endQ is 0 or -1 here: at 0 the field is empty and only a separator
                            // is added; at -1 the rest of str is the final field. A trailing
                            // comma, as in "a,", leaves str empty and so gives a final empty
                            // field.
                            string sub = "";

                            if (str.StartsWith(","))
                            {
                                sb.Append(sub + ",");
                            }
                            else
                            {
                                sub = str;
                                if (sub.StartsWith("|"))
                                {
                                    sub = sub.Remove(0, 1);
                                }
                                if (sub.EndsWith("|"))
                                {
                                    sub = sub.Remove(sub.Length - 1, 1);
                                }
                                if (debug) MessageBox.Show("Last column - plain sub = " + sub);
                                sb.Append(sub);
                                break;
                            }
                        }
                        // Moves past the comma; only the endQ 0 and positive cases get here, since
                        // -1 has already left the loop.
                        str = str.Substring(endQ + 1);
                        if (debug) MessageBox.Show("nextline = " + str);
                    }
                }

            }
            catch (Exception e)
            {
                // The message is appended to SoltazoERRLog.txt in the startup folder and nothing
                // is rethrown.
                string errorLogFile = Application.StartupPath + @"\SoltazoERRLog.txt";
                StreamWriter errSW = new StreamWriter(errorLogFile, true);
                string errLine = "SoltazoFilIF Readline" + e.Message;
                errSW.WriteLine(errLine);
                errSW.Close();
            }

            if (debug) MessageBox.Show("ProcessedStr = " + sb);

            // Only the separators appended above are still commas, so each becomes "~".
            sb = sb.Replace(",", "~");

            // Each marker is restored after the character it could be confused with: content
            // commas, then "|" to a quote before "@@##$$%%" to "|", then "^" to two quotes before
            // "##$$%%@@" to "^". The tilde marker, whose "^" was masked too, comes back as "%^&*"
            // in the last step.
            sb = sb.Replace("@&*%", ",");
            // Example: "say ""hi""",z is held as say |hi|,z and by this step reads say "hi"~z.
            sb = sb.Replace("|", "\"");
            sb = sb.Replace("@@##$$%%", "|");
            sb = sb.Replace("^", "\"\"");
            sb = sb.Replace("##$$%%@@", "^");

           
            if (debug) MessageBox.Show("prcessed = " + sb);

            return sb.ToString();
        }

        /// <summary>
        /// Runs the same parsing steps as the one-argument readNextLine and returns the same
        /// "~"-joined string.
        /// </summary>
        public static string readNextLine(StreamReader ftt, int debugLevel, string debugFile)
        {
            string str = ftt.ReadLine();
            if (str == null)
            {
                return null;
            }
            
            StringBuilder sb = new StringBuilder();

            
            

            str = str.Replace("|", "@@##$$%%");             // Replacing | with a special characters
            
            str = str.Replace("~", "%^&*");
            str = str.Replace("^", "##$$%%@@");
            str = str.Replace("\"\"\"\"", "^");             // 4 " in my string to show full details

            str = str.Replace("\"\"", "|");

            try
            {
                while (true)
                {

                    bool startsWithQuotesPipe = false;
                    bool startsWithQuotesCaret = false;

                    if (str.StartsWith("|"))
                    {
                        str = str.Remove(0, 1);
                        startsWithQuotesPipe = true;
                    }
                    else if (str.StartsWith("^"))
                    {
                        str = str.Remove(0, 1);
                        startsWithQuotesCaret = true;
                    }
                    if (str.StartsWith("\""))
                    {

                        while (((str.IndexOf("\",") < 0) && (str[str.Length - 1] != '"')) || (str.Length == 1))
                        {
                            string newStr = ftt.ReadLine();
                            newStr = newStr.Replace("|", "@@##$$%%");             // Replacing | with a special characters
                            newStr = newStr.Replace("~", "%^&*");
                            newStr = newStr.Replace("^", "##$$%%@@");
                            newStr = newStr.Replace("\"\"\"\"", "^");             // 4 " in my string to show full details
                            newStr = newStr.Replace("\"\"", "|");
                            if (str.Length == 1 || newStr.Length == 1)
                            {
                                str = str + newStr;
                            }
                            else
                            {
                                str = str + "\n" + newStr;
                            }
                        }
                       

                        int indexcalc = str.IndexOf("\",");
                        if (indexcalc > 0)
                        {
                            string indexQuotes = "";
                            if (startsWithQuotesPipe)
                            {
                                indexQuotes = str.Substring(0, indexcalc);
                            }
                            else
                            {
                                indexQuotes = str.Substring(1, indexcalc - 1);
                            }

                            if (startsWithQuotesCaret)
                            {
                                indexQuotes = "^" + indexQuotes;
                            }

                            if (debug)
                            {
                                MessageBox.Show("Quote endQ = " + indexcalc + "sub = " + indexQuotes);
                            }
                            indexQuotes = indexQuotes.Replace(",", "@&*%");
                            sb.Append(indexQuotes + ",");
                        }
                        else
                        {
                            if (str.IndexOf(",") == 1)
                            {
                                str = str.Substring(1);
                                indexcalc = str.IndexOf("\",");
                                if (indexcalc > 0)
                                {
                                    string indexQuotes = str.Substring(0, indexcalc);
                                    indexQuotes = indexQuotes.Replace(",", "@&*%");
                                    sb.Append(indexQuotes + ",");
                                }
                                else
                                {
                                    string indexQuotes = str.Substring(0, str.Length - 1);
                                    indexQuotes = indexQuotes.Replace(",", "@&*%");
                                    sb.Append(indexQuotes);
                                    break;
                                }
                            }
                            else
                            {
                                string indexQuotes = "";
                                if (startsWithQuotesPipe)
                                {
                                    indexQuotes = str.Substring(0, str.Length - 1);
                                }
                                else
                                {
                                    indexQuotes = str.Substring(1, str.Length - 2);
                                }

                                if (startsWithQuotesCaret)
                                {
                                    indexQuotes = "^" + indexQuotes;
                                }

                                if (debug)
                                {
                                    MessageBox.Show("Last column - length =" + str.Length + " quotes sub = " + indexQuotes);
                                }
                                indexQuotes = indexQuotes.Replace(",", "@&*%");
                                sb.Append(indexQuotes);
                                break;
                            }
                        }
                        str = str.Substring(indexcalc + 2);
                    }

                    else
                    {
                        int endQ = str.IndexOf(",");
                        if (endQ > 0)
                        {
                            string sub = str.Substring(0, endQ);
                            if (sub.StartsWith("|"))
                            {
                                sub = sub.Remove(0, 1);
                            }
                            if (sub.EndsWith("|"))
                            {
                                sub = sub.Remove(sub.Length - 1, 1);
                            }
                            
                            sb.Append(sub + ",");
                            if (debug)
                            {
                                MessageBox.Show("plain endQ = " + endQ + "sub = " + sub);
                            }
                        }
                        else
                        {
                            string sub = "";

                            if (str.StartsWith(","))
                            {
                                sb.Append(sub + ",");
                            }
                            else
                            {
                                sub = str;
                                if (sub.StartsWith("|"))
                                {
                                    sub = sub.Remove(0, 1);
                                }
                                if (sub.EndsWith("|"))
                                {
                                    sub = sub.Remove(sub.Length - 1, 1);
                                }
                                if (debug) MessageBox.Show("Last column - plain sub = " + sub);
                                sb.Append(sub);
                                break;
                            }
                        }
                        str = str.Substring(endQ + 1);
                        if (debug) MessageBox.Show("nextline = " + str);
                    }
                }
            }
            
            catch (Exception e)
            {
                string errorLogFile = Application.StartupPath + @"\SoltazoERRLog.txt";
                StreamWriter errSW = new StreamWriter(errorLogFile, true);
                string errLine = "SoltazoFilIF Readline" + e.Message;
                errSW.WriteLine(errLine);
                errSW.Close();

            }

            if (debug) MessageBox.Show("ProcessedStr = " + sb);

            // Same unmasking sequence as the one-argument overload; the two bodies have to change
            // together or they will return different strings for one line.
            sb = sb.Replace(",", "~");
            
            sb = sb.Replace("@&*%", ",");
            sb = sb.Replace("|", "\"");
            sb = sb.Replace("@@##$$%%", "|");
            sb = sb.Replace("^", "\"\"");
            sb = sb.Replace("##$$%%@@", "^");

            
            if (debug) MessageBox.Show("prcessed = " + sb);
            
            return sb.ToString();

            

        }
        public static string osmstr = "";
        /// <summary>
        /// When true, each parsing and row step shows a message box that blocks until dismissed; it
        /// starts false and is shared by all callers.
        /// </summary>
        internal static bool debug = false;
        /// <summary>
        /// Splits the "~"-joined record and only then turns "%^&amp;*" back into "~", so a tilde in
        /// data never splits a field: a,b~c gives a and b~c. Null at end of stream; an empty line
        /// gives one empty field.
        /// </summary>
        public static string[] readNextLineInArray(StreamReader ftt)
        {
            string str;
            string[] retString;
            if ((str = readNextLine(ftt)) == null)
            {
                return null;
            }
            retString = str.Split('~');

            try
            {

                for (int i = 0; i < retString.Length; i++)
                {
                    retString[i] = retString[i].Replace("%^&*", "~");
                }

            }
            catch (Exception e)
            {
                string errorLogFile = Application.StartupPath + @"\SoltazoERRLog.txt";
                StreamWriter errSW = new StreamWriter(errorLogFile, true);
                string errLine = "SoltazoFilIF readNextLineiNArray" + e.Message;
                errSW.WriteLine(errLine);
                errSW.Close();
            }

            return retString;
        }

        /// <summary>
        /// Calls the one-argument readNextLine, then splits and restores tildes just as the
        /// overload above does.
        /// </summary>
        public static string[] readNextLineInArray(StreamReader ftt, int debugLevel, string debugFile)
        {
            string str;
            string[] retString;
            if ((str = readNextLine(ftt)) == null)
            {
                return null;
            }
            retString = str.Split('~');

            try
            {

                for (int i = 0; i < retString.Length; i++)
                {
                    retString[i] = retString[i].Replace("%^&*", "~");
                }

            }
            catch (Exception e)
            {
                string errorLogFile = Application.StartupPath + @"\SoltazoERRLog.txt";
                StreamWriter errSW = new StreamWriter(errorLogFile, true);
                string errLine = "SoltazoFilIF readNextLineiNArray" + e.Message;
                errSW.WriteLine(errLine);
                errSW.Close();
            }

            return retString;
        }
        public static DataTable DT = new DataTable();
        internal static int nextRow = 0;

        public static DataTable readCSVinDT(StreamReader ftt)
        {
            DataTable dt = new DataTable();
            string[] sArr;
            sArr = readNextLineInArray(ftt);

            int size = 0;
            int i2 = 0;
            while (i2 < sArr.Length)
            {
                // Names come straight from the parsed header, so two equal names make Columns.Add
                // throw.
                dt.Columns.Add(sArr[i2]);
                size++;
                i2++;
            }
            
            string[] getStrArr;
            
            while ((getStrArr = readNextLineInArray(ftt)) != null)
            {
                int le = getStrArr.Length;
                if (size < getStrArr.Length)
                    le = size;
                
                // A fresh array of header width, so every row passed to Rows.Add has exactly one
                // value per column.
                string[] strArr = new string[size];
                for (int i1 = 0; i1 < le; i1++)
                {
                    strArr[i1] = getStrArr[i1];
                    if (debug)
                    {
                        MessageBox.Show("getStr[=" + i1 + "]" + getStrArr[i1]);
                    }
                }
                dt.Rows.Add(strArr);
            }


            return dt;
        }

        /// <summary>
        /// Opens the file itself and closes it once the rows are read.
        /// </summary>
        public static DataTable readCSVinDT(string inputFile)
        {
            DataTable dt = new DataTable();
            StreamReader ftt= new StreamReader(inputFile);
            string[] sArr;
            sArr = readNextLineInArray(ftt);

            int size = 0;
            int i2 = 0;
            while (i2 < sArr.Length)
            {
                dt.Columns.Add(sArr[i2]);
                size++;
                i2++;
            }

            string[] getStrArr;

            // Loops until readNextLineInArray returns null at end of stream, building rows exactly
            // as the reader overload does.
            while ((getStrArr = readNextLineInArray(ftt)) != null)
            {
                int le = getStrArr.Length;
                if (size < getStrArr.Length)
                    le = size;

                string[] strArr = new string[size];
                for (int i1 = 0; i1 < le; i1++)
                {
                    strArr[i1] = getStrArr[i1];
                    if (debug)
                    {
                        MessageBox.Show("getStr[=" + i1 + "]" + getStrArr[i1]);
                    }
                }
                dt.Rows.Add(strArr);
            }
            ftt.Close();

            return dt;
        }

        /// <summary>
        /// Builds the table the same way as the reader overload and likewise leaves the reader
        /// open.
        /// </summary>
        public static DataTable readCSVinDT(StreamReader ftt, int debugLevel, string debugFile)
        {
            DataTable dt = new DataTable();
            string[] sArr;
            sArr = readNextLineInArray(ftt);

            int size = 0;
            int i2 = 0;
            while (i2 < (sArr.Length)) 
            {
                dt.Columns.Add(sArr[i2]);
                size++;
                i2++;
            }

            string[] getStrArr;
            
            while ((getStrArr = readNextLineInArray(ftt)) != null)
            {
                int le = getStrArr.Length ;
                if (size < getStrArr.Length)
                    le = size;
                
                string[] strArr = new string[size];
                for (int i1 = 0; i1 < le; i1++)
                {
                    strArr[i1] = getStrArr[i1];
                    if (debug) 
                    {
                        MessageBox.Show("getStr[=" + i1 + "]" + getStrArr[i1]);
                    }
                }
                dt.Rows.Add(strArr);
            }
            

            return dt;
        }


        public struct statistics
        {
            public static int numberofRec;
            public static string[] records;
        }

        /// <summary>
        /// Writes one row. An empty or null value is written as nothing but its separator, so
        /// ["a", ""] gives "a," and reads back as two fields.
        /// </summary>
        public static void writeArrayToCSV(string destinationFile, string[] writeString, bool append)
        {
            StringBuilder sb = new StringBuilder();
            // The writer opens before the try, so a path that cannot be opened throws to the
            // caller instead of reaching the message box; append false replaces any existing
            // content.
            StreamWriter writer = new StreamWriter(destinationFile, append);
            if (debug) MessageBox.Show("le = " + writeString.Length);
            {
                try
                {
                    for (int i = 0; i < (writeString.Length); i++)
                    {

                        // No quotes are written for an empty value, so "" and null both read back
                        // as empty fields.
                        if ((writeString[i] == "") || (writeString[i] == null))
                        {
                            if (i < (writeString.Length - 1))
                            {
                                sb.Append(",");
                            }
                        }
                        else
                        {
                            string testString = null;
                            // A value containing a quote has each quote doubled and is wrapped in
                            // quotes, and the doubled form is stored back into the caller's array:
                            // say "hi" is written as "say ""hi""" and that entry becomes say
                            // ""hi"".
                            int quoteTest = writeString[i].IndexOf("\"");
                            if (quoteTest >= 0)
                            {
                                writeString[i] = writeString[i].Replace("\"", "\"\"");
                                testString = "\"" + writeString[i] + "\"";
                            }
                            else if ((writeString[i].IndexOf(',') >= 0) || (writeString[i].IndexOf("\n") >= 0))
                            {
                                testString = "\"" + writeString[i] + "\"";
                            }
                            else
                            {
                                testString = writeString[i];
                            }
                            sb.Append(testString);
                            // The separator goes only between values, so three values give two
                            // commas.
                            if (i < (writeString.Length - 1))
                            {
                                sb.Append(",");
                            }
                        }
                    }

                    // One call writes one line and closes the file, so writing many rows opens the
                    // file again for each row.
                    writer.WriteLine(sb.ToString());
                    writer.Flush();
                    writer.Close();
                }
                catch (Exception e)
                {
                    writer.Close();
                    MessageBox.Show("SoltazoFileRead - F306: " + e.Message);
                }
            }

        }

        /// <summary>
        /// Writes the row exactly as the three-argument overload does.
        /// </summary>
        public static void writeArrayToCSV(string destinationFile, string[] writeString, bool append, int debugLevel, string debugFile)
        {
            StringBuilder sb = new StringBuilder();
            StreamWriter writer = new StreamWriter(destinationFile, append);
            if (debug) MessageBox.Show("le = " + writeString.Length);
            {
                try
                {
                    for (int i = 0; i < (writeString.Length); i++)
                    {

                        if ((writeString[i] == "") || (writeString[i] == null))
                        {
                            if (i < (writeString.Length - 1))
                            {
                                sb.Append(",");
                            }
                        }
                        else
                        {
                            string testString = null;
                            int quoteTest = writeString[i].IndexOf("\"");
                            if (quoteTest >= 0)
                            {
                                writeString[i] = writeString[i].Replace("\"", "\"\"");
                                testString = "\"" + writeString[i] + "\"";
                            }
                            else if ((writeString[i].IndexOf(',') >= 0) || (writeString[i].IndexOf("\n") >= 0))
                            {
                                testString = "\"" + writeString[i] + "\"";
                            }
                            else
                            {
                                testString = writeString[i];
                            }
                            sb.Append(testString);
                            if (i < (writeString.Length - 1))
                            {
                                sb.Append(",");
                            }
                        }
                    }

                    writer.WriteLine(sb.ToString());
                    writer.Flush();
                    writer.Close();
                }
                catch (Exception e)
                {
                    writer.Close();
                    MessageBox.Show("SoltazoFileRead - F306: " + e.Message);
                }
            }

        }


        /// <summary>
        /// Rewrites a CSV file as tab-separated text, one output line per parsed record, each field
        /// followed by a tab, so the record a,"x,y" becomes a, tab, x,y, tab. Returns FILENOTFOUND
        /// when the source is missing, ACTIONFAILED on any exception and ACTIONSUCCESS otherwise.
        /// </summary>
        public static int convertCSVtoText(string sourceFile, string destinationFile)
        {
            string destDir = Path.GetDirectoryName(destinationFile);
            string sourceFilename = Path.GetFileName(sourceFile);


            // The source is read through a copy made with SoltazoFileCopy at this path, Osmtemp
            // plus the source file name in the destination folder, rather than from its own path.
            string tempFile = destDir + "\\Osmtemp" + sourceFilename;
            StreamReader reader = null;
            StreamWriter writer = null;

            try
            {

                // The folder is created first because both the copy and the output are written
                // into it.
                if (!Directory.Exists(destDir))
                {
                    Directory.CreateDirectory(destDir);
                }
                if (File.Exists(sourceFile))
                {
                    SoltazoFileRW.SoltazoFileDelete(tempFile, false);
                    SoltazoFileRW.SoltazoFileCopy(sourceFile, tempFile, true);
                }
                else
                {
                    return Constants.FILENOTFOUND;
                }
                // If the first SoltazoFileDelete call does not report ACTIONSUCCESS it is tried
                // once more; that result is not checked, and the StreamWriter below truncates an
                // existing file in any case.
                if (File.Exists(destinationFile))
                {
                    int retVal = SoltazoFileRW.SoltazoFileDelete(destinationFile, false);
                    if (retVal != Constants.ACTIONSUCCESS)
                    {
                        SoltazoFileRW.SoltazoFileDelete(destinationFile, false);
                    }
                }
                reader = new StreamReader(tempFile);
                writer = new StreamWriter(destinationFile);

                string[] str;

                // Records that span several source lines come back as one array, but line feeds
                // inside quoted fields are written as they are.
                while ((str = readNextLineInArray(reader)) != null)
                {
                    string temp = "";
                    for (int i = 0; i < str.Length; i++)
                    {
                        temp = temp + str[i] + "\t";
                    }
                    writer.WriteLine(temp);
                }

                // Both streams are closed before the temporary path goes to SoltazoFileDelete,
                // since an open file cannot be removed on Windows.
                writer.Close();
                reader.DiscardBufferedData();
                reader.Close();
                SoltazoFileRW.SoltazoFileDelete(tempFile, false);
                return Constants.ACTIONSUCCESS;
            }
            catch (Exception)
            {
                if (writer != null) writer.Close();
                if (reader != null) reader.Close();
                return Constants.ACTIONFAILED;
            }
        }

        /// <summary>
        /// Same conversion, collecting a trace in logSB that grows with debugLevel: 1 adds the call
        /// arguments, 2 adds start and end markers, 3 adds the path step and each record's field
        /// count.
        /// </summary>
        public static int convertCSVtoText(string sourceFile, string destinationFile, int debugLevel, string debugFile)
        {
            StringBuilder logSB = new StringBuilder();
            // Levels are compared with >=, so each level includes the lines of all lower ones.
            if (debugLevel >= Constants.DBG_EXCEPTIONS)
            {
                logSB.Append("convertCSVtoText:: " + sourceFile + " , " + destinationFile + " , " + debugLevel + " , " + debugFile);
            }
            StreamReader reader = null;
            StreamWriter writer = null;
            try
            {


                string destDir = Path.GetDirectoryName(destinationFile);
                string sourceFilename = Path.GetFileName(sourceFile);


                string tempFile = destDir + "\\Osmtemp" + sourceFilename;
                if (debugLevel >= Constants.DBG_CRITICAL)
                    logSB.Append(":: File paths derived \\r\n");
                if (!Directory.Exists(destDir))
                {
                    Directory.CreateDirectory(destDir);
                }
                if (File.Exists(sourceFile))
                {
                    SoltazoFileRW.SoltazoFileDelete(tempFile, false);
                    SoltazoFileRW.SoltazoFileCopy(sourceFile, tempFile, true);
                }
                else
                {
                    // Returning here skips all log writing, so a missing source leaves no trace at
                    // any level.
                    return Constants.FILENOTFOUND;
                }
                if (File.Exists(destinationFile))
                {
                    int retVal = SoltazoFileRW.SoltazoFileDelete(destinationFile, false);
                    if (retVal != Constants.ACTIONSUCCESS)
                    {
                        SoltazoFileRW.SoltazoFileDelete(destinationFile, false);
                    }
                }
                reader = new StreamReader(tempFile);
                writer = new StreamWriter(destinationFile);

                if (debugLevel >= Constants.DBG_MAJOR)
                    logSB.Append(":: Before reading the records \r\n");
                string[] str;

                while ((str = readNextLineInArray(reader, debugLevel, debugFile)) != null)
                {
                    string temp = "";
                    if (debugLevel >= Constants.DBG_CRITICAL)
                        logSB.Append(":: Line Read Length = " + str.Length + "\r\n");
                    for (int i = 0; i < str.Length; i++)
                    {
                        temp = temp + str[i] + "\t";
                    }
                    writer.WriteLine(temp);
                }

                writer.Close();
                reader.DiscardBufferedData();
                reader.Close();
                SoltazoFileRW.SoltazoFileDelete(tempFile, false);
                // The trace is written only at DBG_MAJOR or above, so at DBG_EXCEPTIONS a
                // successful run builds the argument line but never writes it.
                if (debugLevel >= Constants.DBG_MAJOR)
                {
                    logSB.Append(":: End of ConvertCSVToText ");
                    SoltazoFileRW.SoltazoWriteToStream(debugFile, logSB.ToString(), true);
                }
                return Constants.ACTIONSUCCESS;
            }
            catch (Exception e)
            {
                if (writer != null) writer.Close();
                if (reader != null) reader.Close();
                // The exception message, after EXP_MSG, goes to debugFile when debugLevel is at
                // least DBG_EXCEPTIONS and to fileIFLog otherwise, so a failure is recorded at
                // every level.
                logSB.Append(Constants.EXP_MSG + "convertCSVtoText" + e.Message);
                if (debugLevel >= Constants.DBG_EXCEPTIONS)
                {
                    SoltazoFileRW.SoltazoWriteToStream(debugFile, logSB.ToString(), true, true);
                }
                else 
                {
                    SoltazoFileRW.SoltazoWriteToStream(Constants.fileIFLog, logSB.ToString(), true);
                }
                
                return Constants.ACTIONFAILED;
            }
        }

        /// <summary>
        /// Turns each non-empty tab-separated line into one CSV row through writeArrayToCSV; a line
        /// ending in a tab gives a trailing empty field, so a, tab, b, tab becomes a,b,.
        /// </summary>
        public static void convertTexttoCSV(string sourceFile, string destinationFile)
        {
            // The reader opens before the try, so a missing source throws to the caller.
            StreamReader reader = new StreamReader(sourceFile);

            try
            {
                string destDir = Path.GetDirectoryName(destinationFile);
                if (!Directory.Exists(destDir))
                {
                    Directory.CreateDirectory(destDir);
                }
                // Called before the loop because every row below is written with append set to
                // true.
                SoltazoFileRW.SoltazoFileDelete(destinationFile);

                string str;
                string[] strArr;

                while ((str = reader.ReadLine()) != null)
                {
                    // Empty lines produce no CSV row.
                    if (str != "")
                    {
                        strArr = str.Split('\t');
                        writeArrayToCSV(destinationFile, strArr, true);
                    }
                }
                reader.Close();
            }
            catch (Exception e)
            {
                reader.Close();
                MessageBox.Show("ConvertTextToCSV C379: " + e.Message);
            }
        }


        /// <summary>
        /// Same conversion; on failure the message goes to debugFile when debugLevel is above
        /// DBG_NOBUG and to fileIFLog otherwise, instead of a message box.
        /// </summary>
        public static void convertTexttoCSV(string sourceFile, string destinationFile, int debugLevel, string debugFile)
        {
            StreamReader reader = new StreamReader(sourceFile);

            try
            {
                string destDir = Path.GetDirectoryName(destinationFile);
                if (!Directory.Exists(destDir))
                {
                    Directory.CreateDirectory(destDir);
                }
                SoltazoFileRW.SoltazoFileDelete(destinationFile);

                string str;
                string[] strArr;

                while ((str = reader.ReadLine()) != null)
                {
                    if (str != "")
                    {
                        strArr = str.Split('\t');
                        writeArrayToCSV(destinationFile, strArr, true, debugLevel, debugFile);
                    }
                }
                reader.Close();
            }
            catch (Exception e)
            {
                reader.Close();
                if (debugLevel > Constants.DBG_NOBUG)
                {
                    SoltazoFileRW.SoltazoWriteToStream(debugFile, e.Message, true, true);
                }
                else 
                {
                    SoltazoFileRW.SoltazoWriteToStream(Constants.fileIFLog, e.Message, true);
                }
                
            }
        }
    }
}
