/*
 * Drives Word, Excel, PowerPoint and Visio through COM interop. It saves documents in another
 * format, exports them as PDF or exports Excel charts as images, and it checks Open XML packages
 * with the SDK's validator. Each method resolves paths with GofrIo.localPath and does its Office
 * work inside lock(lockObject). Each conversion starts its own application instance and quits it
 * in a finally block. The application is chosen by matching the extension against the Util lists.
 * Failures come back as returned text; only the chart export lets exceptions through.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using LorsaNex;
using System;
using System.IO;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Visio = Microsoft.Office.Interop.Visio;
using Word = Microsoft.Office.Interop.Word;

namespace SollaTra.Common
{
    /// <summary>
    /// Conversions that Office makes: old binary documents to and from their package form, any
    /// document to PDF (with the watermark of the settings), Word to RTF, PDF and RTF to Word, and
    /// Excel charts to images. Each returns "" on success and the error text otherwise; the work
    /// is done under the run's shared lock, one Office call at a time.
    /// </summary>
    public class ConvertToPdf
    {
        /// <summary>
        /// Null when the parameterless constructor is used; addWatermark then adds nothing, so the
        /// PDFs have no watermark.
        /// </summary>
        private localSettings _localSettings;

        public ConvertToPdf()
        {
        }

        /// <summary>
        /// With settings, PDF output gets the settings' watermark.
        /// </summary>
        public ConvertToPdf(localSettings ls)
        {
            _localSettings = ls;
        }

        /// <summary>
        /// Saves fromFile as toFile in the format of toFile's extension: toXml from an old binary
        /// document to its package, otherwise back from the package to the binary format.
        /// </summary>
        public string convertBinaryToXml(string fromFile, string toFile, object lockObject, bool toXml, bool originalFileWasInBinaryFormat,
            bool preserveOldFileDates, DateTime? created, DateTime? accessed, DateTime? written)
        {
            // Any exception, from a path, from Office or from setting the dates, becomes its
            // message; callers know a call succeeded when the result is empty.
            try
            {
                string from = GofrIo.localPath(fromFile);
                string to = GofrIo.localPath(toFile);
                // The target's extension chooses both the application and the save format, so the
                // same method converts in either direction: from report.docx to report.doc selects
                // wdFormatDocument97, and to report.docm selects the macro-enabled format.
                string extension = Path.GetExtension(to).ToLower();
                // Office automation is serialised on the caller's shared lock; the file dates are
                // set after the lock is released because that step touches only the file system.
                lock (lockObject)
                {
                    if (Util._AllwordDocs.Contains(extension))
                    {
                        saveWord(from, to, extension == ".doc" || extension == ".dot" ? Word.WdSaveFormat.wdFormatDocument97 : extension == ".docm" ? Word.WdSaveFormat.wdFormatXMLDocumentMacroEnabled : Word.WdSaveFormat.wdFormatXMLDocument);
                    }
                    else if (Util._AllexcelDocs.Contains(extension))
                    {
                        // Only .xls maps to the binary workbook and only .xlsm to the
                        // macro-enabled package; any other Excel extension is saved as a plain
                        // workbook package.
                        saveExcel(from, to, extension == ".xls" ? Excel.XlFileFormat.xlWorkbookNormal : extension == ".xlsm" ? Excel.XlFileFormat.xlOpenXMLWorkbookMacroEnabled : Excel.XlFileFormat.xlOpenXMLWorkbook);
                    }
                    else if (Util._AllpptDocs.Contains(extension))
                    {
                        // Extensions in _oldpptDocs get the binary presentation format, and the
                        // rest get the package format.
                        savePowerPoint(from, to, Util._oldpptDocs.Contains(extension) ? PowerPoint.PpSaveAsFileType.ppSaveAsPresentation : PowerPoint.PpSaveAsFileType.ppSaveAsOpenXMLPresentation);
                    }
                    else if (Util._AllvisioDocs.Contains(extension))
                    {
                        Visio.InvisibleApp visio = new Visio.InvisibleApp();
                        // The finally quits the invisible Visio instance even when opening or
                        // saving throws, so no hidden process outlives the call.
                        try
                        {
                            // Visio's SaveAs is given only the target path, so the output format
                            // follows from its extension.
                            Visio.Document document = visio.Documents.Open(from);
                            document.SaveAs(to);
                            document.Close();
                        }
                        finally
                        {
                            visio.Quit();
                        }
                    }
                    else
                    {
                        // An unsupported extension returns early, so no file is written and no
                        // dates are set.
                        return string.Format("No conversion for {0} files.", extension);
                    }
                }
                GofrIo.setFileDates(to, preserveOldFileDates, created, accessed, written);
                return "";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Exports fromFile (Word, Excel, PowerPoint or Visio) as the PDF toPdf.
        /// </summary>
        public string convertToPdf(string fromFile, string toPdf, object lockObject, bool preserveOldFileDates, DateTime? created, DateTime? accessed, DateTime? written)
        {
            try
            {
                string from = GofrIo.localPath(fromFile);
                string to = GofrIo.localPath(toPdf);
                // Here the source's extension chooses the application, since the target is always
                // a PDF; RTF files go through Word.
                string extension = Path.GetExtension(from).ToLower();
                lock (lockObject)
                {
                    if (Util._AllwordDocs.Contains(extension) || Util._rtfdocs.Contains(extension))
                    {
                        Word.Application word = new Word.Application();
                        try
                        {
                            // The second and third positional arguments open the file without
                            // conversion prompts and read-only.
                            Word.Document document = word.Documents.Open(from, false, true);
                            foreach (Word.Section section in document.Sections)
                            {
                                // The watermark goes into each section's primary header, so it
                                // appears on that section's pages; first-page and even-page
                                // headers get none.
                                addWatermark(section.Headers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Shapes);
                            }
                            document.ExportAsFixedFormat(to, Word.WdExportFormat.wdExportFormatPDF);
                            // Closing without saving drops the added watermark shapes, so they
                            // exist only in the exported PDF.
                            document.Close(false);
                        }
                        finally
                        {
                            word.Quit(false);
                        }
                    }
                    else if (Util._AllexcelDocs.Contains(extension))
                    {
                        Excel.Application excel = new Excel.Application();
                        try
                        {
                            Excel.Workbook workbook = excel.Workbooks.Open(from);
                            foreach (Excel.Worksheet sheet in workbook.Worksheets)
                            {
                                // Each worksheet gets its own watermark shape at the sheet's
                                // top-left corner; the workbook is then closed unsaved.
                                addWatermark(sheet.Shapes);
                            }
                            workbook.ExportAsFixedFormat(Excel.XlFixedFormatType.xlTypePDF, to);
                            workbook.Close(false);
                        }
                        finally
                        {
                            excel.Quit();
                        }
                    }
                    else if (Util._AllpptDocs.Contains(extension))
                    {
                        // PowerPoint goes through savePowerPoint, which adds the watermark to the
                        // slide master only when the format is PDF.
                        savePowerPoint(from, to, PowerPoint.PpSaveAsFileType.ppSaveAsPDF);
                    }
                    else if (Util._AllvisioDocs.Contains(extension))
                    {
                        Visio.InvisibleApp visio = new Visio.InvisibleApp();
                        try
                        {
                            Visio.Document document = visio.Documents.Open(from);
                            // Visio PDFs get no watermark.
                            document.ExportAsFixedFormat(Visio.VisFixedFormatTypes.visFixedFormatPDF, to);
                            document.Close();
                        }
                        finally
                        {
                            visio.Quit();
                        }
                    }
                    else
                    {
                        return string.Format("No PDF conversion for {0} files.", extension);
                    }
                }
                GofrIo.setFileDates(to, preserveOldFileDates, created, accessed, written);
                return "";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Saves any file Word can open as RTF; unlike the binary and PDF conversions, it keeps no
        /// file dates.
        /// </summary>
        public string convertToRtf(string fromFile, string toRtf, object lockObject)
        {
            try
            {
                lock (lockObject)
                {
                    saveWord(GofrIo.localPath(fromFile), GofrIo.localPath(toRtf), Word.WdSaveFormat.wdFormatRTF);
                }
                return "";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Opens a PDF or RTF file in Word and saves it as the Word document wordFile.
        /// </summary>
        public string convertFromPdfToWord(string wordFile, string pdfFile, object lockObject)
        {
            try
            {
                lock (lockObject)
                {
                    // Whatever wordFile's extension, the result is saved in the
                    // wdFormatXMLDocument package format.
                    saveWord(GofrIo.localPath(pdfFile), GofrIo.localPath(wordFile), Word.WdSaveFormat.wdFormatXMLDocument);
                }
                return "";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Exports every chart of the workbook as "prefix_sheet_n.imageType" into imageDirectory.
        /// </summary>
        public bool exportGraphsFromExcel(string workbookFile, string imageDirectory, string imageType, object lockObject, string fileNamePrefix)
        {
            // There is no try/catch here: a failure propagates to the caller after Excel has been
            // quit, and the method returns true whenever it completes.
            lock (lockObject)
            {
                GofrIo.CreateDirectory(imageDirectory);
                Excel.Application excel = new Excel.Application();
                try
                {
                    Excel.Workbook workbook = excel.Workbooks.Open(GofrIo.localPath(workbookFile));
                    foreach (Excel.Worksheet sheet in workbook.Worksheets)
                    {
                        // Numbering restarts at 1 on each sheet; the sheet name keeps the files
                        // apart. Prefix "rep", sheet "Sales", second chart and imageType "png"
                        // give rep_Sales_2.png, exported with the filter name "PNG".
                        int chartNumber = 0;
                        foreach (Excel.ChartObject chart in (Excel.ChartObjects)sheet.ChartObjects())
                        {
                            chartNumber++;
                            string image = Path.Combine(GofrIo.localPath(imageDirectory), string.Format("{0}_{1}_{2}.{3}", fileNamePrefix, sheet.Name, chartNumber, imageType));
                            chart.Chart.Export(image, imageType.ToUpper());
                        }
                    }
                    workbook.Close(false);
                }
                finally
                {
                    excel.Quit();
                }
            }
            return true;
        }

        /// <summary>
        /// The Open XML validation errors of a package, one per line; "" when it is valid.
        /// </summary>
        public string Validate(string file, object lockObject)
        {
            try
            {
                string path = GofrIo.localPath(file);
                string extension = Path.GetExtension(path).ToLower();
                // The package type follows the extension; any other extension yields null and is
                // reported as valid with an empty result.
                OpenXmlPackage package = Util._AllwordDocs.Contains(extension) ? WordprocessingDocument.Open(path, false)
                    : Util._AllexcelDocs.Contains(extension) ? SpreadsheetDocument.Open(path, false)
                    : Util._AllpptDocs.Contains(extension) ? (OpenXmlPackage)PresentationDocument.Open(path, false) : null;
                if (package == null) return "";
                using (package)
                {
                    // Each error is written as "XPath: description"; an error without a path gives
                    // just ": description".
                    return string.Join(Environment.NewLine, new OpenXmlValidator().Validate(package).Select(e => string.Format("{0}: {1}", e.Path?.XPath, e.Description)));
                }
            }
            catch (Exception e)
            {
                // An error while opening, such as a corrupt package, returns its message, which
                // callers see as a non-empty result like a validation failure.
                return e.Message;
            }
        }

        private void saveWord(string from, string to, Word.WdSaveFormat format)
        {
            Word.Application word = new Word.Application();
            try
            {
                // The file is opened read-only without conversion prompts, so the source is never
                // overwritten.
                Word.Document document = word.Documents.Open(from, false, true);
                document.SaveAs2(to, format);
                document.Close(false);
            }
            finally
            {
                word.Quit(false);
            }
        }

        private void saveExcel(string from, string to, Excel.XlFileFormat format)
        {
            Excel.Application excel = new Excel.Application();
            try
            {
                // With alerts off, SaveAs overwrites an existing target and takes default answers
                // instead of stopping on a prompt.
                excel.DisplayAlerts = false;
                Excel.Workbook workbook = excel.Workbooks.Open(from);
                workbook.SaveAs(to, format);
                workbook.Close(false);
            }
            finally
            {
                excel.Quit();
            }
        }

        private void savePowerPoint(string from, string to, PowerPoint.PpSaveAsFileType format)
        {
            PowerPoint.Application powerPoint = new PowerPoint.Application();
            try
            {
                // The arguments open it read-only, keeping its file name as the title, and without
                // a window.
                PowerPoint.Presentation presentation = powerPoint.Presentations.Open(from, Office.MsoTriState.msoTrue, Office.MsoTriState.msoFalse, Office.MsoTriState.msoFalse);
                // Only the PDF export is watermarked; shapes on the slide master show on slides
                // based on it, and the read-only source keeps none.
                if (format == PowerPoint.PpSaveAsFileType.ppSaveAsPDF) addWatermark(presentation.SlideMaster.Shapes);
                presentation.SaveAs(to, format);
                presentation.Close();
            }
            finally
            {
                powerPoint.Quit();
            }
        }

        /// <summary>
        /// The settings' watermark as WordArt in shapes: a Word section's primary header, an Excel
        /// sheet or a PowerPoint slide master (each application has its own Shapes type).
        /// </summary>
        private void addWatermark(dynamic shapes)
        {
            // Nothing is added without settings or watermark text, so the parameterless instance
            // never watermarks.
            if (_localSettings == null || string.IsNullOrEmpty(_localSettings.PDFWatermark)) return;
            // AddTextEffect takes a preset, text, font name, size, bold, italic, left and top; the
            // shape is placed at 0,0 and then turned by PDFWatermarkAngle.
            dynamic shape = shapes.AddTextEffect(
                Office.MsoPresetTextEffect.msoTextEffect1, _localSettings.PDFWatermark, _localSettings.PDFWatermarkFont, _localSettings.PDFWatermarkFontSize,
                _localSettings.PDFWatermarkBold ? Office.MsoTriState.msoTrue : Office.MsoTriState.msoFalse,
                _localSettings.PDFWatermarkItalic ? Office.MsoTriState.msoTrue : Office.MsoTriState.msoFalse, 0, 0);
            shape.Rotation = _localSettings.PDFWatermarkAngle;
        }
    }
}
