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
        private static string docxWithFooter(string path, string body, string footer)
        {
            Engine.Docx(path, body);
            using (WordprocessingDocument doc = WordprocessingDocument.Open(path, true))
            {
                FooterPart part = doc.MainDocumentPart.AddNewPart<FooterPart>();
                part.Footer = new W.Footer(new W.Paragraph(new W.Run(new W.Text(footer))));
                doc.MainDocumentPart.Document.Body.Append(new W.SectionProperties(new W.FooterReference() { Type = W.HeaderFooterValues.Default, Id = doc.MainDocumentPart.GetIdOfPart(part) }));
            }
            return path;
        }

        private static string xlsm(string path, string vba)
        {
            using (SpreadsheetDocument doc = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.MacroEnabledWorkbook))
            {
                WorkbookPart workbook = doc.AddWorkbookPart();
                WorksheetPart sheet = workbook.AddNewPart<WorksheetPart>();
                sheet.Worksheet = new S.Worksheet(new S.SheetData());
                workbook.Workbook = new S.Workbook(new S.Sheets(new S.Sheet() { Id = workbook.GetIdOfPart(sheet), SheetId = 1, Name = "Sheet1" }));
                using (Stream s = workbook.AddNewPart<VbaProjectPart>().GetStream(FileMode.Create))
                {
                    s.Write(Encoding.ASCII.GetBytes(vba));
                }
            }
            return path;
        }

        private static string vba(string path)
        {
            using (ZipArchive zip = ZipFile.OpenRead(path))
            using (StreamReader r = new StreamReader(zip.Entries.Single(e => e.Name == "vbaProject.bin").Open()))
            {
                return r.ReadToEnd();
            }
        }

        [Fact]
        public async Task HeadersAreReplacedFromASourceDocument()
        {
            using (var folder = new TestFolder())
            {
                string source = Engine.Docx(Path.Combine(folder.Sub("src"), "letterhead.docx"), "x", "Company letterhead");
                using (WordprocessingDocument doc = WordprocessingDocument.Open(source, true))
                using (StreamWriter layout = new StreamWriter(doc.MainDocumentPart.HeaderParts.First().AddNewPart<DiagramLayoutDefinitionPart>().GetStream(FileMode.Create)))
                {
                    layout.Write("<dgm:layoutDef xmlns:dgm=\"http://schemas.openxmlformats.org/drawingml/2006/diagram\"/>");
                }
                string input = Engine.Docx(Path.Combine(folder.Sub("in"), "letter.docx"), "Dear reader", "old header");
                using (WordprocessingDocument doc = WordprocessingDocument.Open(input, true))
                {
                    doc.MainDocumentPart.Document.Body.GetFirstChild<W.SectionProperties>().Append(new W.PageSize() { Width = 12240, Height = 15840 });
                }
                localSettings settings = Engine.Settings(folder.Sub("out"));
                settings.ReplaceHeader = true;
                settings.ReplaceHeaderSourceFile = source;
                ExcelReader reader = await Engine.Run(input, settings);
                Assert.Equal(0, reader.numberOfErrors);
                string output = Path.Combine(folder.Root, "out", "letter.docx");
                Assert.Equal("Company letterhead", Engine.Text(output, "word/header"));
                using (WordprocessingDocument doc = WordprocessingDocument.Open(output, false))
                {
                    Assert.Single(doc.MainDocumentPart.HeaderParts.Single().GetPartsOfType<DiagramLayoutDefinitionPart>());
                    Assert.IsType<W.HeaderReference>(doc.MainDocumentPart.Document.Body.GetFirstChild<W.SectionProperties>().FirstChild);
                }
            }
        }

        [Fact]
        public async Task FootersAreRemoved()
        {
            using (var folder = new TestFolder())
            {
                string input = docxWithFooter(Path.Combine(folder.Sub("in"), "memo.docx"), "body text", "page footer");
                localSettings settings = Engine.Settings(folder.Sub("out"));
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
                string source = xlsm(Path.Combine(folder.Sub("src"), "macros.xlsm"), "SOURCE VBA");
                string input = xlsm(Path.Combine(folder.Sub("in"), "book.xlsm"), "OLD VBA");
                localSettings settings = Engine.Settings(folder.Sub("out"));
                settings.ReplaceVB = true;
                settings.ReplaceVBsourceFile = source;
                ExcelReader reader = await Engine.Run(input, settings);
                Assert.Equal(0, reader.numberOfErrors);
                Assert.Equal("SOURCE VBA", vba(Path.Combine(folder.Root, "out", "book.xlsm")));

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
                string docx = Engine.Docx(Path.Combine(folder.Sub("make"), "old.docx"), "old binary text");
                string input = Path.Combine(folder.Sub("in"), "old.doc");
                Assert.Equal("", new ConvertToPdf().convertBinaryToXml(docx, input, new object(), false, false, false, null, null, null));
                try
                {
                    // A compatibility pack that is named but missing falls back to Office.
                    Util.WordCompatibilityPackInstalled = true;
                    Util.MSOCword = Path.Combine(folder.Root, "missing", "Wordconv.exe");
                    ExcelReader reader = await Engine.Run(input, Engine.Settings(folder.Sub("out")), Engine.Find("old", "new"));
                    Assert.Equal(0, reader.numberOfErrors);
                    Assert.Equal(OldDocumentConversionMethod.interop, reader._conversionMethod);
                }
                finally
                {
                    Util.WordCompatibilityPackInstalled = false;
                    Util.MSOCword = "";
                }
                Assert.Equal("new binary text", Engine.Text(Path.Combine(folder.Root, "out", "old.docx"), "word/document"));
            }
        }

        [Fact]
        public async Task APdfIsEditedThroughWordAndKeepsItsName()
        {
            using (var folder = new TestFolder())
            {
                string docx = Engine.Docx(Path.Combine(folder.Sub("make"), "my.report.docx"), "old text");
                string input = Path.Combine(folder.Sub("in"), "my.report.pdf");
                Assert.Equal("", new ConvertToPdf().convertToPdf(docx, input, new object(), false, null, null, null));
                ExcelReader reader = await Engine.Run(input, Engine.Settings(folder.Sub("out")), Engine.Find("old", "new"));
                Assert.Equal(0, reader.numberOfErrors);
                Assert.True(File.Exists(Path.Combine(folder.Root, "out", "my.report.pdf")));
            }
        }

        [Fact]
        public async Task OutputIsAlsoConvertedToPdf()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Docx(Path.Combine(folder.Sub("in"), "report.docx"), "old text");
                localSettings settings = Engine.Settings(folder.Sub("out"));
                settings.ConvertToPdf = true;
                settings.PDFWatermark = "DRAFT";
                ExcelReader reader = await Engine.Run(input, settings, Engine.Find("old", "new"));
                Assert.Equal(0, reader.numberOfErrors);
                string pdf = Path.Combine(folder.Root, "out", "report.pdf");
                Assert.StartsWith("%PDF", File.ReadAllText(pdf).Substring(0, 4));
                Assert.Contains("Converted to pdf", File.ReadAllText(Path.Combine(folder.Root, "in", "log.csv")));
            }
        }
    }
}
