using LorsaNex;
using OpenMcdf;
using SollaTra.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace SollaTra.Tests
{
    public class FindReplaceRuleTests
    {
        private static async Task<string> replaceInDocx(string body, params parameters[] parms)
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Docx(Path.Combine(folder.Sub("in"), "doc.docx"), body);
                await Engine.Run(input, Engine.Settings(folder.Sub("out")), parms);
                string output = Path.Combine(folder.Root, "out", "doc.docx");
                return File.Exists(output) ? Engine.Text(output, "word/document") : body;
            }
        }

        [Fact]
        public async Task WholeWordReplacesOnlyWholeWordsUpToTheLastOne()
        {
            parameters p = Engine.Find("hello", "hi");
            p.wholeWordMustMatch = true;
            Assert.Equal("othello says hi", await replaceInDocx("othello says hello", p));
        }

        [Fact]
        public async Task CaseIsMatchedUnlessCaseInsensitive()
        {
            Assert.Equal("Old new", await replaceInDocx("Old old", Engine.Find("old", "new")));
            parameters p = Engine.Find("old", "new");
            p.caseInsensitive = true;
            Assert.Equal("new new", await replaceInDocx("Old old", p));
        }

        [Fact]
        public async Task WildcardsMatchAnyCharacterAndKeepOtherCharactersLiteral()
        {
            parameters p = Engine.Find("rep?rt.docx", "summary");
            p.WildCardsFind = true;
            Assert.Equal("see summary or reportXdocx", await replaceInDocx("see report.docx or reportXdocx", p));
        }

        [Fact]
        public async Task RegularExpressionsReplaceWithGroups()
        {
            parameters p = Engine.Find(@"(\d+) units", "$1 pieces");
            p.RegExpFind = true;
            p.RegExpReplace = true;
            Assert.Equal("Order 12 pieces and 7 pieces", await replaceInDocx("Order 12 units and 7 units", p));
            p.caseInsensitive = true;
            Assert.Equal("Order 12 pieces and 7 pieces", await replaceInDocx("Order 12 units and 7 UNITS", p));
        }

        [Fact]
        public async Task TextAndCustomTypesAreKnownByUpperCaseExtensionsToo()
        {
            using (var folder = new TestFolder())
            {
                try
                {
                    Util._customDocsInput = "log";
                    foreach (string name in new[] { "NOTES.TXT", "EVENTS.LOG" })
                    {
                        string input = Path.Combine(folder.Sub("in"), name);
                        File.WriteAllText(input, "old entry");
                        ExcelReader reader = await Engine.Run(input, Engine.Settings(folder.Sub("out")), Engine.Find("old", "new"));
                        Assert.Equal(0, reader.numberOfErrors);
                        Assert.Equal("new entry", File.ReadAllText(Path.Combine(folder.Root, "out", name)).TrimEnd());
                    }
                }
                finally
                {
                    Util._customDocsInput = "";
                }
            }
        }

        [Fact]
        public async Task FollowCaseKeepsTheCaseOfTheFoundText()
        {
            parameters p = Engine.Find("abc", "xyzxyzxyz");
            p.caseInsensitive = true;
            p.FollowCase = true;
            Assert.Equal("Call xyzxyzxyz or Xyzxyzxyz or XYZXYZXYZ now", await replaceInDocx("Call abc or Abc or ABC now", p));
        }

        [Fact]
        public async Task EquivalentsFindEveryListedVariant()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Docx(Path.Combine(folder.Sub("in"), "doc.docx"), "don\u2019t stop");
                localSettings settings = Engine.Settings(folder.Sub("out"));
                settings.ApplyEquiv = true;
                settings.EquivList = "'|\u2019";
                await Engine.Run(input, settings, Engine.Find("don't", "do not"));
                Assert.Equal("do not stop", Engine.Text(Path.Combine(folder.Root, "out", "doc.docx"), "word/document"));
            }
        }

        [Fact]
        public async Task ATypedSpaceFindsEveryNonBreakingSpace()
        {
            Assert.Equal("X and X", await replaceInDocx("a\u00A0b and a\u00A0b", Engine.Find("a b", "X")));
        }

        [Fact]
        public async Task RemovingTextRemovesNeighbouringOccurrencesToo()
        {
            Assert.Equal("ab", await replaceInDocx("a--b", Engine.Find("-", "")));
        }

        [Fact]
        public async Task FormatFiltersChooseTheRunsAndFormatChangesAreApplied()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Package(Path.Combine(folder.Sub("in"), "doc.docx"),
                    "word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t xml:space=\"preserve\">plain old, </w:t></w:r><w:r><w:rPr><w:i/></w:rPr><w:t>italic old</w:t></w:r>"
                        + "<w:r><w:rPr><w:i w:val=\"0\"/></w:rPr><w:t xml:space=\"preserve\"> upright old</w:t></w:r><w:r><w:rPr><w:vertAlign w:val=\"superscript\"/><w:lang w:val=\"en-US\"/></w:rPr><w:t xml:space=\"preserve\"> sup old</w:t></w:r></w:p></w:body></w:document>");
                parameters p = Engine.Find("old", "new");
                p.ItalicsPre = "Y";
                p.BoldPost = "Y";
                ExcelReader reader = await Engine.Run(input, Engine.Settings(folder.Sub("out")), p);
                Assert.Equal(1, reader.numberOfSubstitutions);
                string output = Path.Combine(folder.Root, "out", "doc.docx");
                Assert.Equal("plain old, italic new upright old sup old", Engine.Text(output, "word/document"));
                Assert.Contains("<w:r><w:rPr><w:b /><w:i /></w:rPr><w:t>new</w:t></w:r>", Engine.Entry(output, "word/document.xml"));
                parameters ignoringCase = Engine.Find("O.D", "new");
                ignoringCase.RegExpFind = true;
                ignoringCase.caseInsensitive = true;
                ignoringCase.ItalicsPre = "Y";
                await Engine.Run(input, Engine.Settings(folder.Sub("regexout")), ignoringCase);
                Assert.Equal("plain old, italic new upright old sup old", Engine.Text(Path.Combine(folder.Root, "regexout", "doc.docx"), "word/document"));
                parameters superscript = Engine.Find("old", "new");
                superscript.VerticalAlignSuperscriptPre = "Y";
                await Engine.Run(input, Engine.Settings(folder.Sub("supout")), superscript);
                Assert.Equal("plain old, italic old upright old sup new", Engine.Text(Path.Combine(folder.Root, "supout", "doc.docx"), "word/document"));
                // Removing text: the plain occurrence the filter passes over is left behind, and the run ends.
                string removal = Engine.Package(Path.Combine(folder.Sub("removal"), "doc.docx"),
                    "word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t xml:space=\"preserve\">plain old, </w:t></w:r><w:r><w:rPr><w:i/></w:rPr><w:t>old</w:t></w:r></w:p></w:body></w:document>");
                parameters italicRemoved = Engine.Find("old", "");
                italicRemoved.ItalicsPre = "Y";
                Task<ExcelReader> removing = Task.Run(() => Engine.Run(removal, Engine.Settings(folder.Sub("removalout")), italicRemoved));
                Assert.Same(removing, await Task.WhenAny(removing, Task.Delay(60000)));
                Assert.Equal(1, (await removing).numberOfSubstitutions);
                Assert.Equal("plain old, ", Engine.Text(Path.Combine(folder.Root, "removalout", "doc.docx"), "word/document"));

                string slide = Engine.Package(Path.Combine(folder.Sub("slides"), "deck.pptx"),
                    "ppt/slides/slide1.xml", "<p:sld xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\"><p:cSld><p:spTree><p:sp><p:txBody><a:p><a:r><a:rPr lang=\"en-US\"/><a:t>plain old</a:t></a:r></a:p></p:txBody></p:sp></p:spTree></p:cSld></p:sld>");
                parameters notHighlighted = Engine.Find("old", "new");
                notHighlighted.HighlightColorPre = "N";
                notHighlighted.HighlightColorIdPre = "#FFFFFF00";
                await Engine.Run(slide, Engine.Settings(folder.Sub("slidesout")), notHighlighted);
                Assert.Equal("plain new", Engine.Text(Path.Combine(folder.Root, "slidesout", "deck.pptx"), "ppt/slides"));
            }
        }

        [Fact]
        public async Task AParagraphMarkInTheReplacementSplitsTheParagraphAndKeepsItsLink()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Docx(Path.Combine(folder.Sub("in"), "doc.docx"), "one old ");
                using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument doc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(input, true))
                {
                    doc.MainDocumentPart.Document.Body.GetFirstChild<W.Paragraph>().Append(new W.Hyperlink(new W.Run(new W.Text("link"))) { Anchor = "top" });
                }
                await Engine.Run(input, Engine.Settings(folder.Sub("out")), Engine.Find("old", "two{{/p}}three"));
                System.Xml.Linq.XElement body = System.Xml.Linq.XElement.Parse(Engine.Entry(Path.Combine(folder.Root, "out", "doc.docx"), "word/document.xml"));
                Assert.Equal(new[] { "one two", "three link" }, body.Descendants().Where(e => e.Name.LocalName == "p").Select(e => e.Value));
                Assert.Equal("link", body.Descendants().Single(e => e.Name.LocalName == "hyperlink").Value);
            }
        }

        [Fact]
        public async Task ReplacesAnExcelSharedString()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Package(Path.Combine(folder.Sub("in"), "book.xlsx"),
                    "xl/sharedStrings.xml", "<sst xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" count=\"2\" uniqueCount=\"2\"><si><t>old value</t></si><si><r><t>keep</t></r><r><rPr><b/></rPr><t> old</t></r></si></sst>",
                    "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData><row r=\"1\"><c r=\"A1\" t=\"s\"><v>0</v></c><c r=\"B1\" t=\"s\"><v>1</v></c>"
                        + "<c r=\"C1\"><f>Table1[old]&amp;\"say \"\"old\"\"\"&amp;\"[\"&amp;A1</f></c></row></sheetData></worksheet>");
                parameters p = Engine.Find("old", "new");
                p.ExcelFormula = true;
                ExcelReader reader = await Engine.Run(input, Engine.Settings(folder.Sub("out")), p);
                Assert.Equal(4, reader.numberOfSubstitutions);
                Assert.Equal("new valuekeep new", Engine.Text(Path.Combine(folder.Root, "out", "book.xlsx"), "xl/sharedStrings"));
                // In a formula, quoted literals keep their doubled quotes and a bracket inside a literal loses no text.
                Assert.Contains("<f>Table1[new]&amp;\"say \"\"new\"\"\"&amp;\"[\"&amp;A1</f>", Engine.Entry(Path.Combine(folder.Root, "out", "book.xlsx"), "xl/worksheets/sheet1.xml"));
            }
        }

        [Fact]
        public async Task ReplacesTextOnAPowerPointSlide()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Package(Path.Combine(folder.Sub("in"), "deck.pptx"),
                    "ppt/slides/slide1.xml", "<p:sld xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\"><p:cSld><p:spTree><p:sp><p:txBody><a:bodyPr/><a:p><a:r><a:rPr lang=\"en-US\"/><a:t>old title</a:t></a:r></a:p></p:txBody></p:sp></p:spTree></p:cSld></p:sld>");
                ExcelReader reader = await Engine.Run(input, Engine.Settings(folder.Sub("out")), Engine.Find("old", "new"));
                Assert.Equal(1, reader.numberOfSubstitutions);
                Assert.Equal("new title", Engine.Text(Path.Combine(folder.Root, "out", "deck.pptx"), "ppt/slides"));
            }
        }

        [Fact]
        public async Task ReplacesTextInAVisioShape()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Package(Path.Combine(folder.Sub("in"), "plan.vsdx"),
                    "visio/pages/page1.xml", "<PageContents xmlns=\"http://schemas.microsoft.com/office/visio/2012/main\"><Shapes><Shape ID=\"1\" Type=\"Shape\"><Text>old shape</Text></Shape>"
                        + "<Shape ID=\"2\" Type=\"Group\"><Section N=\"Character\"><Row IX=\"0\"><Cell N=\"Font\" V=\"4\" F=\"Inh\"/><Cell N=\"Color\" V=\"#ff0000\"/></Row></Section>"
                        + "<Text><cp IX=\"0\"/>old one <cp IX=\"0\"/>old two</Text><Shapes><Shape ID=\"3\" Type=\"Shape\"><Text>old three</Text></Shape></Shapes></Shape></Shapes></PageContents>");
                localSettings settings = Engine.Settings(folder.Sub("out"));
                settings.GlobalFontNameHeadingMajor = "Arial";
                ExcelReader reader = await Engine.Run(input, settings, Engine.Find("old", "new"));
                Assert.Equal(4, reader.numberOfSubstitutions);
                Assert.Equal("new shapenew one new twonew three", Engine.Text(Path.Combine(folder.Root, "out", "plan.vsdx"), "visio/pages"));
                Assert.Contains("<Cell N=\"Color\" V=\"#ff0000\"", Engine.Entry(Path.Combine(folder.Root, "out", "plan.vsdx"), "visio/pages/page1.xml"));
                // A colour filter passes over the formatted text of another colour or none.
                parameters blue = Engine.Find("old", "new");
                blue.FontColorPre = "Y";
                blue.FontColorIdPre = "#0000FF";
                reader = await Engine.Run(input, Engine.Settings(folder.Sub("blueout")), blue);
                Assert.Equal(0, reader.numberOfErrors);
                Assert.Equal("new shapeold one old twoold three", Engine.Text(Path.Combine(folder.Root, "blueout", "plan.vsdx"), "visio/pages"));
            }
        }

        [Fact]
        public async Task SkipsAPasswordProtectedFileWithAnError()
        {
            using (var folder = new TestFolder())
            {
                string input = Path.Combine(folder.Sub("in"), "secret.docx");
                using (RootStorage root = RootStorage.Create(input))
                {
                    root.CreateStream("EncryptionInfo").Write(new byte[] { 4, 0, 4, 0 }, 0, 4);
                    root.CreateStream("EncryptedPackage").Write(new byte[16], 0, 16);
                }
                ExcelReader reader = await Engine.Run(input, Engine.Settings(folder.Sub("out")), Engine.Find("old", "new"));
                Assert.Equal(1, reader.numberOfErrors);
                Assert.Contains("password protected", File.ReadAllText(Path.Combine(folder.Root, "in", "log.csv")));
                Assert.Empty(Directory.GetFiles(Path.Combine(folder.Root, "out")));
            }
        }
    }
}
