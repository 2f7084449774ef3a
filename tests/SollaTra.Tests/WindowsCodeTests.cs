/*
 * Tests the code behind the windows by calling it the way the windows and MainPage do, against
 * temporary folders built by TestFolder. Some tests build Office Open XML packages with
 * Engine.Package or Engine.Docx, read them back through Util, and then run Engine.Run or
 * ProgramRun.run to write changed copies into an "out" folder. Others check that parameters,
 * selected files, folders and settings written through SettingsDataAccess survive closing and
 * reopening the database. Each test that opens the database disposes its context before leaving
 * the folder's using block.
 */
using LorsaNex;
using LorsaNex.Common;
using SollaTra.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace SollaTra.Tests
{
    /// <summary>
    /// The code under the windows, called as the windows and MainPage call it.
    /// </summary>
    public class WindowsCodeTests
    {
        /// <summary>
        /// The wordprocessingml namespace declaration, spliced into each hand-written w: root
        /// element so its w: prefixes resolve.
        /// </summary>
        private const string W = "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"";

        /// <summary>
        /// Opens the settings database under the folder's "program" subfolder, which serves as the
        /// startup folder.
        /// </summary>
        private static SettingsDataAccess openDatabase(TestFolder folder)
        {
            string startup = folder.Sub("program");
            if (!File.Exists(Path.Combine(startup, "CleanDB.sdf"))) File.Copy(Path.Combine(AppContext.BaseDirectory, "CleanDB.sdf"), Path.Combine(startup, "CleanDB.sdf"));
            return SettingsDataAccess.open(startup, OFDRerrors.error_handler);
        }

        /// <summary>
        /// Builds a document package whose core properties give the creator and whose custom
        /// properties give a "Project" value. Both arguments go into the XML text as they are, so
        /// they must be plain text without markup characters.
        /// </summary>
        private static string withProperties(string path, string creator, string project)
        {
            return Engine.Package(path,
                "docProps/core.xml", "<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:creator>" + creator + "</dc:creator></cp:coreProperties>",
                "docProps/custom.xml", "<Properties xmlns=\"http://schemas.openxmlformats.org/officeDocument/2006/custom-properties\" xmlns:vt=\"http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes\"><property fmtid=\"{D5CDD505-2E9C-101B-9397-08002B2CF9AE}\" pid=\"2\" name=\"Project\"><vt:lpwstr>" + project + "</vt:lpwstr></property></Properties>",
                "word/document.xml", "<w:document " + W + "><w:body/></w:document>");
        }

        [Fact]
        public void DocumentPropertiesOfTheSelectedFilesMakeTheUniquePropertyList()
        {
            using (var folder = new TestFolder())
            {
                SettingsDataAccess db = openDatabase(folder);
                List<xmlBySchemaCategory> catalogue = db.getXmlBySchemaCategory();
                List<DocumentPropertyChanges> values = new List<DocumentPropertyChanges>();
                string dir = folder.Sub("docs");
                foreach (var (name, creator) in new[] { ("a.docx", "Ann"), ("b.docx", "Ann"), ("c.docx", "Bob") })
                {
                    // Each call appends this file's property values to the shared list, so after
                    // the loop it holds an Author and a Project value for each of the three files.
                    Util.readOfficeDocProperties(new specificFilesSelected() { path = withProperties(Path.Combine(dir, name), creator, "Apollo") }, values, "documentproperties", catalogue, db, false);
                }
                List<UniquePropertyList> unique = new List<UniquePropertyList>();
                foreach (DocumentPropertyChanges value in values)
                {
                    // Values that are equal and belong to the same catalogue entry are merged into
                    // one unique entry, which gathers the file names.
                    Util.createUniqueProperty(value.OldValue, catalogue.First(c => c.Id == value.XmlSchemaId), unique, value.fileName, "");
                }
                // Ann wrote a.docx and b.docx, giving a count of 2; Bob wrote only c.docx; all
                // three files carry Project=Apollo, giving 3. The creator element is listed under
                // the label "Author".
                Assert.Equal(new[] { "Author=Ann:2", "Author=Bob:1", "Project=Apollo:3" }, unique.Select(u => $"{u.displayLabel}={u.OldValue}:{u.fileNames.Count}").OrderBy(s => s));
                // Reading the same custom property from three files adds a single catalogue entry
                // for it, not one per file.
                Assert.Single(db.getXmlBySchemaCategory(), c => c.type == "custom.xml" && c.element == "Project");
                // Removes the custom.xml entries that reading the documents added to the
                // catalogue.
                db.deleteCusomXmlSchemaByCategory("documentproperties");
                Assert.DoesNotContain(db.getXmlBySchemaCategory(), c => c.type == "custom.xml");
                // Releases the database context before the using block disposes the folder.
                db._context.Dispose();
            }
        }

        [Fact]
        public async Task FontsAreReadInPointsWithTheStyleTheyBelongToAndMatchInTheRun()
        {
            using (var folder = new TestFolder())
            {
                SettingsDataAccess db = openDatabase(folder);
                List<xmlBySchemaCategory> catalogue = db.getXmlBySchemaCategory();
                // The defaults give Calibri with w:sz 22, and the Heading1 style gives Cambria.
                // WordprocessingML stores sizes in half-points, so 22 means 11 points.
                string path = Engine.Package(Path.Combine(folder.Sub("docs"), "styles.docx"),
                    "word/styles.xml", "<w:styles " + W + "><w:docDefaults><w:rPrDefault><w:rPr><w:rFonts w:ascii=\"Calibri\"/><w:sz w:val=\"22\"/></w:rPr></w:rPrDefault></w:docDefaults>"
                        + "<w:style w:styleId=\"Heading1\"><w:rPr><w:rFonts w:ascii=\"Cambria\"/></w:rPr></w:style></w:styles>");
                List<DocumentPropertyChanges> fonts = new List<DocumentPropertyChanges>();
                // readOfficeFonts is asynchronous; Wait blocks until every font value has been
                // added to the list.
                Util.readOfficeFonts(new specificFilesSelected() { path = path }, fonts, "fonts", catalogue, new AsyncObservableCollection<UniquePropertyList>(), db, false).Wait();
                // Fonts from a named style carry that style's id, while the defaults carry the
                // name from setDefaultStyleName. The size is read as 11 (22 half-points halved),
                // not as the stored 22.
                Assert.Equal(new[] { "70 Cambria Heading1", "70 Calibri " + Util.setDefaultStyleName("word/styles.xml"), "72 11 " + Util.setDefaultStyleName("word/styles.xml") }.OrderBy(s => s),
                    fonts.Select(f => $"{f.XmlSchemaId} {f.OldValue} {f.ContainerElement}").OrderBy(s => s));
                // A size row made from the value read (in points) matches in the run.
                DocumentPropertyChanges size = fonts.Single(f => f.XmlSchemaId == 72);
                // Only the row with id 72, whose value is "11", is turned into a find-and-replace
                // row from 11 to 14.
                parameters row = Engine.Find(size.OldValue, "14");
                row.XmlSchemaId = 72;
                // The container element ties the row to the default style that the size was read
                // from.
                row.ContainerElement = size.ContainerElement;
                // The font row goes in the last list; the other parameter lists stay empty so no
                // other change touches the file.
                await Engine.Run(path, Engine.Settings(folder.Sub("out")), new List<parameters>(), new List<parameters>(), catalogue, new List<parameters>(), new List<parameters>() { row });
                using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(folder.Root, "out", "styles.docx")))
                using (StreamReader styles = new StreamReader(zip.GetEntry("word/styles.xml").Open()))
                {
                    // The 14 points entered are written back in half-points: 14 × 2 = 28.
                    Assert.Contains("<w:sz w:val=\"28\"", styles.ReadToEnd());
                }
                db._context.Dispose();
            }
        }

        [Fact]
        public void TemplateRowsBecomeParameters()
        {
            // Starts from the default parameter for the documentproperties category and fills it
            // one template column at a time.
            parameters p = LorsaNexUtil.createDefaultParameter("documentproperties");
            string[] headers = { "schema", "element", "text to find", "regex find", "wildcard find", "text to replace", "regex replace", "wildcard replace", "case insensitive", "whole word" };
            string[] cells = { "core-properties", "Author", "An+", "TRUE", "True", "Bob", "FALSE", "\"FALSE\"", "true", "FALSE" };
            // Each header names the field its cell goes to. Boolean cells are accepted as "TRUE",
            // "True" or "true".
            for (int i = 0; i < headers.Length; i++) Util.importRecordLogic(headers[i], p, cells[i]);
            Util.finalizeParameterRecord(p);
            // The wildcard find cell reads True, yet the record ends with WildCardsFind false and
            // RegExpFind true. When both are set, regex find is the one that stays.
            Assert.Equal(("An+", "Bob", true, false, true, false), (p.TextToFind, p.TextToReplace, p.RegExpFind, p.WildCardsFind, p.caseInsensitive, p.wholeWordMustMatch));
        }

        [Fact]
        public void TheXlsxTemplateReaderGivesTheCellsByColumn()
        {
            using (var folder = new TestFolder())
            {
                // The second shared string is split across two runs, which are expected to be
                // joined into "text to find". Row 1 has cells in A and C but none in B. Row 2 has
                // an inline string in A and a bare number in C.
                string path = Engine.Package(Path.Combine(folder.Root, "template.xlsx"),
                    "xl/sharedStrings.xml", "<sst xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><si><t>schema</t></si><si><r><t>text to </t></r><r><t>find</t></r></si></sst>",
                    "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData><row r=\"1\"><c r=\"A1\" t=\"s\"><v>0</v></c><c r=\"C1\" t=\"s\"><v>1</v></c></row>"
                        + "<row r=\"2\"><c r=\"A2\" t=\"inlineStr\"><is><t>core-properties</t></is></c><c r=\"C2\"><v>12.5</v></c></row></sheetData></worksheet>");
                using (ZipArchive zip = ZipFile.OpenRead(path))
                {
                    // Each row's cells are laid out by column position, so a missing cell shows up
                    // as a null gap and not as a shift of the cells after it.
                    List<List<Excel.Cell>> rows = Excel.Workbook.Worksheets(zip).First().Rows.Select(r => r.Cells.ToList()).ToList();
                    // Shared string indexes 0 and 1 resolve to their text, and the missing B1
                    // stays null.
                    Assert.Equal(new[] { "schema", null, "text to find" }, rows[0].Select(c => c?.Text));
                    Assert.Null(rows[1][1]);
                    // Column indexes start at 1 for column A, and text cells are not amounts.
                    Assert.Equal((1, "core-properties", false), (rows[1][0].ColumnIndex, rows[1][0].Text, rows[1][0].IsAmount));
                    // A numeric cell keeps its text form in Value ("12.5") and is flagged as an
                    // amount.
                    Assert.Equal((3, "12.5", true), (rows[1][2].ColumnIndex, rows[1][2].Value, rows[1][2].IsAmount));
                }
            }
        }

        [Fact]
        public void ParametersAndSelectedFilesAreSavedAndReloaded()
        {
            using (var folder = new TestFolder())
            {
                SettingsDataAccess db = openDatabase(folder);
                parameters kept = Engine.Find("a", "b"), dropped = Engine.Find("c", "d");
                db.writeMultipleParameter(kept);
                db.writeMultipleParameter(dropped);
                // Writing gives each new row an id, and later rows get larger ids.
                Assert.True(kept.id > 0 && dropped.id > kept.id);
                kept.TextToReplace = "B";
                parameters added = Engine.Find("e", "f");
                db.upsertMultipleParameters(new List<parameters>() { kept, added }, "text");
                Folders docs = new Folders() { folder = "/docs", useFolder = true };
                db.writeFolder(docs);
                var files = new ObservableCollection<specificFilesSelected>() { new specificFilesSelected() { path = "/docs/a.docx", useFile = true, FolderId = docs.Id }, new specificFilesSelected() { path = "/other/b.docx", useFile = true } };
                db.writeSelectedFilesList(files);
                // Clears useFile for the second file only; the first file stays selected.
                db.writeSelectedFile(files[1].Id, false);
                db._context.Dispose();

                // Reopening reads what the earlier context saved, which shows the changes were
                // stored and not just held in memory.
                db = openDatabase(folder);
                Assert.Equal(new[] { "a>B", "e>f" }, db.loadParameters().OrderBy(p => p.id).Select(p => p.TextToFind + ">" + p.TextToReplace));
                Assert.Equal(new[] { "/docs/a.docx True", "/other/b.docx False" }, db.loadSelectedFiles().OrderBy(f => f.path).Select(f => f.path + " " + f.useFile));
                // Deleting the folder also removes the selected file that pointed to it through
                // FolderId, while the file with no folder stays.
                db.deleteFolderById(db.loadFolders().Single().Id);
                Assert.Empty(db.loadFolders());
                Assert.Equal(new[] { "/other/b.docx" }, db.loadSelectedFiles().Select(f => f.path));
                db._context.Dispose();
            }
        }

        [Fact]
        public async Task TheRunScansTheChosenFoldersAndProcessesTheSelectedFiles()
        {
            using (var folder = new TestFolder())
            {
                string docs = folder.Sub("docs");
                Engine.Docx(Path.Combine(docs, "one.docx"), "old one");
                Engine.Docx(Path.Combine(folder.Sub(Path.Combine("docs", "sub")), "two.docx"), "old two");
                File.WriteAllText(Path.Combine(docs, "notes.txt"), "old notes");
                localSettings settings = Engine.Settings(folder.Sub("out"));
                // With word documents chosen and the folder depth left as Engine.Settings sets it,
                // the scan finds one.docx and sub/two.docx but skips notes.txt.
                settings.CBword = true;
                List<Folders> folders = new List<Folders>() { new Folders() { Id = 1, folder = docs, useFolder = true } };
                var files = new ObservableCollection<specificFilesSelected>();
                ProgramRun.scanFolders(settings, folders, files);
                Assert.Equal(2, files.Count);

                ProgramRun run = new ProgramRun();
                string log = Path.Combine(folder.Root, "run.csv");
                // One find row, "old" to "new", is applied to every selected file. The folders
                // list is passed as well, so output paths can follow the input tree.
                await run.run(settings, new List<parameters>() { Engine.Find("old", "new") }, new List<parameters>(), new List<xmlBySchemaCategory>(), new List<parameters>(), new List<parameters>(), folders, files, log);
                // Two files are processed with one substitution each and no errors.
                Assert.Equal((2, 2, 0), (run.filesProcessed, run.numberOfSubstitutions, run.numberOfErrors));
                Assert.Equal("new one", Engine.Text(Path.Combine(folder.Root, "out", "one.docx"), "word/document"));
                // A file from a subfolder is written into the same subfolder under "out".
                Assert.Equal("new two", Engine.Text(Path.Combine(folder.Root, "out", "sub", "two.docx"), "word/document"));
                // The run log has one "Completed successfully" line per processed file.
                Assert.Equal(2, File.ReadAllLines(log).Count(l => l.Contains("Completed successfully")));

                // A new scan drops what the chosen types and depth no longer take in.
                settings.CBfolderDepth = false;
                // Rescanning into the same collection removes sub/two.docx, which depth no longer
                // reaches, instead of only adding new files.
                ProgramRun.scanFolders(settings, folders, files);
                Assert.Equal(new[] { "one.docx" }, files.Select(f => f.displayName));
                settings.CBword = false;
                settings.CBtext = true;
                // Switching from word documents to text files swaps the selection to notes.txt.
                ProgramRun.scanFolders(settings, folders, files);
                Assert.Equal(new[] { "notes.txt" }, files.Select(f => f.displayName));

                // A folder that cannot be read keeps its files, and the error is logged.
                Directory.Move(docs, docs + "-away");
                // Clears the error list first, so the check below sees only what this scan
                // reports.
                OFDRerrors.clear_errors();
                ProgramRun.scanFolders(settings, folders, files);
                // The folder is gone, yet the earlier selection is kept rather than emptied.
                Assert.Equal(new[] { "notes.txt" }, files.Select(f => f.displayName));
                Assert.Contains(OFDRerrors.errorlist, e => e.Contains("Error reading folder"));
            }
        }

        [Fact]
        public async Task ConvertToPdfIsSwitchedOnInMainPageAndKeptForTheRun()
        {
            // MainPage's "Convert to PDF" check box is bound to the setting.
            using (ResourceReader resources = new ResourceReader(typeof(ProgramRun).Assembly.GetManifestResourceStream("SollaTra.g.resources")))
            {
                // The page's baml resource is searched for the binding path text, which shows the
                // check box is bound to localSettings.ConvertToPdf.
                resources.GetResourceData("src/mainpage.baml", out _, out byte[] baml);
                Assert.Contains("localSettings.ConvertToPdf", Encoding.UTF8.GetString(baml));
            }
            using (var folder = new TestFolder())
            {
                SettingsDataAccess db = openDatabase(folder);
                // loadSettings returns the settings object that saveSettings then stores, so the
                // flag is set on it directly.
                db.loadSettings().ConvertToPdf = true;
                db.saveSettings();
                db._context.Dispose();
                db = openDatabase(folder);
                // The flag is read back from a fresh connection, so it must have been saved.
                localSettings settings = db.loadSettings();
                db._context.Dispose();
                // Only the output folder is changed after reloading, so ConvertToPdf comes from
                // the database.
                settings.OutputFolder = folder.Sub("out");
                string input = Engine.Docx(Path.Combine(folder.Sub("docs"), "memo.docx"), "old text");
                ProgramRun run = new ProgramRun();
                // No folders are passed; the single file is given directly with its type and name.
                await run.run(settings, new List<parameters>() { Engine.Find("old", "new") }, new List<parameters>(), new List<xmlBySchemaCategory>(), new List<parameters>(), new List<parameters>(),
                    new List<Folders>(), new[] { new specificFilesSelected() { path = input, displayName = "memo.docx", docType = ".docx", useFile = true } }, Path.Combine(folder.Root, "run.csv"));
                // A PDF named after the input document is written to the output folder.
                Assert.True(File.Exists(Path.Combine(folder.Root, "out", "memo.pdf")));
            }
        }

        [Fact]
        public async Task AConnectionStringReadForTheWindowIsReplacedByTheRun()
        {
            using (var folder = new TestFolder())
            {
                SettingsDataAccess db = openDatabase(folder);
                List<xmlBySchemaCategory> catalogue = db.getXmlBySchemaCategory();
                string docs = folder.Sub("docs");
                // The workbook holds only a connections part whose dbPr connection string names
                // the old server.
                string book = Engine.Package(Path.Combine(docs, "data.xlsx"),
                    "xl/connections.xml", "<connections xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><connection id=\"1\" name=\"sales\" type=\"1\"><dbPr connection=\"Data Source=oldserver\" command=\"select 1\"/></connection></connections>");
                specificFilesSelected file = new specificFilesSelected() { path = book, displayName = "data.xlsx", docType = ".xlsx", useFile = true };
                List<DocumentPropertyChanges> values = new List<DocumentPropertyChanges>();
                // Reading with the connection-strings category turns the connection string into a
                // property value with its catalogue id.
                Util.readOfficeDocProperties(file, values, MainPage.ConnectionStringsCategory, catalogue, db, false);
                DocumentPropertyChanges connection = values.Single(v => v.OldValue == "Data Source=oldserver");
                // The row as the window makes it for the value, with the replacement entered.
                parameters row = LorsaNexUtil.createDefaultParameter(MainPage.ConnectionStringsCategory, true);
                row.XmlSchemaId = connection.XmlSchemaId.Value;
                row.TextToFind = connection.OldValue;
                row.TextToReplace = "Data Source=newserver";
                db.writeMultipleParameter(row);
                // Writing and then upserting under the connection-strings category leaves this row
                // stored with that type.
                db.upsertMultipleParameters(new List<parameters>() { row }, MainPage.ConnectionStringsCategory);
                List<parameters> stored = db.loadParameters();
                db._context.Dispose();

                ProgramRun run = new ProgramRun();
                // The stored rows are split by type: document-property rows and connection-string
                // rows go to their own lists.
                await run.run(Engine.Settings(folder.Sub("out")), new List<parameters>(), stored.Where(p => p.type == MainPage.DocumentPropertiesCategory).ToList(), catalogue,
                    stored.Where(p => p.type == MainPage.ConnectionStringsCategory).ToList(), new List<parameters>(), new List<Folders>(), new[] { file }, Path.Combine(folder.Root, "run.csv"));
                // One connection string was replaced.
                Assert.Equal(1, run.connectionStringChanges);
                using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(folder.Root, "out", "data.xlsx")))
                using (StreamReader connections = new StreamReader(zip.GetEntry("xl/connections.xml").Open()))
                {
                    // The copy in "out" carries the new server in the connection attribute.
                    Assert.Contains("connection=\"Data Source=newserver\"", connections.ReadToEnd());
                }
            }
        }
    }
}
