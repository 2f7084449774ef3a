using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SollaTra.Common
{
    /// <summary>
    /// Lists the files of a folder tree; the root may be in the long-path form of GofrIo.
    /// </summary>
    public static class NativeDLLFileReadingMethods
    {
        /// <summary>
        /// Full paths of the files under root whose lower-case extension is in the filter,
        /// without Office's "~" temporary files when asked; folders that cannot be read are
        /// passed over.
        /// </summary>
        public static List<string> FindFilesAndDirs(string root, List<string> fileTypeFilter, bool ignoreTemporaryOfficeFiles, bool searchSubDirectories)
        {
            EnumerationOptions options = new EnumerationOptions() { RecurseSubdirectories = searchSubDirectories, IgnoreInaccessible = true, AttributesToSkip = 0 };
            return Directory.EnumerateFiles(GofrIo.localPath(root), "*", options)
                .Where(f => fileTypeFilter.Contains(Path.GetExtension(f).ToLower()))
                .Where(f => !ignoreTemporaryOfficeFiles || !Path.GetFileName(f).StartsWith("~"))
                .ToList();
        }
    }
}
