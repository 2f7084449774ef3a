// Stand-ins for PowerPoint's and Visio's object models (see LibreOffice.cs).
using Microsoft.Office.Core;
using System;
using System.IO;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSaveAsFileType { ppSaveAsPresentation = 1, ppSaveAsOpenXMLPresentation = 24, ppSaveAsPDF = 32 }

    public class Application
    {
        public Presentations Presentations { get; } = new Presentations();

        public void Quit()
        {
        }
    }

    public class Presentations
    {
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            if (!File.Exists(FileName)) throw new FileNotFoundException("PowerPoint could not open the file.", FileName);
            return new Presentation(FileName);
        }
    }

    public class Presentation
    {
        private readonly string _fileName;

        internal Presentation(string fileName)
        {
            _fileName = fileName;
        }

        public Master SlideMaster { get; } = new Master();

        /// <summary>
        /// As a PDF, a WordArt watermark added to the slide master is drawn on every slide.
        /// </summary>
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat)
        {
            LibreOffice.Convert(_fileName, FileName, FileFormat == PpSaveAsFileType.ppSaveAsPDF ? LibreOffice.PdfExport("impress_pdf_Export", SlideMaster.Shapes.Added) : null);
        }

        public void Close()
        {
        }
    }

    public class Master
    {
        public Shapes Shapes { get; } = new Shapes();
    }
}

namespace Microsoft.Office.Interop.Visio
{
    public enum VisFixedFormatTypes { visFixedFormatPDF = 1 }

    public class InvisibleApp
    {
        public Documents Documents { get; } = new Documents();

        public void Quit()
        {
        }
    }

    public class Documents
    {
        public Document Open(string FileName)
        {
            if (!File.Exists(FileName)) throw new FileNotFoundException("Visio could not open the file.", FileName);
            return new Document(FileName);
        }
    }

    public class Document
    {
        private readonly string _fileName;

        internal Document(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// LibreOffice reads Visio files but cannot write them.
        /// </summary>
        public void SaveAs(string FileName)
        {
            throw new NotSupportedException(string.Format("Visio is not available to save {0}.", Path.GetFileName(FileName)));
        }

        public void ExportAsFixedFormat(VisFixedFormatTypes FixedFormat, string OutputFileName)
        {
            LibreOffice.Convert(_fileName, OutputFileName);
        }

        public void Close()
        {
        }
    }
}
