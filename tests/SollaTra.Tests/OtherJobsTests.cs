/*
 * Covers the jobs beyond plain text replacement. Each test builds a package entry by entry, runs
 * it through the engine or through ProgramRun, and reads single entries back to check the XML.
 * Changes aimed at a particular part, such as connections, document properties and style fonts,
 * carry an XmlSchemaId that selects a row of the catalogue read from CleanDB.sdf, and go into one
 * of the parameter lists of the longer Engine.Run overload. The image test fills the static Util
 * lists that the run reads and empties them again in a finally block. Folder scanning and backups
 * are checked by the files they leave on disk.
 */
using LorsaNex;
using SollaTra.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace SollaTra.Tests
{
    public class OtherJobsTests
    {
        /// <summary>
        /// Namespace declarations pasted into the hand-written XML below: W binds the w prefix and
        /// R the r prefix.
        /// </summary>
        private const string W = "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"";
        private const string R = "xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"";

        /// <summary>
        /// The catalogue of changeable values as the program has it: from the clean template.
        /// </summary>
        private static List<xmlBySchemaCategory> catalogue(TestFolder folder)
        {
            // CleanDB.sdf is copied from the test output folder into a fresh program folder, so
            // each test opens its own copy.
            string startup = folder.Sub("program");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "CleanDB.sdf"), Path.Combine(startup, "CleanDB.sdf"));
            SettingsDataAccess db = SettingsDataAccess.open(startup, OFDRerrors.error_handler);
            List<xmlBySchemaCategory> list = db.getXmlBySchemaCategory();
            // The list is read out first; the context is then disposed, which closes its
            // connection.
            db._context.Dispose();
            return list;
        }

        [Fact]
        public async Task ReplacesHyperlinkTargets()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Package(Path.Combine(folder.Sub("in"), "links.docx"),
                    "word/_rels/document.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId9\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink\" Target=\"http://example.com/old/page\" TargetMode=\"External\"/>"
                        + "<Relationship Id=\"rId10\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink\" Target=\"My%20Docs/old.docx\" TargetMode=\"External\"/></Relationships>",
                    "word/document.xml", "<w:document " + W + " " + R + "><w:body><w:p><w:hyperlink r:id=\"rId9\"><w:r><w:t>a link</w:t></w:r></w:hyperlink></w:p></w:body></w:document>");
                // The regular expression "o(l)d" matches "old" once in each of the two targets,
                // giving two substitutions; the link text "a link" has no match.
                parameters p = Engine.Find("o(l)d", "new");
                p.RegExpFind = true;
                ExcelReader reader = await Engine.Run(input, Engine.Settings(folder.Sub("out")), p);
                Assert.Equal(2, reader.numberOfSubstitutions);
                string rels = Engine.Entry(Path.Combine(folder.Root, "out", "links.docx"), "word/_rels/document.xml.rels");
                Assert.Contains("Target=\"http://example.com/new/page\"", rels);
                // The relative target keeps its %20 escape but comes back with a backslash before
                // the file name.
                Assert.Contains("Target=\"My%20Docs\\new.docx\"", rels);
            }
        }

        [Fact]
        public async Task ReplacesDataConnectionStrings()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Package(Path.Combine(folder.Sub("in"), "data.xlsx"),
                    "xl/connections.xml", "<connections xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><connection id=\"1\" name=\"sales\" type=\"1\"><dbPr connection=\"Provider=SQLOLEDB;Data Source=oldserver\" command=\"select 1\"/></connection></connections>");
                parameters change = Engine.Find("oldserver", "newserver");
                // The id selects a catalogue row; with the change in the fourth list, the count
                // checked is connectionStringChanges.
                change.XmlSchemaId = 60;
                ExcelReader reader = await Engine.Run(input, Engine.Settings(folder.Sub("out")), new List<parameters>(), new List<parameters>(), catalogue(folder),
                    new List<parameters>() { change }, new List<parameters>());
                // One connection changed: the new server name is in the dbPr connection attribute,
                // and the rest of the string stays.
                Assert.Equal(1, reader.connectionStringChanges);
                Assert.Contains("connection=\"Provider=SQLOLEDB;Data Source=newserver\"", Engine.Entry(Path.Combine(folder.Root, "out", "data.xlsx"), "xl/connections.xml"));
            }
        }

        [Fact]
        public async Task ChangesCoreAndCustomPropertiesAndTheFileDate()
        {
            using (var folder = new TestFolder())
            {
                // The package rels already use rId2 and the document's rels use rId1, so a new
                // package-level relationship must take a different id.
                string input = Engine.Package(Path.Combine(folder.Sub("in"), "props.docx"),
                    "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"xml\" ContentType=\"application/xml\"/></Types>",
                    "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId2\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>",
                    "word/_rels/document.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles\" Target=\"styles.xml\"/></Relationships>",
                    "docProps/core.xml", "<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:creator>Old Author</dc:creator></cp:coreProperties>",
                    "word/document.xml", "<w:document " + W + "><w:body><w:p><w:r><w:t>text</w:t></w:r></w:p></w:body></w:document>");
                List<xmlBySchemaCategory> schema = catalogue(folder);
                // An extra catalogue row, id 900, describes a custom property named Project in
                // custom.xml, a part the package does not have yet.
                schema.Add(new xmlBySchemaCategory() { Id = 900, xmlPartName = "custom.xml", element = "Project", Attribute = "", ContainerProperty = "Properties", schema = "custom-properties", type = "custom.xml", nameSpace = "", elementValue = "", category = "documentproperties" });
                // ".*" replaces whatever text the creator and date hold; an empty find is used for
                // the title and Project, which have no value in the input, and the assertions show
                // both are created.
                parameters author = Engine.Find(".*", "New Author"), title = Engine.Find("", "New Title"), project = Engine.Find("", "Apollo & Co"), modified = Engine.Find(".*", "2020-01-02T03:04:05Z");
                author.XmlSchemaId = 13;
                title.XmlSchemaId = 11;
                project.XmlSchemaId = 900;
                modified.XmlSchemaId = 7;
                modified.entireCellMustMatch = true;
                // The property changes go in the second list, with the extended catalogue beside
                // them.
                ExcelReader reader = await Engine.Run(input, Engine.Settings(folder.Sub("out")), new List<parameters>(), new List<parameters>() { author, title, project, modified }, schema,
                    new List<parameters>(), new List<parameters>());
                string output = Path.Combine(folder.Root, "out", "props.docx");
                string core = Engine.Entry(output, "docProps/core.xml");
                Assert.Contains("<dc:creator>New Author</dc:creator>", core);
                // The core part had no title; the run adds a dc:title element holding the new
                // text.
                Assert.Contains(">New Title</dc:title>", core);
                // The modified date is written with the W3CDTF type attribute.
                Assert.Contains("<dcterms:modified xsi:type=\"dcterms:W3CDTF\">2020-01-02T03:04:05Z</dcterms:modified>", core);
                // The custom part is created, and the ampersand in the value is escaped as &amp;.
                Assert.Contains("name=\"Project\"><vt:lpwstr>Apollo &amp; Co</vt:lpwstr>", Engine.Entry(output, "docProps/custom.xml"));
                // The new relationship takes an id that no other one has.
                Assert.Contains("<Relationship Id=\"rId3\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties\" Target=\"docProps/custom.xml\"", Engine.Entry(output, "_rels/.rels"));
                // The custom-properties relationship goes in the package rels only, not in the
                // document's rels, and the content types list the new part.
                Assert.DoesNotContain("custom.xml", Engine.Entry(output, "word/_rels/document.xml.rels"));
                Assert.Contains("/docProps/custom.xml", Engine.Entry(output, "[Content_Types].xml"));
                // The modified date also becomes the output file's last write time, read back here
                // in UTC.
                Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), File.GetLastWriteTimeUtc(output));
                // One change is counted for the document although four properties were set.
                Assert.Equal(1, reader.documentPropertyChanges);
            }
        }

        [Fact]
        public async Task AnExistingCustomPropertyIsChangedOnceAndTheDateGoesOnTheWrittenFile()
        {
            using (var folder = new TestFolder())
            {
                // The input sits in in/sub and already has a Project property with the value
                // Hermes.
                string input = Engine.Package(Path.Combine(folder.Sub(Path.Combine("in", "sub")), "props.docx"),
                    "docProps/custom.xml", "<Properties xmlns=\"http://schemas.openxmlformats.org/officeDocument/2006/custom-properties\" xmlns:vt=\"http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes\"><property fmtid=\"{D5CDD505-2E9C-101B-9397-08002B2CF9AE}\" pid=\"2\" name=\"Project\"><vt:lpwstr>Hermes</vt:lpwstr></property></Properties>",
                    "word/document.xml", "<w:document " + W + "><w:body><w:p><w:r><w:t>text</w:t></w:r></w:p></w:body></w:document>");
                List<xmlBySchemaCategory> schema = catalogue(folder);
                schema.Add(new xmlBySchemaCategory() { Id = 900, xmlPartName = "custom.xml", element = "Project", Attribute = "", ContainerProperty = "Properties", schema = "custom-properties", type = "custom.xml", nameSpace = "", elementValue = "", category = "documentproperties" });
                parameters project = Engine.Find("", "Zeus"), modified = Engine.Find(".*", "2020-01-02T03:04:05Z");
                project.XmlSchemaId = 900;
                modified.XmlSchemaId = 7;
                modified.entireCellMustMatch = true;
                // The Folders entry with id 1 is the in folder; with it the output lands in
                // out/sub, keeping the path below in.
                List<Folders> folders = new List<Folders>() { new Folders() { Id = 1, folder = Path.Combine(folder.Root, "in") } };
                DateTime date = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
                await Engine.Run(input, Engine.Settings(folder.Sub("out")), new List<parameters>(), new List<parameters>() { project, modified }, schema, new List<parameters>(), new List<parameters>(), false, folders, 1);
                string output = Path.Combine(folder.Root, "out", "sub", "props.docx");
                // Exactly one Project property, holding the new value: the existing one is
                // changed, not joined by a second.
                Assert.Single(System.Xml.Linq.XElement.Parse(Engine.Entry(output, "docProps/custom.xml")).Elements(), p => (string)p.Attribute("name") == "Project" && p.Value == "Zeus");
                Assert.Equal(date, File.GetLastWriteTimeUtc(output));

                // The second run writes over the input: there is no output folder, the backup goes
                // in the same folder and the boolean argument is true, so the modified date lands
                // on the input file itself.
                localSettings settings = Engine.Settings("");
                settings.BackupInTheSameFolder = true;
                await Engine.Run(input, settings, new List<parameters>(), new List<parameters>() { project, modified }, schema, new List<parameters>(), new List<parameters>(), true, folders, 1);
                Assert.Equal(date, File.GetLastWriteTimeUtc(input));
            }
        }

        [Fact]
        public async Task SetsTheGlobalFontAndReplacesAStyleFont()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Package(Path.Combine(folder.Sub("in"), "fonts.docx"),
                    "word/styles.xml", "<w:styles " + W + "><w:docDefaults><w:rPrDefault><w:rPr><w:rFonts w:ascii=\"Calibri\" w:hAnsi=\"Calibri\"/><w:sz w:val=\"22\"/></w:rPr></w:rPrDefault></w:docDefaults>"
                        + "<w:style w:type=\"paragraph\" w:styleId=\"Heading1\"><w:rPr><w:rFonts w:ascii=\"Cambria\" w:hAnsi=\"Cambria\"/></w:rPr></w:style></w:styles>");
                localSettings settings = Engine.Settings(folder.Sub("out"));
                settings.GlobalFontName = "Arial";
                // Word's w:sz counts half-points, so 24 is twelve points; the Excel part below
                // expects sz 12 from the same setting.
                settings.GlobalFontSize = 24;
                // Cambria becomes Georgia only inside the Heading1 style, through catalogue row 70
                // and the fifth list.
                parameters heading = Engine.Find("Cambria", "Georgia");
                heading.XmlSchemaId = 70;
                heading.ContainerElement = "Heading1";
                await Engine.Run(input, settings, new List<parameters>(), new List<parameters>(), catalogue(folder), new List<parameters>(), new List<parameters>() { heading });
                string styles = Engine.Entry(Path.Combine(folder.Root, "out", "fonts.docx"), "word/styles.xml");
                // The defaults get Arial in both the ascii and hAnsi attributes, and size 24.
                Assert.Contains("<w:rFonts w:ascii=\"Arial\" w:hAnsi=\"Arial\"", styles);
                Assert.Contains("<w:sz w:val=\"24\"", styles);
                // In the style only w:ascii changes; w:hAnsi keeps Cambria.
                Assert.Contains("<w:rFonts w:ascii=\"Georgia\" w:hAnsi=\"Cambria\"", styles);

                string book = Engine.Package(Path.Combine(folder.Sub("book"), "book.xlsx"),
                    "xl/styles.xml", "<styleSheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><fonts count=\"2\"><font><sz val=\"11\"/><name val=\"Calibri\"/></font><font><b/><sz val=\"11\"/><name val=\"Calibri\"/></font></fonts>"
                        + "<cellXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\"/></cellXfs></styleSheet>",
                    "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData><row r=\"1\"><c r=\"A1\"><v>1</v></c></row></sheetData></worksheet>",
                    "xl/theme/theme1.xml", "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"><a:themeElements><a:fontScheme name=\"Office\"><a:majorFont><a:latin typeface=\"Calibri Light\"/></a:majorFont>"
                        + "<a:minorFont><a:latin typeface=\"Calibri\"/></a:minorFont></a:fontScheme></a:themeElements></a:theme>");
                // With an empty catalogue and empty lists, only the global font settings act on
                // the workbook.
                await Engine.Run(book, settings, new List<parameters>(), new List<parameters>(), new List<xmlBySchemaCategory>(), new List<parameters>(), new List<parameters>());
                string excelStyles = Engine.Entry(Path.Combine(folder.Root, "out", "book.xlsx"), "xl/styles.xml");
                // A third font is appended after the two already there: size 12, theme colour 1,
                // Arial.
                Assert.Contains("<font> <sz val=\"12\" /><color theme=\"1\" /><name val=\"Arial\" /></font></fonts>", excelStyles);
                // Fonts 0 and 1 existed, so the new font is index 2; the cell format now uses it,
                // with applyFont set.
                Assert.Contains("<xf numFmtId=\"0\" fontId=\"2\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyFont=\"1\"/></cellXfs>", excelStyles);
                // Every column from 1 to 16384 and cell A1 take style 1, the cell format after the
                // original one at index 0.
                Assert.Contains("<cols> <col max=\"16384\" min=\"1\" width=\"8.7265625\" style=\"1\" /></cols><sheetData><row r=\"1\"><c r=\"A1\" s=\"1\"", Engine.Entry(Path.Combine(folder.Root, "out", "book.xlsx"), "xl/worksheets/sheet1.xml"));
                string theme = Engine.Entry(Path.Combine(folder.Root, "out", "book.xlsx"), "xl/theme/theme1.xml");
                Assert.Contains("<a:majorFont><a:latin typeface=\"Calibri Light\"", theme);
                // In the theme only the minor font becomes Arial; the major font stays Calibri
                // Light.
                Assert.Contains("<a:minorFont><a:latin typeface=\"Arial\"", theme);
            }
        }

        [Fact]
        public async Task TheImagePlanIsReadFromTheFilesAndTheRunRemovesOrReplaces()
        {
            using (var folder = new TestFolder())
            {
                // Templates for the image references, filled by string.Format: a Word drawing, a
                // PowerPoint picture, an image relationship, a rels document, a header
                // relationship and a VML shape.
                string drawing = "<w:r><w:drawing><a:graphic><a:graphicData><a:blip r:embed=\"{0}\"/></a:graphicData></a:graphic></w:drawing></w:r>";
                string picture = "<p:pic><p:blipFill><a:blip r:embed=\"{0}\"/></p:blipFill><p:spPr><a:xfrm><a:off x=\"1\" y=\"2\"/><a:ext cx=\"3\" cy=\"4\"/></a:xfrm></p:spPr></p:pic>";
                string image = "<Relationship Id=\"{0}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/image\" Target=\"{1}\"/>";
                string relationships = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">{0}{1}{2}</Relationships>";
                string header = "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/header\" Target=\"header1.xml\"/>";
                string shape = "<w:r><w:pict><v:shape style=\"{0}\"><v:imagedata r:id=\"rId9\"/></v:shape></w:pict></w:r>";
                // A 2000000 by 2000000 EMU inline picture cropped 10% on the left and right, as
                // srcRect counts thousandths of a percent; it is used twice, on rId7 and rId8,
                // both pointing at image3.
                string cropped = "<w:r><w:drawing><wp:inline><wp:extent cx=\"2000000\" cy=\"2000000\"/><a:graphic><a:graphicData><pic:pic><pic:blipFill><a:blip r:embed=\"rId7\"/><a:srcRect l=\"10000\" r=\"10000\"/></pic:blipFill>"
                    + "<pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"2000000\" cy=\"2000000\"/></a:xfrm></pic:spPr></pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing></w:r>";
                // Document rels: rId1 is the header, rId5 to rId9 are images, and rId7 and rId8
                // share image3. The body holds "before ", drawings on rId5 and rId6, the two
                // cropped pictures, and two VML shapes on rId9, one with a height and one without;
                // numbering.xml uses image1 as a picture bullet through its own rels.
                string docx = Engine.Package(Path.Combine(folder.Sub("in"), "pictures.docx"),
                    "word/_rels/document.xml.rels", string.Format(relationships, header + string.Format(image, "rId5", "media/image1.png"), string.Format(image, "rId6", "media/image2.png"),
                        string.Format(image, "rId7", "media/image3.png") + string.Format(image, "rId8", "media/image3.png") + string.Format(image, "rId9", "media/image4.png")),
                    "word/document.xml", "<w:document " + W + " " + R + " xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\""
                        + " xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\" xmlns:v=\"urn:schemas-microsoft-com:vml\"><w:body><w:p><w:r><w:t>before </w:t></w:r>"
                        + string.Format(drawing, "rId5") + string.Format(drawing, "rId6") + "</w:p><w:p>" + cropped + cropped.Replace("rId7", "rId8") + "</w:p><w:p>"
                        + string.Format(shape, "width:100pt;height:50.5pt;mso-width-relative:margin") + string.Format(shape, "width:80pt") + "</w:p></w:body></w:document>",
                    "word/header1.xml", "<w:hdr " + W + "><w:p><w:r><w:t>a header</w:t></w:r></w:p></w:hdr>",
                    "word/_rels/numbering.xml.rels", string.Format(relationships, string.Format(image, "rId1", "media/image1.png"), "", ""),
                    "word/numbering.xml", "<w:numbering " + W + " " + R + " xmlns:v=\"urn:schemas-microsoft-com:vml\"><w:numPicBullet w:numPicBulletId=\"0\"><w:pict><v:shape><v:imagedata r:id=\"rId1\"/></v:shape></w:pict></w:numPicBullet>"
                        + "<w:abstractNum w:abstractNumId=\"0\"><w:lvl w:ilvl=\"0\"><w:lvlPicBulletId w:val=\"0\"/></w:lvl></w:abstractNum></w:numbering>",
                    "word/media/image1.png", "the document's own picture",
                    "word/media/image2.png", "the shared logo",
                    "word/media/image3.png", "a square picture, cropped",
                    "word/media/image4.png", "a picture drawn in VML");
                // The slide's image1 has the same bytes as the docx's image2, the shared logo,
                // while its name matches the docx's own image1.
                string pptx = Engine.Package(Path.Combine(folder.Sub("in"), "slides.pptx"),
                    "ppt/slides/_rels/slide1.xml.rels", string.Format(relationships, string.Format(image, "rId2", "../media/image1.png"), string.Format(image, "rId3", "../media/image2.png"), ""),
                    "ppt/slides/slide1.xml", "<p:sld xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" " + R + "><p:cSld><p:spTree>"
                        + string.Format(picture, "rId2") + string.Format(picture, "rId3") + "</p:spTree></p:cSld></p:sld>",
                    "ppt/media/image1.png", "the shared logo",
                    "ppt/media/image2.png", "the slide's own picture");
                localSettings settings = Engine.Settings(folder.Sub("out"));
                settings.RemoveHeader = true;
                // Both files are selected, each with its docType taken from the extension.
                List<specificFilesSelected> files = new[] { docx, pptx }.Select(f => new specificFilesSelected() { path = f, displayName = Path.GetFileName(f), docType = Path.GetExtension(f), useFile = true }).ToList();
                try
                {
                    // Five distinct images: the docx's own picture, the square, the VML picture
                    // and the slide's own picture, each in one source, and the logo, found in both
                    // packages by equal bytes though the names differ. image3 counts once although
                    // two relationships use it.
                    Util.readOfficeImages(files, settings.ImageTypes);
                    Assert.Equal(new[] { 1, 1, 1, 1, 2 }, Util.Images.Select(i => i.ImageSource.Count).OrderBy(n => n));
                    // As the window marks them: the document's own picture removed, the shared logo replaced with text,
                    // the cropped square replaced with a picture twice as wide as high, keeping its width, uncropped,
                    // and the VML picture replaced with it keeping its height, read in any culture.
                    Util.Images.Single(i => i.ImageFileNameInSource.Contains("word/media/image1.png")).RemoveImage = true;
                    ImageClass logo = Util.Images.Single(i => i.ImageSource.Count == 2);
                    logo.replaceWithText = "Logo & name";
                    logo.TargetFont = "Arial";
                    // A TargetFontSize of 12 points comes out as w:sz 24, in half-points, in the
                    // assertion below.
                    logo.TargetFontSize = "12";
                    ImageClass square = Util.Images.Single(i => i.ImageFileNameInSource.Contains("word/media/image3.png"));
                    string wide = Path.Combine(folder.Root, "wide.png");
                    // The same PNG bytes feed the file on disk and the memory streams; the size
                    // and resolution used for the replacement are the values set in the loop
                    // below.
                    byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAIAAAB7QOjdAAAADUlEQVR4nGP4z8AARAAI/gH/xp559wAAAABJRU5ErkJggg==");
                    File.WriteAllBytes(wide, png);
                    ImageClass drawn = Util.Images.Single(i => i.ImageFileNameInSource.Contains("word/media/image4.png"));
                    foreach (ImageClass replaced in new[] { square, drawn })
                    {
                        replaced.newImageMemoryStream = new MemoryStream(png);
                        replaced.NewImageFileName = wide;
                        replaced.newImageExtension = ".png";
                        replaced.NewImagePixelWidth = 2;
                        replaced.NewImagePixelHeight = 1;
                        replaced.NewImageDpiX = replaced.NewImageDpiY = 96;
                    }
                    // "W" keeps the width and takes the height from the new 2 by 1 pixel ratio:
                    // 2000000 × 1 / 2 = 1000000 EMU; removeCrop drops the srcRect.
                    square.ImageConvertionOption = "W";
                    square.removeCrop = true;
                    // "H" keeps the height: the VML shape 50.5pt high becomes 50.5 × 2 / 1 =
                    // 101.0pt wide.
                    drawn.ImageConvertionOption = "H";
                    Util.setOfficeDocsWithImageChanges();
                    ProgramRun run = new ProgramRun();
                    System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
                    // German culture writes decimals with a comma, so running under it checks that
                    // 50.5 is read and 101.0 written with a point.
                    System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                    try
                    {
                        // The run goes through ProgramRun with the selected files and its own log,
                        // run.csv, in the test root.
                        await run.run(settings, new List<parameters>(), new List<parameters>(), new List<xmlBySchemaCategory>(), new List<parameters>(), new List<parameters>(), new List<Folders>(), files,
                            Path.Combine(folder.Root, "run.csv"));
                    }
                    finally
                    {
                        System.Globalization.CultureInfo.CurrentCulture = culture;
                    }
                    Assert.Equal(0, run.numberOfErrors);
                    string output = Path.Combine(folder.Root, "out", "pictures.docx");
                    string document = Engine.Entry(output, "word/document.xml");
                    List<System.Xml.Linq.XElement> elements = System.Xml.Linq.XElement.Parse(document).Descendants().ToList();
                    // Of the four drawings, the one on rId5 is removed and the logo's is replaced
                    // with text; the two cropped ones stay.
                    Assert.Equal(2, elements.Count(e => e.Name.LocalName == "drawing"));
                    Assert.DoesNotContain("srcRect", document);
                    // Four elements with cx 2000000 and cy 1000000: the wp:extent and the a:ext of
                    // each of the two cropped pictures.
                    Assert.Equal(4, elements.Count(e => e.Attribute("cx")?.Value == "2000000" && e.Attribute("cy")?.Value == "1000000"));
                    // The first shape gets width 101.0pt beside its kept height and the rest of
                    // its style; the second, with no height, stays as it was.
                    Assert.Equal(new[] { "width:101.0pt;height:50.5pt;mso-width-relative:margin", "width:80pt" }, elements.Where(e => e.Name.LocalName == "shape").Select(e => e.Attribute("style").Value));
                    // Every relationship left points at a part of the package; the header's went with it.
                    System.Xml.Linq.XElement rels = System.Xml.Linq.XElement.Parse(Engine.Entry(output, "word/_rels/document.xml.rels"));
                    Assert.All(rels.Elements(), r => Assert.NotNull(Engine.Entry(output, "word/" + r.Attribute("Target").Value)));
                    // rId1, the header's, and rId5, the removed picture's, are gone; rId6 stays
                    // although its drawing became text.
                    Assert.Equal(new[] { "rId6", "rId7", "rId8", "rId9" }, rels.Elements().Select(r => r.Attribute("Id").Value));
                    // The text that replaces the logo's drawing is its own run, with Arial in
                    // three font attributes and size 24.
                    Assert.Contains("<w:r><w:rPr><w:rFonts w:ascii=\"Arial\" w:hAnsi=\"Arial\" w:cs=\"Arial\" /><w:sz w:val=\"24\" /><w:szCs w:val=\"24\" /></w:rPr><w:t xml:space=\"preserve\">Logo &amp; name</w:t></w:r>", document);
                    // image1.png leaves the package once both the drawing and the bullet that used
                    // it are gone.
                    Assert.Null(Engine.Entry(output, "word/media/image1.png"));
                    // The removed picture was also a list bullet: the bullet and the list level's reference to it are gone.
                    System.Xml.Linq.XElement numbering = System.Xml.Linq.XElement.Parse(Engine.Entry(output, "word/numbering.xml"));
                    // After the bullet goes, numbering.xml holds only the numbering, abstractNum
                    // and lvl elements, with no text.
                    Assert.Equal(new[] { "numbering", "abstractNum", "lvl" }, numbering.DescendantsAndSelf().Select(e => e.Name.LocalName));
                    Assert.Empty(numbering.Value);
                    // The square's part now holds the new PNG data; its first byte is not valid
                    // UTF-8, so it reads back as the replacement character before "PNG".
                    Assert.StartsWith("\uFFFDPNG", Engine.Entry(output, "word/media/image3.png"));
                    // The body text is "before " followed by the replacement text; the removed and
                    // replaced pictures add nothing.
                    Assert.Equal("before Logo & name", Engine.Text(output, "word/document"));
                    // The new text run is placed beside the other runs, not inside the run that
                    // held the drawing.
                    Assert.DoesNotContain(elements, e => e.Name.LocalName == "r" && e.Parent.Name.LocalName == "r");
                    string slides = Path.Combine(folder.Root, "out", "slides.pptx");
                    Assert.Equal("Logo & name", Engine.Text(slides, "ppt/slides"));
                    // On the slide the logo became text, and only the slide's own picture is left.
                    Assert.Single(System.Xml.Linq.XElement.Parse(Engine.Entry(slides, "ppt/slides/slide1.xml")).Descendants(), e => e.Name.LocalName == "pic");
                }
                finally
                {
                    // The static lists are emptied even when an assertion fails, since a later run
                    // would pick the marks up.
                    Util.Images = new List<ImageClass>();
                    Util.RelationXrefs = new List<ImageRelatioshipXref>();
                    Util.OfficeDocsWithImageChanges = new List<string>();
                }
            }
        }

        [Fact]
        public async Task FileNameParametersRenameTheOutput()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Docx(Path.Combine(folder.Sub("in"), "report draft.docx"), "unchanged");
                // Only the file name is searched: FileName on and Body off, so the body text stays
                // and the output folder holds only the renamed file.
                parameters rename = Engine.Find("draft", "final");
                rename.FileName = true;
                rename.Body = false;
                await Engine.Run(input, Engine.Settings(folder.Sub("out")), rename);
                Assert.Equal(new[] { "report final.docx" }, Directory.GetFiles(Path.Combine(folder.Root, "out")).Select(Path.GetFileName));
            }
        }

        [Fact]
        public async Task OutputKeepsTheInputSubfolders()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Docx(Path.Combine(folder.Sub(Path.Combine("in", "2024", "q1")), "memo.docx"), "old text");
                // The input's folder is passed as Folders id 1, so the subfolders below in are
                // rebuilt under out.
                await Engine.Run(input, Engine.Settings(folder.Sub("out")), new List<parameters>() { Engine.Find("old", "new") }, new List<parameters>(), new List<xmlBySchemaCategory>(),
                    new List<parameters>(), new List<parameters>(), false, new List<Folders>() { new Folders() { Id = 1, folder = Path.Combine(folder.Root, "in") } }, 1);
                Assert.Equal("new text", Engine.Text(Path.Combine(folder.Root, "out", "2024", "q1", "memo.docx"), "word/document"));
            }
        }

        [Fact]
        public void FolderScanningFindsTheChosenTypesAndNumbersNewEntries()
        {
            using (var folder = new TestFolder())
            {
                string root = folder.Sub("docs");
                Directory.CreateDirectory(Path.Combine(root, "sub"));
                // ~$a.docx, an Office lock-file name, and notes.txt must be skipped, while b.xlsx
                // lies in sub.
                foreach (string name in new[] { "a.docx", "~$a.docx", "notes.txt", Path.Combine("sub", "b.xlsx") }) File.WriteAllText(Path.Combine(root, name), "x");
                // The collection already holds an entry with Id 4 from another folder; new entries
                // are numbered after it.
                var selected = new ObservableCollection<specificFilesSelected>() { new specificFilesSelected() { Id = 4, path = "/elsewhere/old.docx", useFile = true } };
                // FolderId 3 is set on each entry found, and the ids continue from the highest one
                // there: after 4 come 5 and 6.
                new WalkDirectoryTreeDLL(root, true, new List<string>() { ".docx", ".xlsx" }, selected, true, 3, 0).startReading();
                Assert.Equal(new[] { "a.docx", "b.xlsx" }, selected.Skip(1).Select(s => s.displayName).OrderBy(n => n));
                Assert.All(selected.Skip(1), s => Assert.Equal(3, s.FolderId));
                Assert.Equal(new[] { 4, 5, 6 }, selected.Select(s => s.Id).OrderBy(i => i));

                var list = new List<specificFilesSelected>();
                // The other walker, on an empty list and with .docx only, leaves b.xlsx out and
                // starts numbering at 1.
                new WalkDirectoryTree4(root, true, new List<string>() { ".docx" }, list, true, 2).startReading();
                Assert.Equal(new[] { "a.docx" }, list.Select(s => s.displayName));
                Assert.Equal(1, list[0].Id);

                // Without subfolders the root's own files are read, whatever the case of their extension.
                File.WriteAllText(Path.Combine(root, "C.DOCX"), "x");
                File.WriteAllText(Path.Combine(root, "sub", "d.docx"), "x");
                list = new List<specificFilesSelected>();
                // With the second argument false, sub/d.docx is not read.
                new WalkDirectoryTree4(root, false, new List<string>() { ".docx" }, list, true, 2).startReading();
                Assert.Equal(new[] { "a.docx", "C.DOCX" }, list.Select(s => s.displayName).OrderBy(n => n));
            }
        }

        [Fact]
        public async Task OverwritingKeepsABackupOfTheOriginalAndLogsIt()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Docx(Path.Combine(folder.Sub("in"), "memo.docx"), "old text");
                localSettings settings = Engine.Settings("");
                settings.BackupInTheSameFolder = true;
                settings.PreserveOldFileDates = true;
                // The input's write time is set to a known UTC value, so PreserveOldFileDates can
                // be checked after the overwrite.
                DateTime written = new DateTime(2019, 5, 6, 7, 8, 9, DateTimeKind.Utc);
                File.SetLastWriteTimeUtc(input, written);
                // With no output folder and the boolean argument true, the result goes back onto
                // the input path.
                await Engine.Run(input, settings, new List<parameters>() { Engine.Find("old", "new") }, new List<parameters>(), new List<xmlBySchemaCategory>(),
                    new List<parameters>(), new List<parameters>(), true, new List<Folders>() { new Folders() { Id = 1, folder = Path.Combine(folder.Root, "in") } }, 1);
                Assert.Equal("new text", Engine.Text(input, "word/document"));
                // The rewritten input keeps its old write time.
                Assert.Equal(written, File.GetLastWriteTimeUtc(input));
                // Two backups hold the original text: one in a backup subfolder, and one beside
                // the input with " - Backup" before the extension.
                Assert.Equal("old text", Engine.Text(Path.Combine(folder.Root, "in", "backup", "memo.docx"), "word/document"));
                Assert.Equal("old text", Engine.Text(Path.Combine(folder.Root, "in", "memo - Backup.docx"), "word/document"));
                // The log beside the input records that the original was overwritten.
                Assert.Contains("ORIGINAL OVERWRITTEN", File.ReadAllText(Path.Combine(folder.Root, "in", "log.csv")));
            }
        }
    }
}
