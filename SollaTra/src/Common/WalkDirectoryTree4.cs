/*
 * Collects matching files under a root folder into a shared selection list, using a producer and
 * consumer pipeline. The recursive walk in ReadDirectoryTree and readFilesInDirectory runs on
 * worker tasks and pushes file paths into bcs and error texts into bcerrors, two
 * BlockingCollections. One consumer task turns each path into a new or re-confirmed selection
 * entry, and another moves errors into _errors. startReading ties these together and waits for all
 * of them, so the list and _errors are final when it returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LorsaNex;
using System.Collections;

namespace SollaTra.Common
{
    class WalkDirectoryTree4
    {
        private List<string> _localFileList = new List<string>();
        public List<string> _errors;
        public List<specificFilesSelected> _listOfSpecificFilesSelected;
        /// <summary>
        /// Nullable: only true enables recursion; null or false reads the root folder alone.
        /// </summary>
        private bool? _searchSubDirectories;
        private List<string> _fileTypeFilter;
        private String _root;
        /// <summary>
        /// Checked on entry to each folder level and each file read; paths already queued are still
        /// consumed after it is set.
        /// </summary>
        public bool cancelTask = false;
        private bool _ignoreTemporaryOfficeFiles;

        private int _folderId;

        public WalkDirectoryTree4(String root, bool? searchSubdirectories, List<String> fileTypeFilter,
            List<specificFilesSelected> specificFilesSelected, bool ignoreTemporaryOficeFiles, int folderId)
        {
            _errors = new List<string>();
            _searchSubDirectories = searchSubdirectories;
            _fileTypeFilter = fileTypeFilter;
            _listOfSpecificFilesSelected = specificFilesSelected;
            _ignoreTemporaryOfficeFiles = ignoreTemporaryOficeFiles;
            _root = root;
            _folderId = folderId;
        }

        private void _errorHandler(string error)
        {
            _errors.Add(error);
        }

        /// <summary>
        /// Guards the per-level task lists, which Parallel.ForEach appends to from several threads
        /// at once.
        /// </summary>
        object _thisLock = new Object();
        List<Task> tasks = new List<Task>();
        /// <summary>
        /// The tree walk produces into this collection and the second task in startReading consumes
        /// it; bcerrors is drained the same way into _errors.
        /// </summary>
        BlockingCollection<String> bcs = new BlockingCollection<string>();
        BlockingCollection<String> bcerrors = new BlockingCollection<string>();

        public async void startReading()
        {
            String extension;
            int idCount = 0;
            // New entries continue numbering from the highest existing Id, so existing Ids 3 and 7
            // give the first new file Id 8.
            if (_listOfSpecificFilesSelected.Count > 0)
                idCount = _listOfSpecificFilesSelected.Max(p => p.Id);

            Task TaskA = Task.Run(() => {
                while (!bcerrors.IsCompleted)
                {
                    try
                    {
                        // Take throws once the collection is completed and empty, or when
                        // completion lands between the IsCompleted check and Take; the empty catch
                        // absorbs that, and the loop then sees IsCompleted and ends.
                        _errorHandler(bcerrors.Take());
                    }
                    catch { }
                }
            });

            // Within this class only this task reads or changes _listOfSpecificFilesSelected
            // during the walk, so the lookups and adds below run one at a time.
            Task TaskB = Task.Run(() => {
                while (!bcs.IsCompleted)
                {
                    String fi = "";
                    try
                    {
                        fi = bcs.Take();
                        extension = Path.GetExtension(fi).ToLower();

                        if (_ignoreTemporaryOfficeFiles)
                        {
                            if (fi.Length > 0 && Path.GetFileName(fi).StartsWith("~"))
                                continue;
                        }

                        // A path already in the list is not duplicated; it only gets removeFile
                        // reset to false, marking it as found again.
                        specificFilesSelected a = _listOfSpecificFilesSelected.FirstOrDefault(p => p.path == fi);
                        if (a == null)
                        {
                            idCount++;
                            a = new specificFilesSelected();
                            a.Id = idCount;
                            a.path = fi;
                            // A new entry starts with useFile false as soon as any entry in the
                            // list, including ones added earlier in this walk, has useFile false;
                            // otherwise it starts true.
                            if (_listOfSpecificFilesSelected.Any(c => c.useFile == false))
                                a.useFile = false;
                            else
                                a.useFile = true;
                            a.displayName = Path.GetFileName(fi);
                            a.docType = extension;
                            if (a.docType.Length > 50)
                                a.docType = "";
                            a.removeFile = false;
                            _listOfSpecificFilesSelected.Add(a);
                            a.FolderId = _folderId;
                        }
                        else
                        {
                            a.removeFile = false;
                        }
                    }
                    catch { }
                }
            });

            Task TaskC = Task.Run(() =>
            {
                ReadDirectoryTree(_root);
            });

            // CompleteAdding must come only after the whole tree walk has returned, otherwise Take
            // would fault on paths still being added. Both consumers are waited on, so _errors is
            // complete when this method returns.
            TaskC.Wait();
            bcs.CompleteAdding();
            bcerrors.CompleteAdding();
            TaskB.Wait();
            TaskA.Wait();
        }

        /// <summary>
        /// Recursive walk. Without subdirectory search only the files in root are read. Each level
        /// starts its file read and one task per child folder, then waits for all of them.
        /// </summary>
        public void ReadDirectoryTree(String root)
        {
            IEnumerable<String> dirs = null;

            if (cancelTask)
                return;

            if (root.ToLower().Contains("$recycle.bin"))
                return;

            try
            {
                if (_searchSubDirectories == true && !cancelTask)
                {
                    // This list belongs to this level only and shadows the tasks field.
                    List<Task> tasks = new List<Task>();

                    Task A = Task.Run(() =>
                    {
                        readFilesInDirectory(root);
                    });
                    tasks.Add(A);

                    dirs = Directory.EnumerateDirectories(root, "*", SearchOption.TopDirectoryOnly);
                    // Each child folder gets its own task, so the recursion fans out in parallel;
                    // Parallel.ForEach only starts those tasks, and WaitAll below keeps this level
                    // from returning before its whole subtree is done.
                    Parallel.ForEach(dirs, dr =>
                    {
                        Task TaskA = Task.Run(() =>
                        {
                            ReadDirectoryTree(dr);
                        });
                        lock (_thisLock)
                        {
                            tasks.Add(TaskA);
                        }
                    });
                    Task.WaitAll(tasks.ToArray());
                }
                else readFilesInDirectory(root);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Errors go to bcerrors rather than straight to _errors, because this runs on many
                // threads and _errors is a plain List filled only by the first consumer task.
                bcerrors.Add(string.Format("Can't read folder: {0}", ex.Message));
            }
            catch (PathTooLongException ex)
            {
                bcerrors.Add(string.Format("Path too long: {0}", ex.Message));
            }
            catch (Exception ex)
            {
                bcerrors.Add(String.Format("Error reading folder: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Queues every file directly in root whose lower-cased extension matches a filter entry,
        /// as the consumer lower-cases it.
        /// </summary>
        private void readFilesInDirectory(String root)
        {
            if (cancelTask)
                return;

            if (root.ToLower().Contains("$recycle.bin"))
                return;

            try
            {
                // Matching compares the lower-cased extension, dot included, with each filter
                // entry by exact equality, so 'Report.DOCX' matches only a filter entry '.docx'.
                IEnumerable<String> files = Directory.EnumerateFiles(root, "*", SearchOption.TopDirectoryOnly)
                    .Where(s => _fileTypeFilter.Any(ext => ext == Path.GetExtension(s).ToLower()));
                IEnumerable<String> file = files.Select(dir => dir);

                // BlockingCollection.Add is thread-safe, so the parallel adds need no lock.
                Parallel.ForEach(file, fi =>
                {
                    bcs.Add(fi);
                });
            }
            catch (System.UnauthorizedAccessException ex)
            {
                bcerrors.Add(string.Format("Can't read folder: {0}", ex.Message));
            }
            catch (PathTooLongException ex)
            {
                bcerrors.Add(string.Format("Path too long: {0}", ex.Message));
            }
            catch (Exception ex)
            {
                bcerrors.Add(String.Format("Error reading folder: {0}", ex.Message));
            }
        }
    }
}
