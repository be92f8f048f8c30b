/*
 * Deletes files and folders by path, first killing processes that run a target .exe, and records
 * each path as deleted, failed or invalid. The public RemoveFile and RemoveFolder calls reset the
 * per-call lists, then pass paths to private workers. The workers expand environment variables and
 * wildcards, recurse into subfolders, and move a locked file to the temp folder to delete it
 * there. Each result goes into a list for the latest call and into a running list kept for the
 * life of the instance. Progress goes out through two events: one for short status text, and one
 * for log lines filtered by the log level given at construction.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;


namespace Velbevan.Utilities.ManualRemover
{
    /// <summary>
    /// One instance holds both per-call and lifetime results. The Last getters and GetLastError
    /// describe the latest remove call, while the Total getters and the counts cover every call
    /// made on the instance.
    /// </summary>
    class FileFolderRemover
    {
        /// <summary>
        /// Levels are compared as integers with &gt;=, so each level also emits everything from the
        /// levels below it. For example, Informational (2) logs errors and section headers but not
        /// the per-path Verbose lines.
        /// </summary>
        internal enum LogLevels
        {
            NoLog = 0,
            ErrorOnly = 1,
            Informational = 2,
            Verbose = 3
        }

        /// <summary>
        /// Raised through UpdateStatus with texts such as "Deleting: " plus the path, just before
        /// each existing file, folder, service or process is acted on.
        /// </summary>
        public delegate void DelegateStatusUpdate(string Message);
        public event DelegateStatusUpdate EventStatusUpdate;

        /// <summary>
        /// Receives each log line, including the empty strings used as blank separators. Nothing is
        /// raised when no handler is attached or when the level is NoLog.
        /// </summary>
        public delegate void DelegateLogUpdate(string Message);
        public event DelegateLogUpdate EventLogUpdate;

        /// <summary>
        ///   Files removed
        /// </summary>
        List<string> _totalFilesDeleted = new List<string>();
        /// <summary>
        /// The current lists are emptied by ClearCurrent at the start of each public remove call,
        /// and the total lists are never cleared. After two calls, the totals hold both calls'
        /// paths and the current lists hold only the second call's.
        /// </summary>
        List<string> _currentFilesDeleted = new List<string>();

        /// <summary>
        ///   Files that could not be removed
        /// </summary>
        List<string> _totalFilesFailed = new List<string>();
        List<string> _currentFilesFailed = new List<string>();

        /// <summary>
        ///   Files that are invalid
        /// </summary>
        List<string> _totalInvalidFiles = new List<string>();
        List<string> _currentInvalidFiles = new List<string>();

        /// <summary>
        ///   Folders removed
        /// </summary>
        List<string> _currentFoldersDeleted = new List<string>();
        List<string> _totalFoldersDeleted = new List<string>();

        /// <summary>
        ///   Folders that could not be removed
        /// </summary>
        List<string> _currentFoldersFailed = new List<string>();
        List<string> _totalFoldersFailed = new List<string>();

        /// <summary>
        ///   Folders that are invalid
        /// </summary>
        List<string> _currentInvalidFolders = new List<string>();
        List<string> _totalInvalidFolders = new List<string>();

        /// <summary>
        /// Set with = for missing input, which replaces earlier text. Extended with a newline plus
        /// the exception message for failures, so after an exception the text begins with a
        /// newline.
        /// </summary>
        string _lastError = string.Empty;

        /// <summary>
        /// Left at 0 (NoLog) by the parameterless constructor, so no log lines are raised unless a
        /// level is passed in.
        /// </summary>
        int _logLevel;

        public FileFolderRemover()
        {

        }

        public FileFolderRemover(LogLevels Level)
        {
            _logLevel = (int)Level;
        }

        /// <summary>
        /// Called once per public remove call. The private workers receive false so that a whole
        /// batch or folder tree gathers into one set of current lists.
        /// </summary>
        private void ClearCurrent()
        {
            _currentFilesDeleted.Clear();
            _currentFilesFailed.Clear();
            _currentInvalidFiles.Clear();
            _currentFoldersDeleted.Clear();
            _currentInvalidFolders.Clear();
            _currentFoldersFailed.Clear();
            _lastError = string.Empty;
        }

        /// <summary>
        ///   Total removed items
        /// </summary>
        public Int32 RemovedItemsCount
        {
            // Each recursive folder call records its own folder, so a removed tree adds one entry
            // per folder in it.
            get { return _totalFilesDeleted.Count + _totalFoldersDeleted.Count; }
        }

        /// <summary>
        ///   Total items that could not be removed
        /// </summary>
        public Int32 FailedItemsCount
        {
            get { return _totalFilesFailed.Count + _totalFoldersFailed.Count; }
        }

        /// <summary>
        /// Sums all six total lists. For example, 3 deleted files, 1 failed folder and 2 invalid
        /// files give 6.
        /// </summary>
        public Int32 TotalScannedCount
        {
            get { return _totalFilesFailed.Count + _totalFoldersFailed.Count + _totalFilesDeleted.Count + _totalFoldersDeleted.Count + _totalInvalidFiles.Count + _totalInvalidFolders.Count; }
        }

        #region File

        /// <summary>
        /// A null array is only recorded as an error. Otherwise every entry goes to the private
        /// worker with false, so the current lists and the error text cover the whole batch and the
        /// per-file header lines are not logged.
        /// </summary>
        public void RemoveFile(string[] FileNames)
        {
            ClearCurrent();

            if (_logLevel >= (Int32)LogLevels.Informational)
            {
                log();
                log();
                log("-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-");
                log("Deleting files");
            }

            if (FileNames == null)
            {

                if (_logLevel >= (Int32)LogLevels.Informational)
                {
                    log();
                    log("No files to delete");
                }
                _lastError = "No files to remove";
            }
            else
            {
                foreach (string s in FileNames)
                {
                    // A null or empty entry sets _lastError with =, which replaces any error text
                    // gathered from earlier entries in the batch.
                    RemoveFile(s, false);
                }
            }

            if (_logLevel >= (Int32)LogLevels.Informational)
            {
                log();
                log("End Delete Files");
                log("-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-");
            }
        }

        /// <summary>
        /// Single-file entry point that resets the current lists and wraps the work in its own log
        /// header and footer.
        /// </summary>
        public void RemoveFile(string FileName)
        {
            RemoveFile(FileName, true);
        }

        /// <summary>
        /// Worker shared by the public overloads, the wildcard expander and folder removal. A
        /// missing file counts as invalid. A file that can't be deleted because of an access or I/O
        /// error gets one more try: it is moved to the temp folder and deleted there. Any other
        /// exception type propagates to the caller.
        /// </summary>
        private void RemoveFile(string FileName, bool ClearCurrentLists)
        {
            if (ClearCurrentLists)
            {
                if (_logLevel >= (Int32)LogLevels.Informational)
                {
                    log();
                    log();
                    log("-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-");
                    log("Deleting file");
                }
                ClearCurrent();
            }


            if (string.IsNullOrEmpty(FileName))
            {
                if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                {
                    log("\tNo file to delete");
                }
                _lastError = "No file to remove";
                return;
            }

            // Expand any environment variables
            FileName = Environment.ExpandEnvironmentVariables(FileName);

            // Variables are expanded before this test, so a pattern such as %TEMP%\*.log reaches
            // the wildcard code as the real temp path followed by *.log.
            if (FileName.Contains("*"))
            {
                RemoveFileWildCard(FileName);
                return;
            }

            if (_logLevel >= (Int32)LogLevels.Verbose)
            {
                log("\t" + FileName);
            }

            try
            {

                // A missing file is listed as invalid and the method returns without raising a
                // status update.
                if (!File.Exists(FileName))
                {
                    if (_logLevel >= (Int32)LogLevels.Verbose)
                    {
                        log("\t\tFile does not exist");
                    }
                    _currentInvalidFiles.Add(FileName);
                    _totalInvalidFiles.Add(FileName);
                    return;
                }
                UpdateStatus("Deleting: " + FileName);
                // A running program locks its own executable. So before an .exe is deleted, any
                // process whose main module path equals this path, ignoring case, is killed and
                // waited for.
                if (FileName.ToLower().EndsWith(".exe"))
                {
                    KillProcess(FileName);
                }
                File.Delete(FileName);

                if (_logLevel >= (Int32)LogLevels.Informational)
                {
                    log("\t\tFile " + FileName + " deleted");
                }

                // Recorded only after File.Delete returns without throwing.
                _totalFilesDeleted.Add(FileName);
                _currentFilesDeleted.Add(FileName);
            }
            catch (Exception e)
            {
                // DirectoryNotFoundException and PathTooLongException derive from IOException.
                // This group must therefore be tested before the IOException branch, so that bad
                // paths are classed as invalid rather than failed.
                if (e is ArgumentException ||
                    e is ArgumentNullException ||
                    e is DirectoryNotFoundException ||
                    e is NotSupportedException ||
                    e is PathTooLongException)
                {
                    if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                    {
                        log("\t\tError deleting file " + FileName + ": " + e.Message);
                    }

                    _lastError += Environment.NewLine + e.Message;
                    _currentInvalidFiles.Add(FileName);
                    _totalInvalidFiles.Add(FileName);
                }
                else if (e is IOException ||
                         e is UnauthorizedAccessException)
                {
                    if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                    {
                        log("\t\tAccess error deleting file " + FileName + ": " + e.Message);
                        log("\t\t\tAttempting to move file");
                    }

                    // Tells the inner catch whether the move succeeded, which decides whether the
                    // original path or the temp path is recorded.
                    bool MovedFile = false;

                    // A locked file can sometimes still be moved to the temp folder and deleted there
                    string FolderName = Path.GetTempPath();
                    // Path.GetTempPath already ends in a separator, so the name holds a doubled
                    // backslash; Windows path handling tolerates this. The "N" format gives 32 hex
                    // digits with no hyphens, so each attempt gets its own name and cannot collide
                    // with an earlier leftover.
                    string newTempFileName = FolderName + @"\" + Guid.NewGuid().ToString("N") + ".tmp";
                    if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                    {
                        log("\t\tAccess error deleting file " + FileName + ": " + e.Message);
                        log("\t\t\tAttempting to move file to " + newTempFileName + " and delete it");
                    }
                    try
                    {
                        File.Move(FileName, newTempFileName);
                        MovedFile = true;
                        File.Delete(newTempFileName);
                        if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                        {
                            log("\t\t\t" + newTempFileName + " deleted");
                        }
                    }
                    catch (Exception e2)
                    {
                        if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                        {
                            log("\t\tAccess error deleting file " + newTempFileName + ": " + e2.Message);
                        }

                        // Same ordering as the outer catch: path-shape errors are invalid, access
                        // and I/O errors are failed, and anything else is rethrown.
                        if (e2 is ArgumentException ||
                            e2 is ArgumentNullException ||
                            e2 is DirectoryNotFoundException ||
                            e2 is NotSupportedException ||
                            e2 is PathTooLongException)
                        {
                            _lastError += Environment.NewLine + e2.Message;
                            // If the move worked but the delete did not, the file now lives under
                            // the temp name. That name is recorded, because the original path no
                            // longer exists.
                            if (MovedFile)
                            {
                                _currentInvalidFiles.Add(newTempFileName);
                                _totalInvalidFiles.Add(newTempFileName);
                            }
                            else
                            {
                                _currentInvalidFiles.Add(FileName);
                                _totalInvalidFiles.Add(FileName);
                            }
                        }
                        else if (e2 is IOException ||
                            e2 is UnauthorizedAccessException)
                        {
                            _lastError += Environment.NewLine + e2.Message;
                            if (MovedFile)
                            {
                                _currentFilesFailed.Add(newTempFileName);
                                _totalFilesFailed.Add(newTempFileName);
                            }
                            else
                            {
                                _currentFilesFailed.Add(FileName);
                                _totalFilesFailed.Add(FileName);
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
                else
                {
                    // Exception types outside the handled groups leave the method. In a batch or
                    // folder tree this stops processing at that file, and later entries are not
                    // reached.
                    throw;
                }
            }

            if (ClearCurrentLists)
            {
                if (_logLevel >= (Int32)LogLevels.Informational)
                {
                    log();
                    log("End Delete File");
                    log("-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-");
                }
            }
        }

        /// <summary>
        /// Splits the pattern at its last backslash into a folder and a file pattern, then deletes
        /// each match through the worker. For C:\Logs\*.txt, i is 7, the folder is C:\Logs\ and the
        /// pattern is *.txt. Only the last segment is used as a pattern.
        /// </summary>
        private void RemoveFileWildCard(string FileName)
        {
            // The worker has already rejected null and empty names before calling here, so this
            // only guards direct calls.
            if (string.IsNullOrEmpty(FileName))
            {
                _lastError = "No file to remove";
                return;
            }

            if (_logLevel >= (Int32)LogLevels.Verbose)
            {
                log("\tChecking for files matching pattern: " + FileName);
            }

            try
            {
                Int32 i = FileName.LastIndexOf('\\');
                // A pattern with no backslash, such as *.tmp, gives i of -1 and is listed as an
                // invalid file without any search.
                if (i >= 0 && i < FileName.Length)
                {
                    string FolderName = FileName.Substring(0, i + 1);
                    string FileNamePart = FileName.Substring(i + 1);
                    // Directory.GetFiles with no search option looks in the top folder only and
                    // returns paths prefixed with the folder. Those paths hold no *, so the worker
                    // deletes them directly instead of coming back here.
                    string[] FileNames = Directory.GetFiles(FolderName, FileNamePart);
                    if (FileNames != null &&
                        FileNames.Length > 0)
                    {
                        if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                        {
                            log("\t\t\tFiles found: " + FileNames.Length.ToString());
                        }
                        foreach (string sFile in FileNames)
                        {
                            RemoveFile(sFile, false);
                        }
                    }
                    else
                    {
                            // When nothing matches, the pattern itself is recorded in the invalid
                            // files list.
                            _currentInvalidFiles.Add(FileName);
                            _totalInvalidFiles.Add(FileName);
                            return;
                    }
                }
                else
                {
                    _currentInvalidFiles.Add(FileName);
                    _totalInvalidFiles.Add(FileName);
                    return;
                }
            }
            catch (Exception e)
            {
                // Search errors are filed under the folder lists, keyed by the whole pattern. Here
                // a plain IOException, for example when the folder part names a file, counts as
                // invalid.
                if (e is ArgumentException ||
                    e is ArgumentNullException ||
                    e is PathTooLongException ||
                    e is IOException ||
                    e is DirectoryNotFoundException)
                {
                    _lastError += Environment.NewLine + e.Message;
                    _currentInvalidFolders.Add(FileName);
                    _totalInvalidFolders.Add(FileName);
                }
                else if (e is UnauthorizedAccessException)
                {
                    _lastError += Environment.NewLine + e.Message;
                    _currentFoldersFailed.Add(FileName);
                    _totalFoldersFailed.Add(FileName);
                }
                else
                {
                    throw;
                }
            }
        }

        #endregion // File

        #region Folder

        /// <summary>
        /// Resets the current lists once and removes each folder recursively. As with the file
        /// batch, per-folder header lines are not logged and results gather across all entries.
        /// </summary>
        public void RemoveFolder(string[] FolderNames)
        {
            if (_logLevel >= (Int32)LogLevels.Informational)
            {
                log();
                log();
                log("-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-");
                log("Deleting Folders");
            }

            ClearCurrent();

            if (FolderNames == null)
            {
                _lastError = "No folders to remove";
            }
            else
            {
                foreach (string s in FolderNames)
                {
                    RemoveFolder(s, true, false);
                }
            }

            if (_logLevel >= (Int32)LogLevels.Informational)
            {
                log();
                log("End Delete Folders");
                log("-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-");
            }
        }

        /// <summary>
        /// Single-folder entry point that is always recursive, resets the current lists and logs
        /// its own header and footer.
        /// </summary>
        public void RemoveFolder(string FolderName)
        {
            RemoveFolder(FolderName, true, true);
        }

        /// <summary>
        /// Works in this order: expand variables, check existence, remove subfolders through
        /// recursive calls, remove the folder's own files through the file worker, then delete the
        /// folder itself. For C:\A holding B, the folders-deleted list gets C:\A\B before C:\A.
        /// Recursive calls pass false for the last flag, so a whole tree shares one set of current
        /// lists.
        /// </summary>
        private void RemoveFolder(string FolderName, bool Recursive, bool ClearPrivateList)
        {
            if (ClearPrivateList)
            {
                if (_logLevel >= (Int32)LogLevels.Informational)
                {
                    log();
                    log();
                    log("-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-");
                    log("Deleting Folder");
                }
                ClearCurrent();
            }

            if (string.IsNullOrEmpty(FolderName))
            {
                if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                {
                    log("No folder to remove");
                }
                _lastError = "No folder to remove";
                return;
            }

            // Expand any environment variables
            FolderName = Environment.ExpandEnvironmentVariables(FolderName);

            if (_logLevel >= (Int32)LogLevels.Verbose)
            {
                log("\t" + FolderName);
            }

            try
            {
                if (_logLevel >= (Int32)LogLevels.Verbose)
                {
                    log("\t\tChecking if folder exists");
                }

                // A missing folder is recorded as invalid and none of the later steps run for it.
                if (!Directory.Exists(FolderName))
                {
                    if (_logLevel >= (Int32)LogLevels.Verbose)
                    {
                        log("\t\tFolder does not exist");
                    }
                    _currentInvalidFolders.Add(FolderName);
                    _totalInvalidFolders.Add(FolderName);
                    return;

                }
                else
                {
                    if (_logLevel >= (Int32)LogLevels.Verbose)
                    {
                        log("\t\tFolder does exist");
                    }
                }
            }
            catch (Exception e)
            {
                // If the existence check itself throws, the error is only logged. Processing goes
                // on, and the later steps record whatever failure follows.
                if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                {
                    log("\t\tError reading " + FolderName + ": " + e.Message);
                }
            }

            UpdateStatus("Deleting: " + FolderName);

            // Every call in this class passes true, so subfolders are always descended into.
            if (Recursive)
            {
                if (_logLevel >= (Int32)LogLevels.Verbose)
                {
                    log("\t\tPerforming recursive removal");
                }
                try
                {
                    string[] FolderNames = Directory.GetDirectories(FolderName);
                    if (FolderNames != null &&
                        FolderNames.Length > 0)
                    {
                        foreach (string sFolder in FolderNames)
                        {
                            // Children are handled before this folder's own files and before
                            // Directory.Delete, so the recursive delete below normally finds an
                            // empty tree. A junction or link is not followed: Directory.Delete
                            // removes the link and leaves what it points to.
                            if ((File.GetAttributes(sFolder) & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                            {
                                continue;
                            }
                            RemoveFolder(sFolder, true, false);
                        }

                    }
                }
                catch (Exception e)
                {
                    // If listing subfolders fails, the folder is recorded here and the method
                    // still goes on to its files and the final delete.
                    if (e is IOException ||
                        e is ArgumentException ||
                        e is ArgumentNullException ||
                        e is PathTooLongException ||
                        e is DirectoryNotFoundException)
                    {
                        if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                        {
                            log("\t\tInvalid folder name: " + FolderName + ", error: " + e.Message);
                        }

                        _lastError += Environment.NewLine + e.Message;
                        _currentInvalidFolders.Add(FolderName);
                        _totalInvalidFolders.Add(FolderName);
                    }
                    else if (e is UnauthorizedAccessException)
                    {
                        if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                        {
                            log("\t\tError accessing folder: " + FolderName + ", error: " + e.Message);
                        }

                        _lastError += Environment.NewLine + e.Message;
                        _currentFoldersFailed.Add(FolderName);
                        _totalFoldersFailed.Add(FolderName);
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            try
            {
                if (_logLevel >= (Int32)LogLevels.Verbose)
                {
                    log("\t\tRemoving files from folder");
                }

                // Each file goes through the worker with false, so running .exe files are killed
                // first and per-file results land in the file lists. A file that stays behind
                // makes the Directory.Delete below throw, and the folder is then listed as failed.
                string[] FileNames = Directory.GetFiles(FolderName);
                foreach (string sFile in FileNames)
                {
                    RemoveFile(sFile, false);
                }

            }
            catch (Exception e)
            {
                // A plain IOException while listing files counts as invalid here, unlike the final
                // delete, where it counts as failed.
                if (e is IOException ||
                    e is ArgumentException ||
                    e is ArgumentNullException ||
                    e is PathTooLongException ||
                    e is DirectoryNotFoundException)
                {
                    if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                    {
                        log("\t\tInvalid path: " + FolderName + ", error: " + e.Message);
                    }
                    _lastError += Environment.NewLine + e.Message;
                    _currentInvalidFolders.Add(FolderName);
                    _totalInvalidFolders.Add(FolderName);
                }
                else if (e is UnauthorizedAccessException)
                {
                    if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                    {
                        log("\t\tError accessing folder: " + FolderName + ", error: " + e.Message);
                    }
                    _lastError += Environment.NewLine + e.Message;
                    _currentFoldersFailed.Add(FolderName);
                    _totalFoldersFailed.Add(FolderName);
                }
                else
                {
                    throw;
                }
            }

            if (_logLevel >= (Int32)LogLevels.Verbose)
            {
                log("\t\tDeleteing folder");
            }

            try
            {
                // Recursive delete also removes anything the steps above left behind.
                Directory.Delete(FolderName, true);
                if (_logLevel >= (Int32)LogLevels.Informational)
                {
                    log("\t\tFolder " + FolderName + " deleted");
                }
                // Recorded only when Directory.Delete returns without throwing.
                _currentFoldersDeleted.Add(FolderName);
                _totalFoldersDeleted.Add(FolderName);
            }
            catch (Exception e)
            {
                // A bad or missing path counts as invalid. Any other IOException, such as a folder
                // still in use or not empty, counts as failed, as it does for files.
                if (e is ArgumentException ||
                    e is ArgumentNullException ||
                    e is PathTooLongException ||
                    e is DirectoryNotFoundException)
                {
                    if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                    {
                        log("\t\tError deleting folder " + FolderName + ": " + e.Message);
                    }

                    _lastError += Environment.NewLine + e.Message;
                    _currentInvalidFolders.Add(FolderName);
                    _totalInvalidFolders.Add(FolderName);
                }
                else if (e is IOException ||
                         e is UnauthorizedAccessException)
                {
                    if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                    {
                        log("\t\tError deleting folder " + FolderName + ": " + e.Message);
                    }

                    _lastError += Environment.NewLine + e.Message;
                    _currentFoldersFailed.Add(FolderName);
                    _totalFoldersFailed.Add(FolderName);
                }
                else
                {
                    throw;
                }
            }

            if (ClearPrivateList)
            {
                if (_logLevel >= (Int32)LogLevels.Informational)
                {
                    log();
                    log("End Deleting Folder");
                    log("-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-");
                }
            }
        }

        #endregion Folder

        #region Get lists

        #region Total lists
        /// <summary>
        /// Each getter returns a new array from ToArray, so callers can keep or change it without
        /// touching the recorded lists.
        /// </summary>
        public string[] GetTotalDeletedFiles()
        {
            return _totalFilesDeleted.ToArray();
        }

        public string[] GetTotalDeletedFolders()
        {
            return _totalFoldersDeleted.ToArray();
        }

        public string[] GetTotalFailedFiles()
        {
            return _totalFilesFailed.ToArray();
        }

        public string[] GetTotalFailedFolders()
        {
            return _totalFoldersFailed.ToArray();
        }

        public string[] GetTotalInvalidFiles()
        {
            return _totalInvalidFiles.ToArray();
        }

        public string[] GetTotalInvalidFolders()
        {
            return _totalInvalidFolders.ToArray();
        }

        #endregion Total lists

        #region Lastest lists

        /// <summary>
        /// These reflect only the latest public RemoveFile or RemoveFolder call. The kill methods
        /// don't reset them.
        /// </summary>
        public string[] GetLastDeletedFiles()
        {
            return _currentFilesDeleted.ToArray();
        }

        public string[] GetLastDeletedFolders()
        {
            return _currentFoldersDeleted.ToArray();
        }

        public string[] GetLastFailedFiles()
        {
            return _currentFilesFailed.ToArray();
        }

        public string[] GetLastFailedFolders()
        {
            return _currentFoldersFailed.ToArray();
        }

        public string[] GetLastInvalidFiles()
        {
            return _currentInvalidFiles.ToArray();
        }

        public string[] GetLastInvalidFolders()
        {
            return _currentInvalidFolders.ToArray();
        }

        #endregion Lastest lists

        /// <summary>
        /// Returns the text gathered since the last ClearCurrent, or "No error" when nothing was
        /// recorded. The kill methods set it only for null or empty input and never clear it.
        /// </summary>
        public string GetLastError()
        {
            if (_lastError == string.Empty)
            {
                return "No error";
            }
            return _lastError;
        }

        #endregion


        /// <summary>
        /// Stops each named service in turn. A null array sets _lastError and returns. A failure
        /// for one entry is only logged and doesn't stop the rest.
        /// </summary>
        public void KillService(string[] ServiceName)
        {
            if (_logLevel >= (Int32)LogLevels.Informational)
            {
                log();
                log("**** Stopping services****");
            }

            if (ServiceName == null)
            {
                if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                {
                    log("No services to stop");
                }
                _lastError = "No services to stop";
                return;
            }

            foreach (string sService in ServiceName)
            {
                KillService(sService);
            }
        }

        public void KillService(string ServiceName)
        {
            if (string.IsNullOrEmpty(ServiceName))
            {
                _lastError = "No service to stop";
                return;
            }

            UpdateStatus("Stopping: " + ServiceName);

            if (_logLevel >= (Int32)LogLevels.Verbose)
            {
                log("\t" + ServiceName);
            }
            // The controller is disposed in finally even when Stop throws, for example for an
            // unknown service name. No wait for the Stopped status follows, so the service may
            // still be shutting down when this returns.
            ServiceController sc = new ServiceController(ServiceName);
            try
            {
                sc.Stop();
                if (_logLevel >= (Int32)LogLevels.Informational)
                {
                    log("\t\t" + ServiceName + " stopped");
                }
            }
            catch (Exception e)
            {
                if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                {
                    log("\t\tError stopping " + ServiceName + ": " + e.Message);
                }
            }
            finally
            {
                sc.Dispose();
            }
        }

        /// <summary>
        /// Wraps the name in a one-element array. An empty name sets _lastError and kills nothing.
        /// </summary>
        public void KillProcess(string ProcessName)
        {
            if (string.IsNullOrEmpty(ProcessName))
            {
                _lastError = "No process to stop";
                return;
            }

            KillProcess(new string[] { ProcessName });
        }

        /// <summary>
        /// Walks every running process, kills each one whose main module path equals one of the
        /// names ignoring case, and waits for it to exit. Names must be full paths as the process
        /// reports them, so a bare name such as app.exe matches nothing. Kill failures are only
        /// logged.
        /// </summary>
        public void KillProcess(string[] ProcessNames)
        {
            if (_logLevel >= (Int32)LogLevels.Informational)
            {
                log();
                log("****Stopping Processes****");
            }

            if (ProcessNames == null)
            {
                if (_logLevel >= (Int32)LogLevels.Informational)
                {
                    log("\tNo processes to stop");
                }
                _lastError = "No processes to stop";
                return;
            }

            // Reading MainModule can throw for processes this one can't inspect. The outer catch
            // skips those silently, and finally disposes every process object that GetProcesses
            // returned.
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    string sCompare = process.MainModule.FileName.ToLower();
                    foreach (string sProcess in ProcessNames)
                    {
                        // Lower-casing both sides makes the comparison case-insensitive.
                        // Environment variables are not expanded here, unlike in the remove
                        // methods.
                        if (sCompare == sProcess.ToLower())
                        {
                            if (_logLevel >= (Int32)LogLevels.Verbose)
                            {
                                log("\t" + sCompare);
                            }

                            try
                            {
                                UpdateStatus("Stopping: " + sCompare);

                                // Kill only starts the termination, so wait until the file is
                                // released.
                                process.Kill();
                                process.WaitForExit();

                                if (_logLevel >= (Int32)LogLevels.Informational)
                                {
                                    log("\t\t" + sCompare + " stopped");
                                }
                            }
                            catch (Exception e)
                            {
                                if (_logLevel >= (Int32)LogLevels.ErrorOnly)
                                {
                                    log("\t\tError stopping " + sCompare + ": " + e.Message);
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Ignore errors
                }
                finally
                {
                    process.Dispose();
                }
            }
        }

        private void UpdateStatus()
        {
            UpdateStatus(string.Empty);
        }

        /// <summary>
        /// With no subscriber the message is dropped. Handlers run synchronously on the calling
        /// thread, so removal continues only after they return.
        /// </summary>
        private void UpdateStatus(string Message)
        {
            if (EventStatusUpdate != null)
            {
                EventStatusUpdate(Message);
            }
        }

        /// <summary>
        /// Raises an empty line, used as a blank separator around section headers.
        /// </summary>
        private void log()
        {
            log(string.Empty);
        }

        /// <summary>
        /// Same pattern as UpdateStatus: the text is raised to subscribers, and with none attached
        /// it is dropped.
        /// </summary>
        private void log(string Text)
        {
            if (EventLogUpdate != null)
            {
                EventLogUpdate(Text);
            }
        }
    }
}
