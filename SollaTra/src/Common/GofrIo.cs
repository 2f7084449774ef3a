using System;
using System.IO;

namespace SollaTra.Common
{
    /// <summary>
    /// File and folder operations on paths that may be longer than 260 characters. Paths are
    /// built with '\' throughout the program; where the system separator differs it is used
    /// instead.
    /// </summary>
    public static class GofrIo
    {
        private const string longPathPrefix = @"\\?\";

        /// <summary>
        /// The path as this system takes it: on Windows with the long-path prefix when it is
        /// long, elsewhere with '\' as the separator.
        /// </summary>
        public static string localPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            if (Path.DirectorySeparatorChar != '\\')
            {
                return path.Replace('\\', Path.DirectorySeparatorChar);
            }
            if (path.Length >= 260 && !path.StartsWith(longPathPrefix))
            {
                string uncPrefix;
                int offset;
                return GetWin32LongPath(path, out uncPrefix, out offset);
            }
            return path;
        }

        public static string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(localPath(path));
        }

        public static bool Exists(string path)
        {
            return File.Exists(localPath(path));
        }

        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(localPath(path));
        }

        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(localPath(path));
        }

        public static void Move(string from, string to)
        {
            File.Move(localPath(from), localPath(to));
        }

        public static void Copy(string from, string to)
        {
            File.Copy(localPath(from), localPath(to));
        }

        /// <summary>
        /// Copies and, when preserveOldFileDates is set, gives the copy the times that are not
        /// null.
        /// </summary>
        public static void Copy(string from, string to, bool overwrite, bool preserveOldFileDates, DateTime? created, DateTime? accessed, DateTime? written)
        {
            File.Copy(localPath(from), localPath(to), overwrite);
            setFileDates(to, preserveOldFileDates, created, accessed, written);
        }

        /// <summary>
        /// When preserveOldFileDates is set, gives the file the times that are not null.
        /// </summary>
        public static void setFileDates(string path, bool preserveOldFileDates, DateTime? created, DateTime? accessed, DateTime? written)
        {
            if (!preserveOldFileDates) return;
            string target = localPath(path);
            if (created.HasValue) File.SetCreationTime(target, created.Value);
            if (written.HasValue) File.SetLastWriteTime(target, written.Value);
            if (accessed.HasValue) File.SetLastAccessTime(target, accessed.Value);
        }

        /// <summary>
        /// The \\?\ form of a Windows path. uncPrefix is what replaces the first offset
        /// characters of the path: "\\?\C:" for "C:\...", "\\?\UNC\" for "\\server\...". A path
        /// that has the prefix already, or is not a Windows path, comes back as it is with an
        /// empty prefix and offset 0.
        /// </summary>
        public static string GetWin32LongPath(string path, out string uncPrefix, out int offset)
        {
            uncPrefix = "";
            offset = 0;
            if (string.IsNullOrEmpty(path) || path.StartsWith(longPathPrefix)) return path;
            if (path.StartsWith(@"\\"))
            {
                uncPrefix = longPathPrefix + @"UNC\";
                offset = 2;
                return uncPrefix + path.Substring(offset);
            }
            if (path.Length >= 2 && path[1] == ':')
            {
                uncPrefix = longPathPrefix + path.Substring(0, 2);
                offset = 2;
                return longPathPrefix + path;
            }
            return path;
        }
    }
}
