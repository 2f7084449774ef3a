/*
 * Builds small Word and Excel files with the Open XML SDK, runs them through the engine with
 * header, footer, VBA, conversion and PDF settings, and reads the output back to check it. The
 * private helpers make the inputs: a docx with a default footer, a macro-enabled workbook whose
 * VBA part holds plain marker text, and a reader for that part. Each test works in its own
 * TestFolder and finds its output under the out subfolder. The test that changes static Util
 * fields sets them back in a finally block, so the change does not reach the tests after it.
 */
using DocumentFormat.OpenXml.Packaging;
using LorsaNex;
using SollaTra.Common;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using S = DocumentFormat.OpenXml.Spreadsheet;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace SollaTra.Tests
{
    /// <summary>
    /// The jobs that go through Office (here its stand-in, which hands conversions to LibreOffice)
    /// or through the Open XML SDK.
    /// </summary>
    public class OfficeJobsTests
    {
        /// <summary>
        /// Makes a docx with the given body, then adds a footer part holding the footer text and a
        /// section properties element, appended to the body, that refers to it as the default
        /// footer.
        /// </summary>
        private static string docxWithFooter(string path, string body, string footer)
        {
            Engine.Docx(path, body);
            using (WordprocessingDocument doc = WordprocessingDocument.Open(path, true))
            {
                FooterPart part = doc.MainDocumentPart.AddNewPart<FooterPart>();
                part.Footer = new W.Footer(new W.Paragraph(new W.Run(new W.Text(footer))));
                // The reference needs the relationship id of the new part; without it the footer
                // part would sit in the package with no section using it.
                doc.MainDocumentPart.Document.Body.Append(new W.SectionProperties(new W.FooterReference() { Type = W.HeaderFooterValues.Default, Id = doc.MainDocumentPart.GetIdOfPart(part) }));
            }
            return path;
        }

        /// <summary>
        /// Builds a macro-enabled workbook with one sheet whose only cell points at shared string
        /// 0, the text "old". When vba is not null, a VBA project part is added holding that text
        /// as ASCII bytes, which vba() reads back to tell which workbook's part reached the output.
        /// </summary>
        private static string xlsm(string path, string vba)
        {
            using (SpreadsheetDocument doc = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.MacroEnabledWorkbook))
            {
                WorkbookPart workbook = doc.AddWorkbookPart();
                WorksheetPart sheet = workbook.AddNewPart<WorksheetPart>();
                sheet.Worksheet = new S.Worksheet(new S.SheetData(new S.Row(new S.Cell() { DataType = S.CellValues.SharedString, CellValue = new S.CellValue("0") })));
                using (StreamWriter w = new StreamWriter(workbook.AddNewPart<SharedStringTablePart>().GetStream(FileMode.Create)))
                {
                    w.Write("<sst xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><si><t>old</t></si></sst>");
                }
                workbook.Workbook = new S.Workbook(new S.Sheets(new S.Sheet() { Id = workbook.GetIdOfPart(sheet), SheetId = 1, Name = "Sheet1" }));
                if (vba != null)
                {
                    using (Stream s = workbook.AddNewPart<VbaProjectPart>().GetStream(FileMode.Create))
                    {
                        s.Write(Encoding.ASCII.GetBytes(vba));
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Reads the single vbaProject.bin entry of a package as text; Single throws if the package
        /// has none or more than one, and that fails the test.
        /// </summary>
        private static string vba(string path)
        {
            using (ZipArchive zip = ZipFile.OpenRead(path))
            using (StreamReader r = new StreamReader(zip.Entries.Single(e => e.Name == "vbaProject.bin").Open()))
            {
                return r.ReadToEnd();
            }
        }

        [Fact]
        public async Task HeadersAndFootersAreReplacedFromSourceDocuments()
        {
            using (var folder = new TestFolder())
            {
                // The header source is a docx whose header reads "Company letterhead". A diagram
                // layout part is hung under that header part so the test can check that the
                // header's own child parts are carried over with it.
                string source = Engine.Docx(Path.Combine(folder.Sub("src"), "letterhead.docx"), "x", "Company letterhead");
                using (WordprocessingDocument doc = WordprocessingDocument.Open(source, true))
                using (StreamWriter layout = new StreamWriter(doc.MainDocumentPart.HeaderParts.First().AddNewPart<DiagramLayoutDefinitionPart>().GetStream(FileMode.Create)))
                {
                    layout.Write("<dgm:layoutDef xmlns:dgm=\"http://schemas.openxmlformats.org/drawingml/2006/diagram\"/>");
                }
                // The input gets a page size in its section properties, so the test can check that
                // the new references go ahead of the elements already there, as the
                // WordprocessingML schema puts header and footer references first.
                string input = Engine.Docx(Path.Combine(folder.Sub("in"), "letter.docx"), "Dear reader", "old header");
                using (WordprocessingDocument doc = WordprocessingDocument.Open(input, true))
                {
                    doc.MainDocumentPart.Document.Body.GetFirstChild<W.SectionProperties>().Append(new W.PageSize() { Width = 12240, Height = 15840 });
                }
                localSettings settings = Engine.Settings(folder.Sub("out"));
                settings.ReplaceHeader = true;
                settings.ReplaceHeaderSourceFile = source;
                settings.ReplaceFooter = true;
                settings.ReplaceFooterSourceFile = docxWithFooter(Path.Combine(folder.Sub("src"), "footer.docx"), "x", "Company footer");
                ExcelReader reader = await Engine.Run(input, settings);
                Assert.Equal(0, reader.numberOfErrors);
                string output = Path.Combine(folder.Root, "out", "letter.docx");
                Assert.Equal("Company letterhead", Engine.Text(output, "word/header"));
                Assert.Equal("Company footer", Engine.Text(output, "word/footer"));
                using (WordprocessingDocument doc = WordprocessingDocument.Open(output, false))
                {
                    // Exactly one diagram layout part under exactly one header part: the header
                    // came over with its child part, and the old header was not kept beside it.
                    Assert.Single(doc.MainDocumentPart.HeaderParts.Single().GetPartsOfType<DiagramLayoutDefinitionPart>());
                    W.SectionProperties section = doc.MainDocumentPart.Document.Body.GetFirstChild<W.SectionProperties>();
                    // The first two children of the section properties are the header and footer
                    // references, ahead of the page size that was there before.
                    Assert.All(section.ChildElements.Take(2), e => Assert.True(e is W.HeaderReference || e is W.FooterReference));
                    Assert.Equal(W.HeaderFooterValues.Default, section.GetFirstChild<W.HeaderReference>().Type.Value);
                    Assert.Equal(W.HeaderFooterValues.Default, section.GetFirstChild<W.FooterReference>().Type.Value);
                }

                // A source without a header or footer is an error, and the document keeps its own.
                settings.ReplaceHeaderSourceFile = settings.ReplaceFooterSourceFile;
                // Swapped: footer.docx, which has a footer but no header, becomes the header
                // source.
                settings.ReplaceFooterSourceFile = source;
                // The letterhead is deleted and rebuilt with a body only, so as the footer source
                // it has no footer.
                File.Delete(source);
                Engine.Docx(source, "x");
                reader = await Engine.Run(input, settings, Engine.Find("Dear", "Hello"));
                // Two errors, one for each replacement without its part. The find still runs, so
                // the body changes while the header stays the input's.
                Assert.Equal(2, reader.numberOfErrors);
                Assert.Equal("Hello reader", Engine.Text(output, "word/document"));
                Assert.Equal("old header", Engine.Text(output, "word/header"));
            }
        }

        [Fact]
        public async Task FootersAreRemoved()
        {
            using (var folder = new TestFolder())
            {
                string input = docxWithFooter(Path.Combine(folder.Sub("in"), "memo.docx"), "body text", "page footer");
                localSettings settings = Engine.Settings(folder.Sub("out"));
                // Only footer removal is set, with no find; the footer parts and each footer
                // reference must be gone while the body text stays.
                settings.RemoveFooter = true;
                await Engine.Run(input, settings);
                string output = Path.Combine(folder.Root, "out", "memo.docx");
                using (WordprocessingDocument doc = WordprocessingDocument.Open(output, false))
                {
                    Assert.Empty(doc.MainDocumentPart.FooterParts);
                    Assert.Empty(doc.MainDocumentPart.Document.Descendants<W.FooterReference>());
                    Assert.Equal("body text", doc.MainDocumentPart.Document.Body.InnerText);
                }
            }
        }

        [Fact]
        public async Task TheVbaProjectIsCopiedFromASourceWorkbookAndVbaTextRunsOnExcel()
        {
            using (var folder = new TestFolder())
            {
                // Two workbooks whose VBA parts differ only in their marker text, so the output
                // shows which one was kept.
                string source = xlsm(Path.Combine(folder.Sub("src"), "macros.xlsm"), "SOURCE VBA");
                string input = xlsm(Path.Combine(folder.Sub("in"), "book.xlsm"), "OLD VBA");
                localSettings settings = Engine.Settings(folder.Sub("out"));
                settings.ReplaceVB = true;
                settings.ReplaceVBsourceFile = source;
                ExcelReader reader = await Engine.Run(input, settings);
                Assert.Equal(0, reader.numberOfErrors);
                Assert.Equal("SOURCE VBA", vba(Path.Combine(folder.Root, "out", "book.xlsm")));
                // A source without VBA code leaves the workbook's own.
                settings.ReplaceVBsourceFile = xlsm(Path.Combine(folder.Root, "src", "plain.xlsm"), null);
                // The plain source has no VBA part, which gives one error, while the shared string
                // "old" still becomes "new", one substitution.
                reader = await Engine.Run(input, settings, Engine.Find("old", "new"));
                Assert.Equal((1, 1), (reader.numberOfErrors, reader.numberOfSubstitutions));
                Assert.Equal("OLD VBA", vba(Path.Combine(folder.Root, "out", "book.xlsm")));

                // With ReplaceVB still set but no source file named, the run counts no error.
                settings.ReplaceVBsourceFile = "";
                reader = await Engine.Run(input, settings, Engine.Find("Sheet1", "Data"));
                Assert.Equal(0, reader.numberOfErrors);
            }
        }

        [Fact]
        public async Task AnOldWordDocumentIsConvertedThroughOfficeAndComesOutAsDocx()
        {
            using (var folder = new TestFolder())
            {
                // The old-format input is made by converting a docx to .doc with the program's own
                // converter class; the assertion requires an empty return from it.
                string docx = Engine.Docx(Path.Combine(folder.Sub("make"), "old.docx"), "old binary text");
                string input = Path.Combine(folder.Sub("in"), "old.doc");
                Assert.Equal("", new ConvertToPdf().convertBinaryToXml(docx, input, new object(), false, false, false, null, null, null));
                try
                {
                    // A compatibility pack that is named but missing falls back to Office.
                    Util.WordCompatibilityPackInstalled = true;
                    // The executable named here does not exist, so the run must report the interop
                    // method for the conversion.
                    Util.MSOCword = Path.Combine(folder.Root, "missing", "Wordconv.exe");
                    ExcelReader reader = await Engine.Run(input, Engine.Settings(folder.Sub("out")), Engine.Find("old", "new"));
                    Assert.Equal(0, reader.numberOfErrors);
                    Assert.Equal(OldDocumentConversionMethod.interop, reader._conversionMethod);
                }
                finally
                {
                    // The static fields are set back even when an assertion fails, so later tests
                    // do not see the pack as installed.
                    Util.WordCompatibilityPackInstalled = false;
                    Util.MSOCword = "";
                }
                // The .doc input comes out as old.docx with the replacement made.
                Assert.Equal("new binary text", Engine.Text(Path.Combine(folder.Root, "out", "old.docx"), "word/document"));
            }
        }

        [Fact]
        public async Task APdfIsEditedThroughWordAndKeepsItsName()
        {
            using (var folder = new TestFolder())
            {
                // The name has two dots; the output must still be named my.report.pdf.
                string docx = Engine.Docx(Path.Combine(folder.Sub("make"), "my.report.docx"), "old text");
                string input = Path.Combine(folder.Sub("in"), "my.report.pdf");
                // The PDF input is made from the docx by the program's own converter before the
                // run edits it.
                Assert.Equal("", new ConvertToPdf().convertToPdf(docx, input, new object(), false, null, null, null));
                ExcelReader reader = await Engine.Run(input, Engine.Settings(folder.Sub("out")), Engine.Find("old", "new"));
                Assert.Equal(0, reader.numberOfErrors);
                Assert.True(File.Exists(Path.Combine(folder.Root, "out", "my.report.pdf")));
            }
        }

        [Fact]
        public async Task OutputIsAlsoConvertedToPdfWithTheWatermark()
        {
            using (var folder = new TestFolder())
            {
                string make = folder.Sub("make"), input = folder.Sub("in");
                // Five inputs of different kinds: a docx, an RTF written by hand, and a .doc, an
                // .xlsx and a .pptx converted from a docx, a CSV and a flat ODF presentation.
                Engine.Docx(Path.Combine(input, "report.docx"), "old text");
                File.WriteAllText(Path.Combine(input, "notes.rtf"), @"{\rtf1\ansi old notes\par}");
                File.WriteAllText(Path.Combine(make, "sheet.csv"), "old cell");
                File.WriteAllText(Path.Combine(make, "slides.fodp"), "<?xml version=\"1.0\"?><office:document xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" xmlns:draw=\"urn:oasis:names:tc:opendocument:xmlns:drawing:1.0\" "
                    + "xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\" xmlns:svg=\"urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0\" office:version=\"1.2\" office:mimetype=\"application/vnd.oasis.opendocument.presentation\">"
                    + "<office:body><office:presentation><draw:page draw:name=\"p1\"><draw:frame svg:x=\"2cm\" svg:y=\"2cm\" svg:width=\"10cm\" svg:height=\"3cm\"><draw:text-box><text:p>old slide</text:p></draw:text-box></draw:frame></draw:page></office:presentation></office:body></office:document>");
                ConvertToPdf office = new ConvertToPdf();
                Assert.Equal("", office.convertBinaryToXml(Engine.Docx(Path.Combine(make, "letter.docx"), "old letter"), Path.Combine(input, "letter.doc"), new object(), false, false, false, null, null, null));
                Assert.Equal("", office.convertBinaryToXml(Path.Combine(make, "sheet.csv"), Path.Combine(input, "sheet.xlsx"), new object(), false, false, false, null, null, null));
                Assert.Equal("", office.convertBinaryToXml(Path.Combine(make, "slides.fodp"), Path.Combine(input, "slides.pptx"), new object(), false, false, false, null, null, null));
                localSettings settings = Engine.Settings(folder.Sub("out"));
                // Each run also writes a PDF with a DRAFT watermark, named after the input with
                // .pdf.
                settings.ConvertToPdf = true;
                settings.PreserveBinaryExtension = true;
                settings.PDFWatermark = "DRAFT";
                foreach (string name in new[] { "report", "notes", "letter", "sheet", "slides" })
                {
                    // The same settings run once per input; the file found is the only one with
                    // that name, whatever its extension.
                    string file = Directory.GetFiles(input, name + ".*").Single();
                    ExcelReader reader = await Engine.Run(file, settings, Engine.Find("old", "new"));
                    Assert.Equal(0, reader.numberOfErrors);
                    string pdf = Path.Combine(folder.Root, "out", name + ".pdf"), docx = Path.Combine(make, name + "-pdf.docx");
                    // The PDF is turned back into a docx so its text can be searched: both the
                    // watermark and the replaced word must appear in it.
                    Assert.Equal("", office.convertFromPdfToWord(docx, pdf, new object()));
                    Assert.Contains("DRAFT", Engine.Text(docx, "word/document"));
                    Assert.Contains("new", Engine.Text(docx, "word/document"));
                }
                // One "Converted to pdf" line for each run: all five runs write to the same
                // log.csv in the input folder.
                Assert.Equal(5, File.ReadAllLines(Path.Combine(input, "log.csv")).Count(l => l.Contains("Converted to pdf")));
            }
        }
    }
}
