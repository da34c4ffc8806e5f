using System;
using System.Windows.Forms;
using System.IO;

namespace VelmeDor
{
    /// <summary>
    /// File helpers shared by the CSV and XLS interfaces. Results are the codes in Constants.
    /// </summary>
    public class SoltazoFileRW
    {
        /// <summary>
        /// ACTIONSUCCESS once the file is gone, also when it was not there. When a file the user
        /// sees (userFile) can't be removed, the user is offered Retry or Cancel; Cancel gives
        /// ACTIONCANCEL. Any other failure gives ACTIONFAILED.
        /// </summary>
        public static int SoltazoFileDelete(string file, bool userFile)
        {
            try
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                return Constants.ACTIONSUCCESS;
            }
            catch (Exception e)
            {
                if (!userFile)
                {
                    return Constants.ACTIONFAILED;
                }
                DialogResult dr = SoltazoMessageBox("IdeaList", "The file " + file + " can't be removed: " + e.Message +
                    "\r\nPlease close the file and click Retry.", Constants.WARNING_ICON);
                if (dr == DialogResult.Retry)
                {
                    return SoltazoFileDelete(file, userFile);
                }
                return Constants.ACTIONCANCEL;
            }
        }

        public static int SoltazoFileDelete(string file)
        {
            return SoltazoFileDelete(file, false);
        }

        public static void SoltazoFileCopy(string source, string destination, bool overwrite)
        {
            File.Copy(source, destination, overwrite);
        }

        /// <summary>
        /// Writes the text as one line to the log file, after what it holds when append is set.
        /// </summary>
        public static void SoltazoWriteToStream(string file, string text, bool append)
        {
            StreamWriter sw = new StreamWriter(file, append);
            sw.WriteLine(text);
            sw.Close();
        }

        /// <summary>
        /// Same, with the date and time before the text when timeStamp is set, as for exception
        /// records.
        /// </summary>
        public static void SoltazoWriteToStream(string file, string text, bool append, bool timeStamp)
        {
            SoltazoWriteToStream(file, (timeStamp ? DateTime.Now + " " : "") + text, append);
        }

        /// <summary>
        /// Shows a message box with the icon for the type code (ERROR_ICON ... EXCLAMATION_ICON). A
        /// warning offers Retry and Cancel; the others offer OK.
        /// </summary>
        public static DialogResult SoltazoMessageBox(string title, string text, int type)
        {
            MessageBoxIcon[] icons = { MessageBoxIcon.None, MessageBoxIcon.Error, MessageBoxIcon.Warning,
                MessageBoxIcon.Information, MessageBoxIcon.Question, MessageBoxIcon.Exclamation };
            MessageBoxButtons buttons = type == Constants.WARNING_ICON ? MessageBoxButtons.RetryCancel : MessageBoxButtons.OK;
            return MessageBox.Show(text, title, buttons, type >= 0 && type < icons.Length ? icons[type] : MessageBoxIcon.None);
        }
    }
}
