/*
 * Exports each worksheet of an Excel workbook to its own PDF through Excel COM automation,
 * skipping two named sheets. Sheets whose names contain "Протокол" or "Приложение" are also merged
 * into one combined PDF with the DevExpress processor. The returned paths list the per-sheet PDFs
 * in workbook order, with the combined file last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Pdf;

namespace Expert.Utils;

public static class ExcelExts
{
    public static List<string> ExceltoPdf(string excelFilename, string outputDirectory, string filePrefix = null)
    {
        var result = new List<string>();
        var gearFilename = Path.GetFileNameWithoutExtension(excelFilename);

        try
        {
            var excel = new Microsoft.Office.Interop.Excel.Application();
            excel.Visible = false;
            excel.DisplayAlerts = false;
            // The third argument opens the workbook read-only.
            var wb = excel.Workbooks.Open(excelFilename, Type.Missing, true, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            // Recalculates every formula before export so the PDFs show current values.
            excel.CalculateFullRebuild();
            var protocols = new List<string>();
            foreach (Microsoft.Office.Interop.Excel.Worksheet sheet in wb.Worksheets)
            {
                if (sheet.Name.Equals("Преамбула", StringComparison.InvariantCultureIgnoreCase))
                    continue;
                if (sheet.Name.Equals("Тэги и значения", StringComparison.InvariantCultureIgnoreCase))
                    continue;
                {
                    // The name is the prefix, or the workbook name without extension, then "_",
                    // the sheet name and ".pdf". For example, "calc.xlsx" with no prefix and sheet
                    // "Протокол 1" gives "calc_Протокол 1.pdf".
                    var output = Path.Combine(outputDirectory,
                        (string.IsNullOrWhiteSpace(filePrefix) ? gearFilename : filePrefix) + "_" + sheet.Name + ".pdf");
                    sheet.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF, output);
                    result.Add(output);
                    // The match ignores case. Matching sheets stay in the result and are also
                    // queued for the merge.
                    if (sheet.Name.Contains("Протокол", StringComparison.InvariantCultureIgnoreCase) ||
                        sheet.Name.Contains("Приложение", StringComparison.InvariantCultureIgnoreCase))
                    {
                        protocols.Add(output);
                    }
                }
            }

            wb.Close();
            // Releases the COM references so the Excel process can exit after Quit.
            Marshal.FinalReleaseComObject(wb);
            wb = null;
            excel.Quit();
            Marshal.FinalReleaseComObject(excel);
            excel = null;

            var protocolsPdf = Path.Combine(outputDirectory,
                (string.IsNullOrWhiteSpace(filePrefix) ? gearFilename : filePrefix) + "_Протоколы.pdf");
            // The combined file is created even when no sheet matched the list.
            MergePdf(protocols, protocolsPdf);
            result.Add(protocolsPdf);
            return result;
        }
        catch (Exception e)
        {
            Program.Log.Error(e);
            // Rethrows after logging, keeping the original stack trace.
            throw;
        }
    }

    public static void MergePdf(List<string> filenames, string outputFilename)
    {
        using var processor = new PdfDocumentProcessor();
        processor.CreateEmptyDocument(outputFilename);
        // Pages are appended in list order onto the empty document created at outputFilename.
        foreach (var filename in filenames)
        {
            // append it to the active document
            processor.AppendDocument(filename);
        }

        processor.CloseDocument();
    }
}
