using LorsaNex;
using LorsaNex.Common;
using LorsaNex.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace SollaTra.Common
{
    /// <summary>
    /// State and helpers shared by every ExcelReader of a run and by the windows.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Set to stop every reader and loop of the current run.
        /// </summary>
        public static volatile bool _cancelAllThreads = false;

        // File types by extension (with the dot). The _All lists hold the package and the old
        // binary extensions of each program; the _old lists the binary ones that are converted
        // first.
        public static List<string> _AllwordDocs = new List<string>() { ".docx", ".docm", ".dotx", ".dotm", ".doc", ".dot" };
        public static List<string> _AllexcelDocs = new List<string>() { ".xlsx", ".xlsm", ".xltx", ".xltm", ".xls" };
        public static List<string> _AllpptDocs = new List<string>() { ".pptx", ".pptm", ".potx", ".potm", ".ppsx", ".ppsm", ".ppt", ".pps", ".pot" };
        public static List<string> _AllvisioDocs = new List<string>() { ".vsdx", ".vsdm", ".vssx", ".vssm", ".vstx", ".vstm", ".vsd" };
        public static List<string> _AllVBexcelDocs = new List<string>() { ".xlsm" };
        public static List<string> _pdfdocs = new List<string>() { ".pdf" };
        public static List<string> _rtfdocs = new List<string>() { ".rtf" };
        public static List<string> _textDocs = new List<string>() { ".txt" };
        public static List<string> _oldWordDocs = new List<string>() { ".doc", ".dot" };
        public static List<string> _oldExcelDocs = new List<string>() { ".xls" };
        public static List<string> _oldpptDocs = new List<string>() { ".ppt", ".pps", ".pot" };
        public static List<string> _oldvisioDocs = new List<string>() { ".vsd" };
        public static List<string> _oldOfficeDocs = _oldWordDocs.Concat(_oldExcelDocs).Concat(_oldpptDocs).Concat(_oldvisioDocs).ToList();

        private static string _customDocsText = "";
        /// <summary>
        /// The user's own file types as typed, separated by commas, semicolons or spaces; the
        /// extensions in _customDocs follow it.
        /// </summary>
        public static string _customDocsInput
        {
            get { return _customDocsText; }
            set
            {
                _customDocsText = value ?? "";
                _customDocs = _customDocsText.Split(new char[] { ',', ';', ' ', '|' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => (p.StartsWith(".") ? p : "." + p).ToLower()).ToList();
            }
        }
        public static List<string> _customDocs = new List<string>();

        // The image plan of the run: the images to change and where each is referenced.
        public static List<ImageClass> Images = new List<ImageClass>();
        public static List<ImageRelatioshipXref> RelationXrefs = new List<ImageRelatioshipXref>();
        public static List<string> OfficeDocsWithImageChanges = new List<string>();

        /// <summary>
        /// Temporary files of the run, deleted when it ends.
        /// </summary>
        public static List<string> tempFileList = new List<string>();

        // The Office Compatibility Pack converters (Wordconv.exe, Excelcnv.exe, Ppcnvcom.exe).
        public static bool WordCompatibilityPackInstalled = false;
        public static string MSOCword = "";
        public static string MSOCexcel = "";
        public static string MSOCpowerPoint = "";

        private static readonly object _writeLock = new object();

        /// <summary>
        /// A deep copy, so a reader's changes never reach the lists other readers share.
        /// </summary>
        public static object CloneObject(object source)
        {
            if (source == null) return null;
            return JsonSerializer.Deserialize(JsonSerializer.Serialize(source, source.GetType()), source.GetType());
        }

        /// <summary>
        /// One log writer is shared by every reader, so each line is written under a lock.
        /// </summary>
        public static void WriteTextNoAsync(StreamWriter writer, string text)
        {
            lock (_writeLock)
            {
                writer.Write(text);
                writer.Flush();
            }
        }

        /// <summary>
        /// A new name in the run's temporary folder ("zalradex"), ending in the given text. With
        /// reserve the empty file is created, so no other reader is given the name.
        /// </summary>
        public static string getTempFileName(string extension, bool reserve = true)
        {
            string folder = Path.Combine(Path.GetTempPath(), "zalradex");
            Directory.CreateDirectory(folder);
            string name = Path.Combine(folder, Guid.NewGuid().ToString("N") + extension);
            if (reserve)
            {
                File.Create(name).Dispose();
            }
            return name;
        }

        /// <summary>
        /// A name beside the original that is not yet taken: "name - Backup.ext", then
        /// "name - Backup 2.ext" and so on.
        /// </summary>
        public static string getBackupFileName(string directory, string fileNameWithoutExtension, string extension)
        {
            string name = Path.Combine(directory, string.Format("{0} - Backup{1}", fileNameWithoutExtension, extension));
            for (int i = 2; GofrIo.Exists(name); i++)
            {
                name = Path.Combine(directory, string.Format("{0} - Backup {1}{2}", fileNameWithoutExtension, i, extension));
            }
            return name;
        }

        /// <summary>
        /// The drive ("C:") or share ("\\server\share") a path starts with; empty for a path on
        /// this machine's single root.
        /// </summary>
        public static string GetDriveOrShare(string path)
        {
            string root = Path.GetPathRoot(GofrIo.localPath(path)) ?? "";
            return root.TrimEnd('\\', '/');
        }

        /// <summary>
        /// The style a part's fonts belong to when it names none: the part's own name.
        /// </summary>
        public static string setDefaultStyleName(string entryFullName)
        {
            return string.Format("default:{0}", entryFullName);
        }

        /// <summary>
        /// "1" for a true value, "0" for a false one, else the default.
        /// </summary>
        public static string get0or1fromvalue(string value, string defaultValue)
        {
            switch ((value ?? "").Trim().ToLower())
            {
                case "1": case "true": case "yes": case "y": case "on": return "1";
                case "0": case "false": case "no": case "n": case "off": return "0";
                default: return defaultValue;
            }
        }

        private static readonly Dictionary<string, string> _highlightColors = new Dictionary<string, string>()
        {
            { "FFFF00", "yellow" }, { "00FF00", "green" }, { "00FFFF", "cyan" }, { "FF00FF", "magenta" },
            { "0000FF", "blue" }, { "FF0000", "red" }, { "000080", "darkBlue" }, { "008080", "darkCyan" },
            { "008000", "darkGreen" }, { "800080", "darkMagenta" }, { "800000", "darkRed" }, { "808000", "darkYellow" },
            { "808080", "darkGray" }, { "C0C0C0", "lightGray" }, { "000000", "black" }, { "FFFFFF", "white" }
        };

        /// <summary>
        /// The Word highlight name ("yellow", "darkBlue", ...) of a colour picker value such as
        /// "#FFFFFF00"; a colour Word has no name for gives "".
        /// </summary>
        public static string fromColorPickerTranslater(string colorId)
        {
            string rgb = (colorId ?? "").TrimStart('#').ToUpper();
            if (rgb.Length == 8) rgb = rgb.Substring(2);
            string name;
            return _highlightColors.TryGetValue(rgb, out name) ? name : "";
        }

        /// <summary>
        /// A copy of the element with every name reduced to its local name and no namespace
        /// declarations.
        /// </summary>
        public static XElement StripNamespaces(this XElement element)
        {
            return new XElement(element.Name.LocalName,
                element.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => new XAttribute(a.Name.LocalName, a.Value)),
                element.Nodes().Select(n => n is XElement ? ((XElement)n).StripNamespaces() : n));
        }

        private static readonly object _conversionLock = new object();

        /// <summary>
        /// Reads the values of the category's catalogue rows from one document: element values
        /// and attribute values of the parts the rows name, and (for the document properties)
        /// every custom property, which is added to the catalogue when it is new.
        /// </summary>
        public static void readOfficeDocProperties(specificFilesSelected file, List<DocumentPropertyChanges> values, string category, List<xmlBySchemaCategory> catalogue, SettingsDataAccess db, bool ignoreCompatibilityPack)
        {
            readValues(file, values, category, catalogue, db, ignoreCompatibilityPack, false);
        }

        /// <summary>
        /// Reads the fonts and sizes of the category's catalogue rows from one document, each with
        /// the style it belongs to (Util.setDefaultStyleName for values outside a style).
        /// </summary>
        public static Task readOfficeFonts(specificFilesSelected file, List<DocumentPropertyChanges> values, string category, List<xmlBySchemaCategory> catalogue,
            AsyncObservableCollection<UniquePropertyList> uniqueFonts, SettingsDataAccess db, bool ignoreCompatibilityPack)
        {
            readValues(file, values, category, catalogue, db, ignoreCompatibilityPack, true);
            return Task.CompletedTask;
        }

        private static void readValues(specificFilesSelected file, List<DocumentPropertyChanges> values, string category, List<xmlBySchemaCategory> catalogue, SettingsDataAccess db,
            bool ignoreCompatibilityPack, bool withStyles)
        {
            string converted = null;
            try
            {
                string package = file.path;
                string extension = Path.GetExtension(file.path).ToLower();
                if (_oldOfficeDocs.Contains(extension))
                {
                    converted = getTempFileName(extension == ".xls" ? (ignoreCompatibilityPack ? ".xlsm" : ".xlsx") : extension + "x", false);
                    string error = new ConvertToPdf().convertBinaryToXml(file.path, converted, _conversionLock, true, true, false, null, null, null);
                    if (!string.IsNullOrEmpty(error)) throw new InvalidOperationException(error);
                    package = converted;
                }
                List<xmlBySchemaCategory> rows;
                lock (catalogue) rows = catalogue.Where(r => r.category == category && !string.IsNullOrEmpty(r.xmlPartName) && r.type != "custom.xml").ToList();
                bool customProperties = rows.Any(r => (r.EntryFullName ?? "").StartsWith("docProps/"));
                List<DocumentPropertyChanges> found = new List<DocumentPropertyChanges>();
                using (ZipArchive zip = ZipFile.OpenRead(GofrIo.localPath(package)))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.FullName.EndsWith(".xml")))
                    {
                        List<xmlBySchemaCategory> partRows = rows.Where(r => entry.FullName.EndsWith(r.xmlPartName, StringComparison.OrdinalIgnoreCase)).ToList();
                        bool customPart = customProperties && entry.FullName == "docProps/custom.xml";
                        if (partRows.Count == 0 && !customPart) continue;
                        XElement root;
                        using (Stream stream = entry.Open()) root = XElement.Load(stream);
                        string style = setDefaultStyleName(entry.FullName);
                        foreach (XElement element in root.DescendantsAndSelf())
                        {
                            if (element.Name.LocalName == "style" && element.Attributes().Any(a => a.Name.LocalName == "styleId")) style = element.Attributes().First(a => a.Name.LocalName == "styleId").Value;
                            foreach (xmlBySchemaCategory row in partRows.Where(r => string.Compare(r.element, qualifiedName(element, element.Name), true) == 0))
                            {
                                string value = null;
                                if (string.IsNullOrEmpty(row.Attribute))
                                {
                                    if (!element.HasElements) value = element.Value;
                                }
                                else
                                {
                                    XAttribute attribute = element.Attributes().FirstOrDefault(a => string.Compare(qualifiedName(element, a.Name), row.Attribute, true) == 0);
                                    if (attribute != null) value = attribute.Value;
                                }
                                // Font sizes are shown in points, the unit the run compares in.
                                int fontSize;
                                if (isFontSizeType(row.type) && int.TryParse(value, out fontSize)) value = LorsaNexUtil.FormatIntegerFontSize(fontSize, row.type);
                                if (value != null) found.Add(new DocumentPropertyChanges() { category = category, XmlSchemaId = row.Id, OldValue = value, NewValue = "", fileName = file.path, ContainerElement = withStyles ? style : "" });
                            }
                        }
                        if (!customPart) continue;
                        foreach (XElement property in root.Elements().Where(e => e.Name.LocalName == "property" && e.Attribute("name") != null))
                        {
                            string name = property.Attribute("name").Value;
                            xmlBySchemaCategory row;
                            lock (catalogue)
                            {
                                row = catalogue.FirstOrDefault(r => r.category == category && r.type == "custom.xml" && r.element == name);
                                if (row == null)
                                {
                                    row = new xmlBySchemaCategory() { xmlPartName = "custom.xml", element = name, Attribute = "", ContainerProperty = "Properties", schema = "custom-properties", type = "custom.xml",
                                        nameSpace = "", elementValue = "", DisplayLabel = name, category = category, EntryFullName = "docProps/custom.xml" };
                                    db.writeXmlBySchemaCategory(row);
                                    catalogue.Add(row);
                                }
                            }
                            found.Add(new DocumentPropertyChanges() { category = category, XmlSchemaId = row.Id, OldValue = property.Elements().Select(v => v.Value).FirstOrDefault() ?? "", NewValue = "", fileName = file.path, ContainerElement = "" });
                        }
                    }
                }
                lock (values) values.AddRange(found);
            }
            catch (Exception e)
            {
                lock (OFDRerrors.fileReadingErrorList) OFDRerrors.fileReadingErrorList.Add(string.Format("Could not read {0}: {1}", file.path, e.Message));
            }
            finally
            {
                if (converted != null && File.Exists(converted)) File.Delete(converted);
            }
        }

        /// <summary>
        /// Builds the image plan from the selected Word, Excel and PowerPoint packages: every
        /// entry that imageTypes matches and a relationship points at. The same bytes in several
        /// places are one ImageClass holding each use; each relationship is one
        /// ImageRelatioshipXref. A file that cannot be read is listed in the reading errors.
        /// </summary>
        public static void readOfficeImages(IEnumerable<specificFilesSelected> files, string imageTypes)
        {
            Images = new List<ImageClass>();
            RelationXrefs = new List<ImageRelatioshipXref>();
            OfficeDocsWithImageChanges = new List<string>();
            Regex imageEntry = new Regex(imageTypes);
            List<string> packages = _AllwordDocs.Concat(_AllexcelDocs).Concat(_AllpptDocs).Except(_oldOfficeDocs).ToList();
            foreach (specificFilesSelected file in files.Where(f => f.useFile && packages.Contains(Path.GetExtension(f.path).ToLower())).ToList())
            {
                try
                {
                    using (ZipArchive zip = ZipFile.OpenRead(GofrIo.localPath(file.path)))
                    {
                        foreach (ZipArchiveEntry rels in zip.Entries.Where(e => e.FullName.EndsWith(".rels") && e.FullName.Contains("_rels/")).ToList())
                        {
                            XElement root;
                            using (Stream stream = rels.Open()) root = XElement.Load(stream);
                            // Targets are relative to the folder of the part the .rels belongs to.
                            Uri partFolder = new Uri("http://package/" + rels.FullName.Substring(0, rels.FullName.IndexOf("_rels/")));
                            foreach (XElement relationship in root.Elements().Where(e => e.Attribute("Target") != null && (string)e.Attribute("TargetMode") != "External"))
                            {
                                string target = relationship.Attribute("Target").Value;
                                string entryName = Uri.UnescapeDataString(new Uri(partFolder, target).AbsolutePath).TrimStart('/');
                                ZipArchiveEntry picture = zip.GetEntry(entryName);
                                if (picture == null || !imageEntry.IsMatch(entryName)) continue;
                                string id;
                                using (Stream stream = picture.Open()) id = Convert.ToHexString(SHA256.HashData(stream));
                                ImageClass image = Images.FirstOrDefault(i => i.ImageUniqueId == id);
                                if (image == null)
                                {
                                    image = new ImageClass() { ImageUniqueId = id, Extension = Path.GetExtension(entryName).ToLower(), newImageExtension = Path.GetExtension(entryName).ToLower() };
                                    Images.Add(image);
                                }
                                if (!Enumerable.Range(0, image.ImageSource.Count).Any(i => image.ImageSource[i] == file.path && image.ImageFileNameInSource[i] == entryName))
                                {
                                    image.ImageSource.Add(file.path);
                                    image.ImageFileNameInSource.Add(entryName);
                                    // The target from "media" on, as the engine matches it.
                                    image.contentTypeTarget.Add(entryName.Contains("media") ? entryName.Substring(entryName.IndexOf("media")) : entryName);
                                }
                                RelationXrefs.Add(new ImageRelatioshipXref() { ImageSource = file.path, OfficeId = (string)relationship.Attribute("Id"), EntryName = rels.FullName, ImageUniqueId = id, ImageFileNameInSource = entryName });
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    lock (OFDRerrors.fileReadingErrorList) OFDRerrors.fileReadingErrorList.Add(string.Format("Could not read {0}: {1}", file.path, e.Message));
                }
            }
        }

        /// <summary>
        /// Sets what the run does with each picture of the plan: its part is changed when it is
        /// removed or has a new image, and it is replaced with its replacement text when it has
        /// one. The documents of those pictures are the ones the run changes images in.
        /// </summary>
        public static void setOfficeDocsWithImageChanges()
        {
            foreach (ImageClass image in Images)
            {
                image.changed = image.RemoveImage || image.newImageMemoryStream != null;
                image.changedText = !string.IsNullOrEmpty(image.replaceWithText);
            }
            OfficeDocsWithImageChanges = Images.Where(i => i.changed || i.changedText).SelectMany(i => i.ImageSource).Distinct().ToList();
        }

        /// <summary>
        /// The catalogue types of font sizes, whose values the documents hold in their own units
        /// (LorsaNexUtil.FormatIntegerFontSize gives them in points).
        /// </summary>
        public static bool isFontSizeType(string type)
        {
            return type == "03" || type == "04" || type == "05" || type == "06";
        }

        /// <summary>
        /// The name as written in the part: "dc:creator", or "Company" in the default namespace.
        /// </summary>
        private static string qualifiedName(XElement element, XName name)
        {
            string prefix = name.Namespace == XNamespace.None ? null : element.GetPrefixOfNamespace(name.Namespace);
            return prefix == null ? name.LocalName : prefix + ":" + name.LocalName;
        }

        /// <summary>
        /// Adds the file to the entry of this property and value, or adds the entry.
        /// </summary>
        public static void createUniqueProperty(string oldValue, xmlBySchemaCategory property, List<UniquePropertyList> list, string fileName, string newValue)
        {
            addUniqueProperty(oldValue, property, list, fileName, newValue, "");
        }

        /// <summary>
        /// As createUniqueProperty, with the style the value belongs to as part of the key.
        /// </summary>
        public static void createUniquePropertyForObservableCollection(string oldValue, xmlBySchemaCategory property, AsyncObservableCollection<UniquePropertyList> list, string fileName, string newValue, string containerElement)
        {
            addUniqueProperty(oldValue, property, list, fileName, newValue, containerElement);
        }

        private static void addUniqueProperty(string oldValue, xmlBySchemaCategory property, ICollection<UniquePropertyList> list, string fileName, string newValue, string containerElement)
        {
            lock (list)
            {
                UniquePropertyList entry = list.FirstOrDefault(p => p.XmlSchemaId == property.Id && p.OldValue == oldValue && p.ContainerElement == containerElement);
                if (entry == null)
                {
                    entry = new UniquePropertyList() { id = list.Count, category = property.category, displayLabel = property.DisplayLabel, XmlSchemaId = property.Id, OldValue = oldValue, newValue = newValue, ContainerElement = containerElement };
                    list.Add(entry);
                }
                if (!entry.fileNames.Contains(fileName)) entry.fileNames.Add(fileName);
            }
        }

        /// <summary>
        /// Writes the values read, one line per file and property, to DocumentPropertiesByFile.csv
        /// in the per-user folder.
        /// </summary>
        public static void exportDocumentPropertiesByFile(List<DocumentPropertyChanges> values)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(Path.Combine(createDatabaseConnection.userFilePath, "DocumentPropertiesByFile.csv"), false, new System.Text.UTF8Encoding(true)))
                {
                    writer.WriteLine("\"File\",\"Category\",\"Property\",\"Style\",\"Value\"");
                    foreach (DocumentPropertyChanges value in values.ToList().OrderBy(p => p.fileName))
                    {
                        writer.WriteLine(string.Join(",", new[] { value.fileName, value.category, value.XmlSchemaId.ToString(), value.ContainerElement, value.OldValue }.Select(s => "\"" + (s ?? "").Replace("\"", "\"\"") + "\"")));
                    }
                }
            }
            catch (Exception e)
            {
                OFDRerrors.error_handler(string.Format("Could not export the document properties: {0}", e.Message), e, new StackTrace(true));
            }
        }

        /// <summary>
        /// Sets the parameter field of one template column (the lower-case headers Export to CSV
        /// writes). Schema and element choose the property and are read by the caller.
        /// </summary>
        public static void importRecordLogic(string columnId, parameters parameter, string cellValue)
        {
            bool flag = get0or1fromvalue(cellValue, "0") == "1";
            switch (columnId)
            {
                case "text to find": parameter.TextToFind = cellValue ?? ""; break;
                case "regex find": parameter.RegExpFind = flag; break;
                case "wildcard find": parameter.WildCardsFind = flag; break;
                case "text to replace": parameter.TextToReplace = cellValue ?? ""; break;
                case "regex replace": parameter.RegExpReplace = flag; break;
                case "wildcard replace": parameter.WildCardsReplace = flag; break;
                case "case insensitive": parameter.caseInsensitive = flag; break;
                case "whole word": parameter.wholeWordMustMatch = flag; break;
            }
        }

        /// <summary>
        /// An imported row reads its find and replace text either as a regular expression or as
        /// wildcards, and is an ordinary row, not a quick update.
        /// </summary>
        public static void finalizeParameterRecord(parameters parameter)
        {
            if (parameter.RegExpFind) parameter.WildCardsFind = false;
            if (parameter.RegExpReplace) parameter.WildCardsReplace = false;
            parameter.QuickUpdate = false;
        }

        public static Task WriteTextAsync(StreamWriter writer, string text)
        {
            return writer.WriteAsync(text);
        }

        /// <summary>
        /// Opens a help page (Help folder beside the program) in the viewer of the system.
        /// </summary>
        public static void showhelp(string topic)
        {
            try
            {
                string page = Path.Combine(AppContext.BaseDirectory, "Help", topic);
                if (!File.Exists(page))
                {
                    OFDRerrors.error_handler(string.Format("Help page not found: {0}", topic));
                    return;
                }
                Process.Start(new ProcessStartInfo(page) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                OFDRerrors.error_handler(string.Format("Could not open help {0}: {1}", topic, e.Message), e, new StackTrace(true));
            }
        }

        private static string hiddenMessagesFile
        {
            get { return Path.Combine(createDatabaseConnection.userFilePath, "HiddenMessages.txt"); }
        }

        /// <summary>
        /// Shows a tip (MessageWindow) near the given position, unless the user chose not to see
        /// it again.
        /// </summary>
        public static void showHelpMessage(int messageNumber, double top, double left)
        {
            if (File.Exists(hiddenMessagesFile) && File.ReadAllLines(hiddenMessagesFile).Contains(messageNumber.ToString())) return;
            new MessageWindow(messageNumber) { WindowStartupLocation = System.Windows.WindowStartupLocation.Manual, Top = top + 40, Left = left + 40 }.Show();
        }

        public static void dontShowHelpMessage(int messageNumber)
        {
            try
            {
                File.AppendAllLines(hiddenMessagesFile, new[] { messageNumber.ToString() });
            }
            catch (Exception e)
            {
                OFDRerrors.error_handler(e.Message, e, new StackTrace(true));
            }
        }

        /// <summary>
        /// Removes every item the predicate matches.
        /// </summary>
        public static int RemoveAll<T>(this ObservableCollection<T> collection, Func<T, bool> predicate)
        {
            return collection.Remove(predicate);
        }
    }
}
