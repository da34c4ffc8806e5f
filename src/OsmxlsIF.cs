using System;
using System.Windows.Forms;
using System.IO;
using Microsoft.Office.Interop.Excel;

namespace VelmeDor
{
	/// <summary>
	/// Each call starts its own hidden Excel instance and quits it on both the success and the
	/// error path.
	/// </summary>
	public class OsmxlsIF
	{
		// retcode, 1 success, 3 file not found, -1 save failed
		public static int convertXLStoText(string sourceFile, string destinationFile)
		{
			// the file is converted to .txt by making a copy in the destination directory
			// and converting the temp file than to .txt file format.
			string fileDirectoryPath = Path.GetDirectoryName(destinationFile);
			string fileName = Path.GetFileName(sourceFile);
			// The temp copy sits in the destination directory, not the source one, so only the
			// destination folder needs write access; the name is "Osmtemp" plus the source file
			// name, e.g. "Osmtemp book.xls".
			string fileSourceTempPath = fileDirectoryPath + @"\Osmtemp" + fileName;

			// Any old tab-delimited output is removed first, so a leftover file from a previous
			// run is never mistaken for new output.
			SoltazoFileRW.SoltazoFileDelete(destinationFile, true);

			Microsoft.Office.Interop.Excel.Application excelApp;
			Workbook workBook = null;
				
			// The folder is created before the copy, so the copy can land in a new destination
			// folder.
			if (!Directory.Exists(fileDirectoryPath))
			{
				// create what doesn't exist
				Directory.CreateDirectory(fileDirectoryPath);
			}

			if (File.Exists(sourceFile))
			{	
				// appending prefix Osmtemp to sourceFile to have uniqueness
				SoltazoFileRW.SoltazoFileDelete(fileSourceTempPath, false);
				SoltazoFileRW.SoltazoFileCopy(sourceFile, fileSourceTempPath, true);
			}
			else
			{
				return Constants.FILENOTFOUND;
			}

			excelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
			excelApp.Visible = false;
			// An empty workbook is added before the real one is opened, so Excel has a book loaded
			// besides the one being saved.
			excelApp.Workbooks.Add(XlWBATemplate.xlWBATWorksheet);

			try
			{
				// The open is inside the try, so Excel is quit also when the copy can't be opened.
				workBook = excelApp.Workbooks.Open(fileSourceTempPath, 0, false, 5, "", "", false, XlPlatform.xlWindows, "", true, false, 0, true, false, false);
				excelApp.AlertBeforeOverwriting = false;
				// 20 - reprents tab delimited
				workBook.SaveAs(destinationFile, XlFileFormat.xlTextWindows, Type.Missing, Type.Missing, false, false, XlSaveAsAccessMode.xlExclusive, XlSaveConflictResolution.xlLocalSessionChanges, false, Type.Missing, Type.Missing, Type.Missing);
				workBook.Close(false, fileSourceTempPath, Type.Missing);
				excelApp.Quit();

			}
			catch (System.Exception ex)
			{
				SoltazoFileRW.SoltazoMessageBox("IdeaList", "I0078 - XTT: file " + destinationFile + " is locked", Constants.ERROR_ICON);
				SoltazoFileRW.SoltazoWriteToStream(Constants.IdeaListLogFile, "SoltazoXLSIF 76: " + ex.Message, true);
				if (workBook != null) workBook.Close(true, fileSourceTempPath, Type.Missing);
				excelApp.Quit();
				return Constants.ACTIONFAILED;
			}
		
			// The temp copy is deleted only on success; the catch path returns before here, so the
			// copy stays until the next run deletes it before copying again.
			SoltazoFileRW.SoltazoFileDelete(fileSourceTempPath, false);
			return Constants.ACTIONSUCCESS;
		}

		// retcode, 1 success, 2 dest file present, 3 file not found
		public static int convertTexttoXLS(string sourceFile, string destinationFile)
		{
			int retcode;
			
			if (!File.Exists(sourceFile))
			{
				return Constants.FILENOTFOUND;
			}
			
			retcode = SoltazoFileRW.SoltazoFileDelete(destinationFile, true);

			// A delete result of 2 or -1 means the old destination could not be removed, and the
			// conversion stops before Excel is started.
			if (retcode == Constants.ACTIONCANCEL || retcode == Constants.ACTIONFAILED)
			{
				return Constants.ACTIONCANCEL;
			}

			Microsoft.Office.Interop.Excel.Application excelApp;
			Workbook workBook = null;
			DialogResult dr;
			
			excelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
			excelApp.Visible = false;
			
			excelApp.Workbooks.Add(XlWBATemplate.xlWBATWorksheet);
			excelApp.AlertBeforeOverwriting = false;

			try
			{
				// The text file is opened read-only, so the source itself is never changed by the
				// save. The open is inside the try, so Excel is quit also when it fails.
				workBook = excelApp.Workbooks.Open(sourceFile, 0, true, 1, "", "", true, XlPlatform.xlWindows, "", true, false, 0, false, false, false);
				workBook.SaveAs(destinationFile, XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, XlSaveAsAccessMode.xlExclusive,
				Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
				workBook.Close(false, sourceFile, Type.Missing);
				excelApp.Quit();
			}
			catch (Exception ex)
			{
				if (workBook != null) workBook.Close(false, sourceFile, Type.Missing);
				excelApp.Quit();
				SoltazoFileRW.SoltazoWriteToStream(Constants.IdeaListLogFile, "SoltazoXLSIF 128: " + ex.Message, true);
				dr = SoltazoFileRW.SoltazoMessageBox("IdeaList", "I00130 - CTX : The file " + destinationFile + 
					" is in use and locked by another application. \r\nPlease close the file and click Retry.", 
					Constants.WARNING_ICON);
								
				// A reply other than Retry or Cancel falls through and returns 1 even though
				// nothing was saved.
				if (dr == DialogResult.Retry) 
				{
					// A retry calls this method again and answers what the retry answered.
					return convertTexttoXLS(sourceFile, destinationFile);
				}
				else if (dr == DialogResult.Cancel) 
				{
					return Constants.ACTIONCANCEL;
				}
			}
	
			return Constants.ACTIONSUCCESS;
		}
				
		/// <summary>
		/// Return codes are the same as for the text conversion: 1 success, 3 file not found, -1
		/// save failed.
		/// </summary>
		public static int convertXLStoCSV(string sourceFile, string destinationFile)
		{
			string fileDirectoryPath = Path.GetDirectoryName(destinationFile);
			string fileName = Path.GetFileName(sourceFile);
			string fileSourceTempPath = fileDirectoryPath + @"\Osmtemp" + fileName;

			SoltazoFileRW.SoltazoFileDelete(destinationFile, true);

			Microsoft.Office.Interop.Excel.Application excelApp;
			Workbook workBook = null;
				
			// The folder is created before the copy, so the copy can land in a new destination
			// folder.
			if (!Directory.Exists(fileDirectoryPath))
			{
				// create what doesn't exist
				Directory.CreateDirectory(fileDirectoryPath);
			}

			if (File.Exists(sourceFile))
			{	
				// appending prefix Osmtemp to sourceFile to have uniqueness
				SoltazoFileRW.SoltazoFileDelete(fileSourceTempPath, false);
				SoltazoFileRW.SoltazoFileCopy(sourceFile, fileSourceTempPath, true);
			}
			else
			{
				return Constants.FILENOTFOUND;
			}

			excelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
			excelApp.Visible = false;
			excelApp.Workbooks.Add(XlWBATemplate.xlWBATWorksheet);

			try
			{
				// The open is inside the try, so Excel is quit also when the copy can't be opened.
				workBook = excelApp.Workbooks.Open(fileSourceTempPath, 0, false, 5, "", "", false, XlPlatform.xlWindows, "", true, false, 0, true, false, false);
				excelApp.AlertBeforeOverwriting = false;
				workBook.SaveAs(destinationFile, XlFileFormat.xlCSVWindows, Type.Missing, Type.Missing, false, false, XlSaveAsAccessMode.xlExclusive, 
					XlSaveConflictResolution.xlLocalSessionChanges, false, Type.Missing, Type.Missing, Type.Missing);
				workBook.Close(false, fileSourceTempPath, Type.Missing);
				excelApp.Quit();

			}
			catch (System.Exception ex)
			{
				SoltazoFileRW.SoltazoMessageBox("IdeaList", "I0078 - XTT: file " + destinationFile + " is locked", Constants.ERROR_ICON);
				SoltazoFileRW.SoltazoWriteToStream(Constants.IdeaListLogFile, "SoltazoXLSIF 76: " + ex.Message, true);
				if (workBook != null) workBook.Close(true, fileSourceTempPath, Type.Missing);
				excelApp.Quit();
				return Constants.ACTIONFAILED;
			}
		
			SoltazoFileRW.SoltazoFileDelete(fileSourceTempPath, false);
			return Constants.ACTIONSUCCESS;
		}
	}


}
