using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using LorsaNex;
using LorsaNex.Common;
using SollaTra.Common;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace SollaTra.Tests
{
    /// <summary>
    /// Runs ExcelReader on one file the way the program does, and builds small documents.
    /// </summary>
    public static class Engine
    {
        public static parameters Find(string find, string replace)
        {
            parameters p = LorsaNexUtil.createDefaultParameter("text", true);
            p.caseInsensitive = false;
            p.TextToFind = find;
            p.TextToReplace = replace;
            return p;
        }

        public static localSettings Settings(string outputFolder)
        {
            localSettings settings = LorsaNexUtil.createDefaultSettings();
            settings.OutputFolder = outputFolder;
            return settings;
        }

        public static async Task<ExcelReader> Run(string path, localSettings settings, params parameters[] parms)
        {
            return await Run(path, settings, parms.ToList(), new List<parameters>(), new List<xmlBySchemaCategory>(), new List<parameters>(), new List<parameters>());
        }

        public static async Task<ExcelReader> Run(string path, localSettings settings, List<parameters> parms, List<parameters> docChanges, List<xmlBySchemaCategory> schema,
            List<parameters> connectionChanges, List<parameters> fontChanges, bool overwrite = false, List<Folders> folders = null, int folderId = 0)
        {
            string log = Path.Combine(Path.GetDirectoryName(path), "log.csv");
            using (StreamWriter logWriter = new StreamWriter(log, true))
            {
                specificFilesSelected file = new specificFilesSelected() { path = path, displayName = Path.GetFileName(path), docType = Path.GetExtension(path), useFile = true, FolderId = folderId };
                ExcelReader reader = new ExcelReader(logWriter, settings, parms, file, overwrite, new object(), Path.Combine(Path.GetDirectoryName(path), "backup"),
                    docChanges, schema, connectionChanges, fontChanges, folders ?? new List<Folders>(), new List<GofrMessages>());
                await reader.readExcelFile();
                return reader;
            }
        }

        public static string Docx(string path, string body, string header = null, string cell = null)
        {
            using (WordprocessingDocument doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = doc.AddMainDocumentPart();
                W.Body b = new W.Body(new W.Paragraph(new W.Run(new W.Text(body))));
                if (cell != null)
                {
                    b.Append(new W.Table(new W.TableRow(new W.TableCell(new W.Paragraph(new W.Run(new W.Text(cell)))))));
                    b.Append(new W.Paragraph());
                }
                main.Document = new W.Document(b);
                if (header != null)
                {
                    HeaderPart headerPart = main.AddNewPart<HeaderPart>();
                    headerPart.Header = new W.Header(new W.Paragraph(new W.Run(new W.Text(header))));
                    b.Append(new W.SectionProperties(new W.HeaderReference() { Type = W.HeaderFooterValues.Default, Id = main.GetIdOfPart(headerPart) }));
                }
                main.Document.Save();
            }
            return path;
        }

        /// <summary>
        /// A package with the given parts, each written as it is.
        /// </summary>
        public static string Package(string path, params string[] entryAndXml)
        {
            using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.Open(path, System.IO.Compression.ZipArchiveMode.Create))
            {
                for (int i = 0; i < entryAndXml.Length; i += 2)
                {
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry(entryAndXml[i]).Open()))
                    {
                        w.Write(entryAndXml[i + 1]);
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// The text of one part of the package, or null where it has none.
        /// </summary>
        public static string Entry(string package, string name)
        {
            using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead(package))
            {
                System.IO.Compression.ZipArchiveEntry e = zip.GetEntry(name);
                if (e == null) return null;
                using (StreamReader r = new StreamReader(e.Open())) return r.ReadToEnd();
            }
        }

        /// <summary>
        /// The text of every w:t, a:t, t or Visio Text of the package's parts, joined.
        /// </summary>
        public static string Text(string path, string partPrefix)
        {
            using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead(path))
            {
                return string.Join("|", zip.Entries.Where(e => e.FullName.StartsWith(partPrefix) && e.FullName.EndsWith(".xml")).OrderBy(e => e.FullName).Select(e =>
                {
                    using (StreamReader r = new StreamReader(e.Open()))
                    {
                        return string.Concat(System.Xml.Linq.XElement.Parse(r.ReadToEnd()).DescendantsAndSelf()
                            .Where(x => x.Name.LocalName == "t" || x.Name.LocalName == "Text").Select(x => x.Name.LocalName == "Text" ? string.Concat(x.Nodes().OfType<System.Xml.Linq.XText>().Select(n => n.Value)) : x.Value));
                    }
                }));
            }
        }
    }
}
