using LorsaNex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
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
                    .Select(p => p.StartsWith(".") ? p : "." + p).ToList();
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
    }
}
