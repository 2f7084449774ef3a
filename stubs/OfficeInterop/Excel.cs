// Stand-in for Excel's object model (see LibreOffice.cs). Charts are not read: a sheet has no
// chart objects here.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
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

        public IEnumerable Worksheets { get { return new List<Worksheet>(); } }

        public void Save()
        {
        }

        public void SaveAs(object Filename, object FileFormat)
        {
            LibreOffice.Convert(_fileName, (string)Filename);
        }

        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename)
        {
            LibreOffice.Convert(_fileName, (string)Filename);
        }

        public void Close(object SaveChanges, object Filename = null, object RouteWorkbook = null)
        {
        }
    }

    public class Worksheet
    {
        public string Name { get; set; }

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
