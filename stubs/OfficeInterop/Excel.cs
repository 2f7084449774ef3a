// Stand-in for Excel's object model (see LibreOffice.cs). Charts are not read: a sheet has no
// chart objects here.
using Microsoft.Office.Core;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Vbe.Interop;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlWorkbookNormal = -4143, xlOpenXMLWorkbook = 51, xlOpenXMLWorkbookMacroEnabled = 52 }

    public enum XlFixedFormatType { xlTypePDF = 0 }

    public class Application
    {
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
        public IEnumerable Windows { get { return new List<Window>(); } }

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null, object WriteResPassword = null,
            object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null, object Editable = null, object Notify = null, object Converter = null,
            object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            if (!File.Exists(Filename)) throw new FileNotFoundException("Excel could not open the file.", Filename);
            return new Workbook(Filename);
        }
    }

    public class Workbook
    {
        private readonly string _fileName;

        internal Workbook(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Whether the package holds a VBA project part.
        /// </summary>
        public bool HasVBProject
        {
            get
            {
                try
                {
                    using (ZipArchive zip = ZipFile.OpenRead(_fileName))
                    {
                        return zip.Entries.Any(e => e.Name == "vbaProject.bin");
                    }
                }
                catch (InvalidDataException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// VBA modules are not read: the project has no components.
        /// </summary>
        public VBProject VBProject { get; } = new VBProject();

        private List<Worksheet> _worksheets;

        /// <summary>
        /// The sheets named in a package's workbook part; a binary workbook lists none.
        /// </summary>
        public IEnumerable Worksheets
        {
            get
            {
                if (_worksheets == null)
                {
                    _worksheets = new List<Worksheet>();
                    try
                    {
                        using (ZipArchive zip = ZipFile.OpenRead(_fileName))
                        using (Stream workbook = zip.GetEntry("xl/workbook.xml").Open())
                        {
                            _worksheets.AddRange(XDocument.Load(workbook).Descendants().Where(e => e.Name.LocalName == "sheet").Select(e => new Worksheet() { Name = (string)e.Attribute("name") }));
                        }
                    }
                    catch (InvalidDataException)
                    {
                    }
                }
                return _worksheets;
            }
        }

        public void Save()
        {
        }

        public void SaveAs(object Filename, object FileFormat)
        {
            LibreOffice.Convert(_fileName, (string)Filename);
        }

        /// <summary>
        /// A WordArt watermark added to a sheet is drawn on every page of the PDF.
        /// </summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename)
        {
            LibreOffice.Convert(_fileName, (string)Filename, LibreOffice.PdfExport("calc_pdf_Export", _worksheets?.Select(s => s.Shapes.Added).FirstOrDefault(a => a != null)));
        }

        public void Close(object SaveChanges, object Filename = null, object RouteWorkbook = null)
        {
        }
    }

    public class Worksheet
    {
        public string Name { get; set; }
        public Shapes Shapes { get; } = new Shapes();

        public object ChartObjects()
        {
            return new ChartObjects();
        }
    }

    public class ChartObjects : List<ChartObject>
    {
    }

    public class ChartObject
    {
        public Chart Chart { get; set; }
    }

    public class Chart
    {
        public bool Export(string Filename, object FilterName)
        {
            return false;
        }
    }

    public class Window
    {
        public bool Visible { get; set; }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
        }
    }
}
