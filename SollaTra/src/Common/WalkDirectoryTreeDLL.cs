/*
 * Collects matching files under a root folder into an observable selection list, using a native
 * listing call instead of walking the folders itself. startReading converts the root through
 * GofrIo.GetWin32LongPath and fetches all paths with NativeDLLFileReadingMethods.FindFilesAndDirs.
 * It then filters those paths again, maps them back to the caller's form of the path, and adds new
 * entries or re-confirms existing ones until the maximum limit is reached. Failures are collected
 * as text in _errors rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LorsaNex;
using Microsoft.VisualBasic.FileIO;

namespace SollaTra.Common
{
    public class WalkDirectoryTreeDLL
    {
        private List<string> _localFileList = new List<string>();
        public List<string> _errors;
        public ObservableCollection<specificFilesSelected> _listOfSpecificFilesSelected;
        private bool _searchSubDirectories;
        private List<string> _fileTypeFilter;
        private String _root;
        public bool cancelTask = false;
        private bool _ignoreTemporaryOfficeFiles;
        String uncPrefix = "";
        private int _folderId;
        /// <summary>
        /// Zero means no limit; otherwise the count of the whole collection, existing entries
        /// included, is capped at this value.
        /// </summary>
        int _maximumLimit = 0;
        
        public WalkDirectoryTreeDLL(String root, bool? searchSubdirectories, List<String> fileTypeFilter,
            ObservableCollection<specificFilesSelected> specificFilesSelected, bool ignoreTemporaryOficeFiles, int folderId,
            int MaximumLimit)
        {
            _errors = new List<string>();
            // Value throws InvalidOperationException when searchSubdirectories is null, so callers
            // must pass true or false.
            _searchSubDirectories = searchSubdirectories.Value;
            _fileTypeFilter = fileTypeFilter;
            _listOfSpecificFilesSelected = specificFilesSelected;
            _ignoreTemporaryOfficeFiles = ignoreTemporaryOficeFiles;
            _root = root;
            _folderId = folderId;
            _maximumLimit = MaximumLimit;
        }

        private void _errorHandler(string error)
        {
            _errors.Add(error);
        }

        object _thisLock = new Object();
        List<Task> tasks = new List<Task>();

        /// <summary>
        /// async void with no await: runs to completion synchronously. A failure of the native
        /// listing leaves an empty result and its error in _errors.
        /// </summary>
        public async void startReading()
        {
            String extension;
            int idCount = 0;
            bool stripOutFirst4Chars = false;
            List<String> allFilesArr = new List<string>();
            int offset = 0;
            String preserveInputDirectory = "";
            String offsetDirectoryString = "";

            try
            {
                preserveInputDirectory = _root;
                _root = GofrIo.GetWin32LongPath(_root, out uncPrefix, out offset);
                // When the conversion reports a positive offset, the first two characters of the
                // original root are kept so returned paths can be given that leading part back,
                // e.g. 'C:' from 'C:\Docs'.
                if (offset > 0 && preserveInputDirectory.Length > offset)
                {
                    offsetDirectoryString = preserveInputDirectory.Substring(0, 2);
                }
                List<String> allFiles = NativeDLLFileReadingMethods.FindFilesAndDirs(_root, _fileTypeFilter,
                    _ignoreTemporaryOfficeFiles, _searchSubDirectories);
                allFilesArr = allFiles;

            }
            catch (Exception ex)
            {
                allFilesArr = new List<string>();
                _errorHandler(String.Format("Error reading folder: {0}", ex.Message));
            }

            // Ids continue from the highest existing Id, so existing Ids 2 and 5 give the first
            // new file Id 6.
            if (_listOfSpecificFilesSelected.Count > 0)
                idCount = _listOfSpecificFilesSelected.Max(p => p.Id);

            foreach(string fi in allFilesArr)
            {
                // The limit is checked before each path, so with limit 100 and 95 entries already
                // present at most five new entries are added; re-confirmed existing entries don't
                // raise the count.
                if (_maximumLimit!= 0 && !(_listOfSpecificFilesSelected.Count() < _maximumLimit))
                {
                    break;
                }

                try
                {
                    String useFileName = fi;
                    extension = Path.GetExtension(fi).ToLower();
 
                    // The extension is lower-cased before this check, so filter entries need to be
                    // lower-case with their leading dot to match.
                    if (!_fileTypeFilter.Any(p => p == extension))
                    {
                        continue;
                    }

                    if (_ignoreTemporaryOfficeFiles)
                    {
                        if (fi.Length > 0 && Path.GetFileName(fi).StartsWith("~"))
                            continue;
                    }

                    // Converted paths lose the uncPrefix characters and get offsetDirectoryString
                    // in front, so with 'C:' a remainder '\Docs\a.docx' is stored as
                    // 'C:\Docs\a.docx' and can match paths already in the list; with offset 0 the
                    // prefix is only stripped.
                    if (uncPrefix.Length > 0 && useFileName.Length > uncPrefix.Length)
                        useFileName = $"{offsetDirectoryString}{fi.Substring(uncPrefix.Length)}";

                    specificFilesSelected sfs = _listOfSpecificFilesSelected.FirstOrDefault(p => p.path == useFileName);
                    if (sfs == null)
                    {
                        idCount++;
                        sfs = new specificFilesSelected();
                        sfs.Id = idCount;
                        sfs.path = useFileName;

                        // Every new entry starts with useFile true, whatever the existing entries
                        // hold.
                        sfs.useFile = true;
                        sfs.displayName = Path.GetFileName(useFileName);
                        sfs.docType = extension;
                        if (sfs.docType.Length > 50)
                            sfs.docType = "";
                        sfs.removeFile = false;
                        sfs.FolderId = _folderId;
                        _listOfSpecificFilesSelected.Add(sfs);
                    }
                    else
                    {
                        // An existing entry is not duplicated; only removeFile is reset to false,
                        // marking it as found again.
                        sfs.removeFile = false;
                    }
                }
                catch(Exception ex) { _errorHandler(String.Format("Error reading file {0}: {1}", fi, ex.Message)); }
            }
        }

        public void ReadDirectoryTree(String root)
        {
        }
    }

}
