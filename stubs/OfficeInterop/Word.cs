// Stand-in for Word's object model (see LibreOffice.cs).
using Microsoft.Office.Core;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat { wdFormatDocument97 = 0, wdFormatRTF = 6, wdFormatXMLDocument = 12, wdFormatXMLDocumentMacroEnabled = 13, wdFormatPDF = 17 }

    public enum WdExportFormat { wdExportFormatPDF = 17 }

    public enum WdHeaderFooterIndex { wdHeaderFooterPrimary = 1 }

    public class Application
    {
        public Documents Documents { get; } = new Documents();

        public void Quit(object SaveChanges = null)
        {
        }
    }

    public class Documents
    {
        public Document Open(object FileName, object ConfirmConversions = null, object ReadOnly = null)
        {
            if (!File.Exists((string)FileName)) throw new FileNotFoundException("Word could not open the file.", (string)FileName);
            return new Document((string)FileName);
        }
    }

    public class Document
    {
        private readonly string _fileName;
        private readonly Section _section = new Section();

        internal Document(string fileName)
        {
            _fileName = fileName;
        }

        public IEnumerable Sections { get { return new List<Section>() { _section }; } }

        public void SaveAs2(object FileName, object FileFormat)
        {
            string inFilter = Path.GetExtension(_fileName).ToLower() == ".pdf" ? "writer_pdf_import" : null;
            LibreOffice.Convert(_fileName, (string)FileName, null, inFilter);
        }

        /// <summary>
        /// A WordArt watermark added to the header is drawn on every page of the PDF.
        /// </summary>
        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat)
        {
            LibreOffice.Convert(_fileName, OutputFileName, LibreOffice.PdfExport("writer_pdf_Export", _section.Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary].Shapes.Added));
        }

        public void Close(object SaveChanges = null)
        {
        }
    }

    public class Section
    {
        private readonly HeaderFooter _primary = new HeaderFooter();

        public Dictionary<WdHeaderFooterIndex, HeaderFooter> Headers { get { return new Dictionary<WdHeaderFooterIndex, HeaderFooter>() { { WdHeaderFooterIndex.wdHeaderFooterPrimary, _primary } }; } }
    }

    public class HeaderFooter
    {
        public Shapes Shapes { get; } = new Shapes();
    }
}
