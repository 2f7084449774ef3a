/*
 * These tests copy the CleanDB.sdf template into a temporary program folder and open the settings
 * database from there. They check four things: the first open creates the user database, raising
 * the template's version carries settings, parameters, folders and selected files into the new
 * database, a template that lacks a table leaves the user database at its old version, and a
 * forced open sets the old file aside. Each test disposes the context before reopening. A last
 * test checks how carried rows become settings and parameter objects.
 */
using LorsaNex;
using LorsaNex.Common;
using SollaTra.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Dynamic;
using System.IO;
using System.Linq;
using Xunit;

namespace SollaTra.Tests
{
    public class SettingsDatabaseTests
    {
        private static string startupWithTemplate(TestFolder folder)
        {
            string startup = folder.Sub("program");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "CleanDB.sdf"), Path.Combine(startup, "CleanDB.sdf"));
            return startup;
        }

        /// <summary>
        /// Pooling is off so the file is released when the connection is disposed. The alsoRun text
        /// runs in the same command after the UPDATE, which lets a test also change the template's
        /// schema.
        /// </summary>
        private static void setTemplateVersion(string startup, string version, string alsoRun = "")
        {
            using (var connection = new SQLiteConnection(string.Format("Data Source={0};Pooling=False", Path.Combine(startup, "CleanDB.sdf"))))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "UPDATE dbVersion SET version = @version;" + alsoRun;
                    command.Parameters.AddWithValue("@version", version);
                    command.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void FirstStartCreatesTheDatabaseAndAVersionChangeKeepsTheUsersValues()
        {
            using (var folder = new TestFolder())
            {
                string startup = startupWithTemplate(folder);
                SettingsDataAccess db = SettingsDataAccess.open(startup, OFDRerrors.error_handler);
                // If open returns null, the assertion message lists the errors collected while
                // opening.
                Assert.True(db != null, string.Join("\n", OFDRerrors.errorlist));
                Assert.True(File.Exists(Path.Combine(createDatabaseConnection.userFilePath, SettingsDataAccess.DatabaseName)));
                localSettings settings = db.loadSettings();
                Assert.Equal(".*", settings.TBfileMask);
                settings.OutputFolder = "/out";
                settings.CBword = true;
                settings.GlobalFontSize = 12;
                settings._PDFWatermarkFontSize = 40;
                settings.ReplaceVBsourceFile = "/macros.xlsm";
                parameters p = LorsaNexUtil.createDefaultParameter("text", true);
                p.TextToFind = "old";
                p.TextToReplace = "new";
                p.VerticalAlignSuperscriptPre = "Y";
                db._context.parameters.Add(p);
                // The first folder is deleted before the file is saved. The test then checks that
                // the selected file still refers to the kept folder's Id after the carry.
                Folders deleted = new Folders() { folder = "/deleted", useFolder = true }, docs = new Folders() { folder = "/docs", useFolder = true };
                db.writeFolder(deleted);
                db.writeFolder(docs);
                db.deleteFolderById(deleted.Id);
                db.writeSelectedFilesList(new System.Collections.ObjectModel.ObservableCollection<specificFilesSelected>() { new specificFilesSelected() { path = "/docs/a.docx", useFile = true, FolderId = docs.Id } });
                db.saveSettings();
                // The context must be disposed before the template is edited and the database is
                // reopened.
                db._context.Dispose();

                // Setting the template to version "2" makes the next open treat it as a newer
                // template and carry the user's rows into it.
                setTemplateVersion(startup, "2");
                db = SettingsDataAccess.open(startup, OFDRerrors.error_handler);
                Assert.Equal("2", db._context.dbVersion.Single().version);
                settings = db.loadSettings();
                Assert.Equal("/out", settings.OutputFolder);
                Assert.True(settings.CBword);
                Assert.Equal(12, settings.GlobalFontSize);
                // The value was written through _PDFWatermarkFontSize and is read back through
                // PDFWatermarkFontSize.
                Assert.Equal(40, settings.PDFWatermarkFontSize);
                Assert.Equal("/macros.xlsm", settings.ReplaceVBsourceFile);
                parameters carried = db.loadParameters().Single();
                Assert.Equal("old", carried.TextToFind);
                // Body was never set directly; its true value comes from createDefaultParameter
                // and must survive the carry.
                Assert.True(carried.Body);
                Assert.Equal("Y", carried.VerticalAlignSuperscriptPre);
                Assert.Equal(db.loadFolders().Single().Id, db.loadSelectedFiles().Single().FolderId);
                db._context.Dispose();

                // A template that cannot take the carried rows leaves the user's database as it was.
                setTemplateVersion(startup, "3", "DROP TABLE specificFilesSelected;");
                db = SettingsDataAccess.open(startup, OFDRerrors.error_handler);
                // The version stays "2" and the selected file is still there, so the failed
                // upgrade changed nothing.
                Assert.Equal("2", db._context.dbVersion.Single().version);
                Assert.Equal("/docs/a.docx", db.loadSelectedFiles().Single().path);
                db._context.Dispose();
            }
        }

        [Fact]
        public void ForcedOverwriteSetsTheOldDatabaseAsideAndStartsClean()
        {
            using (var folder = new TestFolder())
            {
                string startup = startupWithTemplate(folder);
                SettingsDataAccess db = SettingsDataAccess.open(startup, OFDRerrors.error_handler);
                db.loadSettings().OutputFolder = "/out";
                db.saveSettings();
                db._context.Dispose();

                // The third argument forces an overwrite. OutputFolder falls back to "", and
                // exactly one SeltevanExcelDB file without the .sdf extension holds the old data.
                db = SettingsDataAccess.open(startup, OFDRerrors.error_handler, true);
                Assert.Equal("", db.loadSettings().OutputFolder);
                Assert.Single(Directory.GetFiles(createDatabaseConnection.userFilePath, "SeltevanExcelDB*"), f => !f.EndsWith(".sdf"));
                db._context.Dispose();
            }
        }

        [Fact]
        public void CarriedRowsKeepOnlyKnownKeysAndExactTrue()
        {
            // An ExpandoObject used as a dictionary gives a row of column names and loosely typed
            // values.
            IDictionary<string, object> row = new ExpandoObject();
            row["Id"] = 7;
            row["CBexcel"] = "True";
            row["CBword"] = "true";
            row["PDFWatermarkFondSize"] = 33;
            row["ProcessEfficiency"] = "fast";
            row["NoSuchColumn"] = "x";
            localSettings settings = LorsaNexUtil.UpdateLocalSettingsFromDictionary(row);
            // Id is not carried, so 7 becomes 0.
            Assert.Equal(0, settings.Id);
            Assert.True(settings.CBexcel);
            // Only the exact text "True" turns a flag on; "true" leaves CBword false.
            Assert.False(settings.CBword);
            // The key is spelled PDFWatermarkFondSize, and its 33 lands in _PDFWatermarkFontSize.
            Assert.Equal(33, settings._PDFWatermarkFontSize);
            // "fast" cannot be parsed as a number, so the default 1.5 stays. The unknown
            // NoSuchColumn key is ignored.
            Assert.Equal(1.5, settings.ProcessEfficiency);
            Assert.Equal(".*", settings.TBfileMask);

            IDictionary<string, object> parameterRow = new ExpandoObject();
            parameterRow["Id"] = 9;
            parameterRow["TextToFind"] = DBNull.Value;
            parameterRow["XmlSchemaId"] = "1.5";
            parameters p = LorsaNexUtil.UpdateParametersFromDictionary(parameterRow);
            // The Id of 9 is dropped, and DBNull becomes an empty string. "1.5" does not fit the
            // integer XmlSchemaId, which stays 0, and keys the row lacks keep their defaults.
            Assert.Equal(0, p.id);
            Assert.Equal("", p.TextToFind);
            Assert.Equal(0, p.XmlSchemaId);
            Assert.Equal("text", p.type);
            Assert.Equal("A", p.BoldPre);
        }
    }
}
