using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;


namespace Velbevan.Utilities.ManualRemover
{
    /// <summary>
    /// This is the main removal module, and is meant to be used from an
    /// external module.
    /// </summary>
    public class Remover
    {
        //Calling Form
        private Form _callingForm;
        private string[] removed;
        private string[] failed;
        private int scanned;

        //Tools
        private FileFolderRemover _ffr;
        private RegistrySearch _regSearch;
        private RemovalSettings _settings;

        private bool _swError = false;
        private StreamWriter sw = null;

        //Cancel Settings

        private bool _cancel;

        //Status

        private RemovalStatus _status;

        //Removal thread
        private Thread removalThread;

        #region MultiThreading Delegates/Events

        public delegate void DelegateRemovalComplete();
        public delegate void DelegateUpdateStatus(string Message);
        /// <summary>
        /// With RunRemovalAsync both events fire on the removal thread. Handlers that touch
        /// WinForms controls must marshal through Invoke.
        /// </summary>
        public event DelegateUpdateStatus EventUpdateStatus;

        public event DelegateRemovalComplete EventRemovalComplete;
        #endregion

        #region Public Enums and Constants
        private enum RemovalStatus
        {
            NotStarted,
            Running,
            Complete,
            UserCanceled,
            Exception
        }

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Constructor specification that allows the use of GUI within the controller (For command prompt use without GUI)
        /// </summary>
        /// <param name="CallingForm">*Optional.  Usefull for GUI applications (to allow the file/folder remover to reference its parent)</param>
        public Remover(Form CallingForm)
        {
            _callingForm = CallingForm;
        }

        /// <summary>
        /// Standard constructor
        /// </summary>
        public Remover()
        {

        }

        /// <summary>
        /// Only a thread whose state is exactly Running is aborted. Errors from Abort are ignored,
        /// since nothing can be reported from a finalizer.
        /// </summary>
        ~Remover()
        {
            //Kill the removal thread on destruction.
            if (removalThread != null && removalThread.ThreadState == ThreadState.Running)
            {
                try { removalThread.Abort(); }
                catch { }
            }
        }
        #endregion



        #region Public Access Functions

        /// <summary>
        /// The number of items removed
        /// </summary>
        public int ItemsRemovedCount
        {
            // removed stays null until UpdateStats has run, so read these counts only after
            // EventRemovalComplete.
            get
            {
                //Return the total number of removed items.
                return removed.Length;
            }
        }

        /// <summary>
        /// The number of items that threw an exception or were denied.
        /// </summary>
        public int ItemsFailedCount
        {
            get
            {
                //Return the total number of failed items.
                return failed.Length;
            }
        }

        /// <summary>
        /// The number of items scanned.
        /// </summary>
        public int ItemsScannedCount
        {
            get
            {
                return scanned;
            }
        }

        /// <summary>
        /// String array of the items removed
        /// </summary>
        public string[] ItemsRemoved
        {
            // Returns the array held here rather than a copy. A caller who changes it also changes
            // what Dispose writes to the log.
            get
            {
                return removed;
            }
        }

        /// <summary>
        /// String array of the items that failed
        /// </summary>
        public string[] ItemsFailed
        {
            get
            {
                return failed;
            }
        }

        #endregion



        #region Status Access
        public bool IsRunning
        {
            get
            {
                // Running is set before the removal thread starts, so a caller sees true as soon
                // as RunRemovalAsync returns.
                return _status == RemovalStatus.Running;
            }
        }
        #endregion

        #region Controller Functions

        /// <summary>
        /// Start the removal on a new thread: returns immediately
        /// </summary>
        /// <param name="Settings">Removal settings (define removal details)</param>
        public void RunRemovalAsync(RemovalSettings Settings)
        {
            // _cancel is reset on every start, so a cancel from an earlier run does not stop this
            // one.
            _settings = Settings;
            _cancel = false;
            _status = RemovalStatus.Running;
            removalThread = new Thread(RunRemoval);
            removalThread.Start();
        }

        /// <summary>
        /// Start the removal on the current thread: will block until complete
        /// </summary>
        /// <param name="Settings">Removal settings (define removal details)</param>
        public void RunRemoval(RemovalSettings Settings)
        {
            _settings = Settings;
            _cancel = false;
            _status = RemovalStatus.Running;
            RunRemoval();
        }

        /// <summary>
        /// Shared body of both entry points. An exception from any step is logged and still ends in
        /// UpdateStats with the Exception status.
        /// </summary>
        private void RunRemoval()
        {
            try
            {
                RunRemovalScript();
            }
            catch (Exception ex)
            {
                // log reads _settings, which both entry points set before calling this.
                log();
                log("An unexpected exception occured: " + ex.Message);
                log("Stack Trace " + Environment.NewLine + ex.StackTrace);
                _status = RemovalStatus.Exception;
                UpdateStats();
            }
        }

        /// <summary>
        /// Runs the removal steps in a fixed order and checks _cancel between them. Every exit,
        /// whether finished or canceled, ends in UpdateStats, so EventRemovalComplete is raised on
        /// a cancel as well.
        /// </summary>
        private void RunRemovalScript()
        {

            if (_cancel)
            {
                UpdateStats();
                return;
            }



            // The web update runs before the tools are built and before installer codes are looked
            // up, so every later step uses the merged lists in Globals. A failed update only posts
            // a status message and the removal goes on with the lists already held.
            if (_settings.AutomaticUpdate)
            {
                DoWebUpdate();
            }

            if (_cancel)
            {
                UpdateStats();
                return;
            }

            RaiseEventUpdateStatusText("Stopping services");

            RaiseEventUpdateStatusText("Initializing removal");

            // LogLevel is cast straight into each tool's own LogLevels enum, so the settings value
            // must be valid for both enums.
            if (_settings.CreateLog)
            {
                _regSearch = new RegistrySearch((RegistrySearch.LogLevels)_settings.LogLevel);
                _ffr = new FileFolderRemover((FileFolderRemover.LogLevels)_settings.LogLevel);

                _ffr.EventLogUpdate += new FileFolderRemover.DelegateLogUpdate(log);
                _regSearch.EventLogUpdate += new RegistrySearch.DelegateLogUpdate(log);

            }
            else
            {
                _regSearch = new RegistrySearch();
                _ffr = new FileFolderRemover();
            }
            // Status events are wired in both branches, so progress text reaches EventUpdateStatus
            // even when no log is written.
            _regSearch.EventStatusUpdate += new RegistrySearch.DelegateStatusUpdate(RecieveEventStatusUpdate);
            _ffr.EventStatusUpdate += new FileFolderRemover.DelegateStatusUpdate(RecieveEventStatusUpdate);

            if (_cancel)
            {
                UpdateStats();
                return;
            }


            // Must run after _regSearch exists and before DeleteInstall. The codes it adds through
            // Globals.AddInstallCodes are what Get_Install_Codes hands to the install searches
            // below.
            FindCurrentInstallerCodes(_settings.Scanners);

            //One more time
            if (_cancel)
            {
                UpdateStats();
                return;
            }

            // Services are stopped before any file is deleted, because Windows will not delete the
            // executable of a running service. StopServices throws if _ffr was not built;
            // RunRemoval catches that and reports it as an error.
            StopServices(_settings.Scanners);

            
            if (_cancel)
            {
                UpdateStats();
                return;
            }

            RaiseEventUpdateStatusText("Deleting install");

            // Files are deleted even when RemoveInstallOnly is set. Only the registry, detection
            // and folder steps below are skipped.
            DeleteInstall(_settings.Scanners, _settings.UseHeruistics);

            if (_cancel)
            {
                UpdateStats();
                return;
            }

            RaiseEventUpdateStatusText("Deleting files");

            DeleteFiles(_settings.Scanners);

            if (_cancel)
            {
                UpdateStats();
                return;
            }

            //The rest of the removal is not needed for an install only removal
            if (!_settings.RemoveInstallOnly)
            {
                RaiseEventUpdateStatusText("Performing full registry removal");

                DeleteRegistry(_settings.Scanners, _settings.UseHeruistics);

                if (_cancel)
                {
                    UpdateStats();
                    return;
                }

                RaiseEventUpdateStatusText("Removing scanner detection");

                DeleteDetection(_settings.Scanners, _settings.UseHeruistics);

                if (_cancel)
                {
                    UpdateStats();
                    return;
                }

                RaiseEventUpdateStatusText("Deleting folders");

                DeleteFolders(_settings.Scanners);

                if (_cancel)
                {
                    UpdateStats();
                    return;
                }
            }

            // Complete is set only when no _cancel check fired. A canceled run keeps the
            // UserCanceled status that CancelRemoval set.
            _status = RemovalStatus.Complete;
            UpdateStats();
        }

        /// <summary>
        /// Gathers the results into removed and failed. It then drops both tools, so a later run
        /// builds fresh ones and its counts do not add to this run's.
        /// </summary>
        private void UpdateStats()
        {
            RaiseEventUpdateStatusText("Updating statistics");

            //A removal canceled or failed before its tools were made has nothing to report
            if (_regSearch == null || _ffr == null)
            {
                _regSearch = new RegistrySearch();
                _ffr = new FileFolderRemover();
            }

            //Get the updated stats
            string[] regItemsRemoved = _regSearch.RemovedItems;
            string[] fileRemoved = _ffr.GetTotalDeletedFiles();
            string[] folderRemoved = _ffr.GetTotalDeletedFolders();

            // Registry items come first, then folders, then files. For example, 3 registry hits, 1
            // folder and 2 files give a length of 6: registry at 0-2, the folder at 3 and files at
            // 4-5.
            removed = new string[regItemsRemoved.Length + fileRemoved.Length + folderRemoved.Length];

            regItemsRemoved.CopyTo(removed, 0);
            folderRemoved.CopyTo(removed, regItemsRemoved.Length);
            fileRemoved.CopyTo(removed, regItemsRemoved.Length + folderRemoved.Length);

            string[] regItemsFailed = _regSearch.FailedItems;
            string[] fileFailed = _ffr.GetTotalFailedFiles();
            string[] folderFailed = _ffr.GetTotalFailedFolders();

            // Uses the same registry, folder, file order as removed, so both arrays list their
            // categories alike.
            failed = new string[regItemsFailed.Length + fileFailed.Length + folderFailed.Length];

            regItemsFailed.CopyTo(failed, 0);
            folderFailed.CopyTo(failed, regItemsFailed.Length);
            fileFailed.CopyTo(failed, regItemsFailed.Length + folderFailed.Length);

            // The scanned total adds the registry count and the file/folder count. Items counted
            // by both tools are counted twice.
            scanned = (_regSearch.ScannedCount + _ffr.TotalScannedCount);

            // Nulling the tools makes the next RunRemoval build new ones. It also means a run
            // canceled before tool creation reports empty arrays rather than stale ones.
            _regSearch = null;
            _ffr = null;


            //Fire the event
            RaiseEventRemovalComplete();
        }


        /// <summary>
        /// Cancels a removal that is running
        /// </summary>
        public void CancelRemoval()
        {
            // The cancel is cooperative. A registry or file call already in progress finishes
            // first, and the run stops at the next _cancel check.
            RaiseEventUpdateStatusText("Canceling removal...");
            _cancel = true;
            _status = RemovalStatus.UserCanceled;
        }

        /// <summary>
        /// Aborts a currently executing removal - ***Thread is killed***
        /// </summary>
        public void AbortRemoval()
        {
            // Sets the same flags as CancelRemoval first, so the completion text still reads as
            // canceled if the thread gets as far as UpdateStats. Exceptions from Abort are
            // ignored.
            try
            {
                _cancel = true;
                _status = RemovalStatus.UserCanceled;
                if (removalThread != null)
                {
                    removalThread.Abort();
                }

            }
            catch { }

        }

        #endregion

        #region Removal mechanics

        #region Install


        /// <summary>
        /// Delete the Install for all scanners in the device database
        /// </summary>
        private void DeleteInstall()
        {
            DeleteInstall(null, false);
        }

        /// <summary>
        /// Delete the Install for specified scanners
        /// </summary>
        /// <param name="Scanners">Scanner names to delete</param>
        private void DeleteInstall(string[] Scanners)
        {
            DeleteInstall(Scanners, false);
        }
        /// <summary>
        /// Delete the Install for specified scanner
        /// </summary>
        /// <param name="Scanner">Scanner name to delete</param>
        private void DeleteInstall(string Scanner)
        {
            DeleteInstall(new string[] { Scanner }, false);
        }

        /// <summary>
        /// Removes the install for all scanners in the device database
        /// </summary>
        /// <param name="EnableHeruistics">Use Heuristics</param>
        private void DeleteInstall(bool EnableHeruistics)
        {
            DeleteInstall(null, EnableHeruistics);
        }

        /// <summary>
        /// Remove the install for specified scanners
        /// </summary>
        /// <param name="Scanners">String array of scanners to remove</param>
        /// <param name="EnableHeruistics">Use Heuristics</param>
        private void DeleteInstall(string[] Scanners, bool EnableHeruistics)
        {
            // Each search builds a new parameter object, so no setting carries over from one
            // search to the next. _cancel is checked between groups.
            if (_cancel) { return; }

            //Delete Install path (from devices) Data match: Value
            // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders\ Value ("c:\Program Files\Scanner")
            // Delete it all!  Any Value
            RegistrySearchParamaters rsp = new RegistrySearchParamaters();

            // By Product Code
            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchKey;
            rsp.SetKeyMatchText(Globals.Get_Product_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }
            // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders\ Value ("c:\Program Files\Nikon Coolscan\")
            // *Match Value contains vendor*
            // Delete it all!  Any Value
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders\";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchValue;
            rsp.SetValueMatchText(Globals.Get_Product_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteValue;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }
            // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders\ Value (" c:\Program Files\Application\")
            // *Match Value*
            // Delete it all!  Any Value
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders\";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchValue;
            rsp.SetValueMatchText(Globals.Get_Install_Path());

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteValue;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }
            // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders\ Value (" c:\Program Files\Application\" + all values under it!)
            // *Match Value*
            // Delete it all!  Any Value
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders\";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchValue;
            rsp.SetValueMatchText(Globals.Get_Install_Path());

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteValue;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }
            // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders\ Value ("Applications")
            // *Match Value*
            // Delete it all!  Any Value
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders\";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchValue;
            rsp.SetValueMatchText(Globals.Get_Product_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteValue;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            //Key match - component codes
            // HKLM\SOFTWARE\Classes\Installer\Products\000021090000-0000-0000-1000-0000000FF1CE})
            // *Key Match* component IDs: Defined below in infomation
            // Delete it all!  Any Key
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Classes\Installer\Products\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchKey;
            rsp.SetKeyMatchText(Globals.Get_Install_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            //Also do HKCU
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CURRENT_USER;
            rsp.RegistryKey = @"SOFTWARE\Classes\Installer\Products\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchKey;
            rsp.SetKeyMatchText(Globals.Get_Install_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }



            //Key match - component codes
            // HKLM\Software\Microsoft\Installer\Products\000021090000-0000-0000-1000-0000000FF1CE})
            // *Key Match* Also keyed with Product Code!
            // Delete it all!  Any Key
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"Software\Microsoft\Installer\Products\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchKey;
            rsp.SetKeyMatchText(Globals.Get_Install_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            //Also do HKCU
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CURRENT_USER;
            rsp.RegistryKey = @"Software\Microsoft\Installer\Products\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchKey;
            rsp.SetKeyMatchText(Globals.Get_Install_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;
            if (_cancel) { return; }

            // HKLM\SOFTWARE\Classes\Installer\Features\000021090000-0000-0000-1000-0000000FF1CE}
            // *Key Match*  Keyed with component codes
            // *Delete it all* Any Key
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Classes\Installer\Features\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchKey;
            rsp.SetKeyMatchText(Globals.Get_Install_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            //Also do HKCU
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CURRENT_USER;
            rsp.RegistryKey = @"SOFTWARE\Classes\Installer\Features\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchKey;
            rsp.SetKeyMatchText(Globals.Get_Install_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            //Key match - component codes
            // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-x\Products\0000000000...../Key : 000021090000-0000-0000-1000-0000000FF1CE})
            // *Key Match*
            // Delete it all!  Any Key
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\|\Products\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchKey;
            rsp.SetKeyMatchText(Globals.Get_Install_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;
            if (_cancel) { return; }

            //Data match : DisplayName
            //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-x\Products\0000000000...../InstallProperties/DisplayName = ScannerName
            //Match Data;  Deleting by Sub key count backstep
            //Search through the uer datfolder and delete by displayname
            // Back the resultant key up 1 subkey for a Delete counter of 1
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\|\Products\|\InstallProperties";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.DataMatchValueName = "DisplayName";
            // A null scanner list means all products, so DisplayName is matched against every
            // product name from Globals.
            if (Scanners == null)
            {
                rsp.SetDataValueMatchText(Globals.Get_Product_Name());
            }
            else
            {
                rsp.SetDataValueMatchText(Scanners);
            }

            rsp.DeleteBackXSubkeys = 1;
            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            //Key match - UpgradeCodes
            //HKLM\SOFTWARE\Classes\Installer\UpgradeCodes\32232521532D82D4DA0A7128EBBA58C3
            //Match Value, Delete Key
            // **It will also delete keys containing 0FF1CE which is bad, so ignore all of them**
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Classes\Installer\UpgradeCodes\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchValue;
            rsp.SetValueMatchText(Globals.Get_Install_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            //HKCU
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CURRENT_USER;
            rsp.RegistryKey = @"SOFTWARE\Classes\Installer\UpgradeCodes\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchValue;
            rsp.SetValueMatchText(Globals.Get_Install_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }


            //Key match - Components
            //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-x\Components\32232521532D82D4DA0A7128EBBA58C3
            //Match Value, Delete Key
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\|\Components\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchValue;
            rsp.SetValueMatchText(Globals.Get_Install_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            //Key match -  Product Code
            //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes\32232521532D82D4DA0A7128EBBA58C3
            //Match Value, Delete Key
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchValue;
            rsp.SetValueMatchText(Globals.Get_Install_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            //Data Match: Product Icon
            //HKLM\SOFTWARE\Classes\Installer\Products\000021090000-0000-0000-1000-0000000FF1CE}| ProductIcon
            //Match Data;  any Data, Delete Key(s)
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Classes\Installer\Products\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.DataMatchValueName = "ProductIcon";
            rsp.SetDataValueMatchText(Globals.Get_Product_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            //Also HKCU
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CURRENT_USER;
            rsp.RegistryKey = @"SOFTWARE\Classes\Installer\Products\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.DataMatchValueName = "ProductIcon";
            rsp.SetDataValueMatchText(Globals.Get_Product_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            //using data match: in the location DisplayName
            //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\...../{16EF13F4-1DD5-4F9E-9D34-FA55A19F7490}/DisplayName;  VS9000 Scan Software
            //Match Data;  any Data, Delete Key(s)        
            //Match displayname with product code. Delete the KEY at the path!
            rsp = new RegistrySearchParamaters();
            
            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.DataMatchValueName = "DisplayName";
            if (Scanners == null)
            {
                rsp.SetDataValueMatchText(Globals.Get_Product_Name());
            }
            else
            {
                rsp.SetDataValueMatchText(Scanners);
            }

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            //using data match: in the location DisplayName
            //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0000000000$$$000D0E7818962eb44868dc7c5280e39607\InstallProperties
            // =  "DisplayName"="VS9000 Scan Software"
            // and
            // Publisher = Velbevan
            // *Match Data*  Delete Key
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\|\Products\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.SubkeysContainingValueorData = "InstallProperties";
            rsp.DataMatchValueName = "DisplayName";
            if (Scanners == null)
            {
                rsp.SetDataValueMatchText(Globals.Get_Product_Name());
            }
            else
            {
                rsp.SetDataValueMatchText(Scanners);
            }

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            //using data match: in the location DisplayName
            //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0000000000$$$000D0E7818962eb44868dc7c5280e39607\InstallProperties 
            // =  "DisplayName"="VS9000 Scan Software"
            // and
            // Publisher = Velbevan
            // *Match Data*  Delete Key(s)
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\|\Products\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.SubkeysContainingValueorData = "InstallProperties";
            rsp.DataMatchValueName = "Publisher";
            rsp.SetDataValueMatchText(Globals.Get_Publisher());
            

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }


            // These broader matches use product names and publisher rather than codes, and they
            // run only when UseHeruistics is set.
            if (EnableHeruistics)
            {
                //Pirate data match (no product code)
                // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products............../InstallProperties/DisplayName, any data with product name
                //Match Data;  Any Value, Delete Key(s)
                //Match any product name, and back up to the user data location(XP/Vista path)
                rsp = new RegistrySearchParamaters();

                rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
                rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\|\Products\|\InstallProperties";

                rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
                rsp.DataMatchValueName = "DisplayName";
                rsp.SetDataValueMatchText(Globals.Get_Product_Name_Heuristics());

                rsp.DeleteBackXSubkeys = 1;
                rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
                rsp.ExactMatch = false;

                _regSearch.SearchRegistry(ref rsp);
                rsp = null;

                if (_cancel) { return; }


                //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{Velbevan GUID}!\Publisher: Velbevan or Xerox (Heuristics)
                rsp = new RegistrySearchParamaters();

                rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
                rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\|";

                rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
                rsp.DataMatchValueName = "Publisher";
                rsp.SetDataValueMatchText(Globals.Get_Publisher());

                rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
                rsp.ExactMatch = false;

                _regSearch.SearchRegistry(ref rsp);
                rsp = null;

                if (_cancel) { return; }



                //Pirate data match (no Product Code)
                // HKLM\SOFTWARE\Classes\Installer\Products{Velbevan GUID}}/ProductName, Any Data with product Name
                // Also could be that it is keyed with a GUID that does not have the 0FF1CE id
                rsp = new RegistrySearchParamaters();

                rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
                rsp.RegistryKey = @"SOFTWARE\Classes\Installer\Products\|";

                rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
                rsp.DataMatchValueName = "ProductName";
                rsp.SetDataValueMatchText(Globals.Get_Product_Name_Heuristics());

                rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
                rsp.ExactMatch = false;

                _regSearch.SearchRegistry(ref rsp);
                rsp = null;

                //Also HKCU
                rsp = new RegistrySearchParamaters();

                rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CURRENT_USER;
                rsp.RegistryKey = @"SOFTWARE\Classes\Installer\Products\|";

                rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
                rsp.DataMatchValueName = "ProductName";
                rsp.SetDataValueMatchText(Globals.Get_Product_Name_Heuristics());

                rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
                rsp.ExactMatch = false;

                _regSearch.SearchRegistry(ref rsp);
                rsp = null;
                if (_cancel) { return; }

                //Pirate data match (no Product Code)
                // HKLM\SOFTWARE\Classes\Installer\Features{Velbevan GUID}}/ProductName, Any Data with product Name
                // Also could be that it is keyed with a GUID that does not have the 0FF1CE id
                rsp = new RegistrySearchParamaters();

                rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
                rsp.RegistryKey = @"SOFTWARE\Classes\Installer\Features\|";

                rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
                rsp.DataMatchValueName = "ProductName";
                rsp.SetDataValueMatchText(Globals.Get_Product_Name_Heuristics());

                rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
                rsp.ExactMatch = false;

                _regSearch.SearchRegistry(ref rsp);
                rsp = null;

                //Also HKCU
                rsp = new RegistrySearchParamaters();

                rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CURRENT_USER;
                rsp.RegistryKey = @"SOFTWARE\Classes\Installer\Features\|";

                rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
                rsp.DataMatchValueName = "ProductName";
                rsp.SetDataValueMatchText(Globals.Get_Product_Name_Heuristics());

                rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
                rsp.ExactMatch = false;

                _regSearch.SearchRegistry(ref rsp);
                rsp = null;

                if (_cancel) { return; }

                // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders\ Value (" c:\Program Files\Application\" + all values under it!)
                // *Match Value*
                // Delete it all!  Any Value
                rsp = new RegistrySearchParamaters();

                rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
                rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders\";

                rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchValue;
                if (Scanners == null)
                {
                    rsp.SetValueMatchText(Globals.Get_Product_Name());
                }
                else
                {
                    rsp.SetValueMatchText(Scanners);
                }

                rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteValue;
                rsp.ExactMatch = false;

                _regSearch.SearchRegistry(ref rsp);
                rsp = null;

            }

        }
        #endregion

        #region Registry


        private void DeleteRegistry()
        {
            DeleteRegistry(null, false);
        }

        private void DeleteRegistry(string[] Scanners)
        {
            DeleteRegistry(Scanners, false);
        }

        private void DeleteRegistry(bool EnableHeruistics)
        {
            DeleteRegistry(null, EnableHeruistics);
        }

        /// <summary>
        /// Runs only when RemoveInstallOnly is false, after install entries and files are gone.
        /// </summary>
        private void DeleteRegistry(string[] Scanners, bool EnableHeruistics)
        {
            if (_cancel) { return; }


            RegistrySearchParamaters rsp = new RegistrySearchParamaters();

            //Key match: Scanner's last product code / install code
            //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\App Management\ARPCache\...\0000000000000000008305633CF8501320100B0100000F00
            //Match Key, Delete Key
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Management\ARPCache\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchKey;
            rsp.SetKeyMatchText(Globals.Get_Product_Codes(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            rsp = new RegistrySearchParamaters();

            //Data Match: COM Info
            //HKCR\CLSID\{E95689E3-96E9-43b2-BB39-59E77403BCC3}\TypeLib! ("{000021BC-0000-0000-1000-0000000FF1CE}")
            //Match Data, Delete Key along with parent
            // :Parent:{E95689E3-96E9-43b2-BB39-59E77403BCC3}"
            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CLASSES_ROOT;
            rsp.RegistryKey = @"CLSID\|\TypeLib";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.DataMatchValueName = string.Empty;
            rsp.SetDataValueMatchText(Globals.Get_TypeLib());

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;
            rsp.DeleteBackXSubkeys = 1;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;


            //Data Match: COM Info
            //HKCR\CLSID\{BE1E8460-49FF-11D5-A1D9-00508BBEBC6C}\ProgID
            //Match Data, Delete Key along with parent
            // :Parent:{E95689E3-96E9-43b2-BB39-59E77403BCC3}"
            if (_cancel) { return; }
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CLASSES_ROOT;
            rsp.RegistryKey = @"CLSID\|\ProgID";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.DataMatchValueName = string.Empty;

            rsp.SetDataValueMatchText(Globals.Get_TypeLib());

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;
            rsp.DeleteBackXSubkeys = 1;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            //Data Match: COM Info
            //HKCR\CLSID\{53CC4A22-38B2-11d5-A8C0-0040F6F49E5D}\InprocServer32! ("C:\Program Files\VisionDemosPaths.dll")
            //Match Data, Delete Key and parent
            // :Parent: "{656B762B-9C06-419E-8671-DE13C05CE2FD}"
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CLASSES_ROOT;
            rsp.RegistryKey = @"CLSID\|\InprocServer32";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.DataMatchValueName = string.Empty;
            rsp.SetDataValueMatchText(Globals.Get_Install_Path());

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;
            rsp.DeleteBackXSubkeys = 1;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            //Data Match: COM Info
            //HKCR\CLSID\{F47D64D6-38B2-11d5-A8C0-0040F6F49E5D}\LocalServer32! ("C:\Program Files\VisionDemosPathS.exe")
            //Match Data, Delete Key and parent
            // :Parent:{46274D41-D8B8-4CB1-A65C-8F9860C40EEF}"
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CLASSES_ROOT;
            rsp.RegistryKey = @"CLSID\|\LocalServer32";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.DataMatchValueName = string.Empty;
            rsp.SetDataValueMatchText(Globals.Get_Install_Path());

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;
            rsp.DeleteBackXSubkeys = 1;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            //Data Match: COM Info
            //HKCR\TypeLib\{EE479FC7-BF2D-11D4-98DB-002035CC7A38}\1.0\0\win32! ("C:\Program Files\VisionDemosPathS.exe")
            //Match Data, Delete Key and parent
            // :Parent:{46274D41-D8B8-4CB1-A65C-8F9860C40EEF}"
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CLASSES_ROOT;
            rsp.RegistryKey = @"TypeLib\|\HelpDir";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.DataMatchValueName = string.Empty;
            rsp.SetDataValueMatchText(Globals.Get_Install_Path());

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;
            rsp.DeleteBackXSubkeys = 1;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

	        // HKCR\TypeLib\{409728F3-EDAB-11d4-98DB-002035CC7A38}\
	        // * Match Key * DELETE ALL!
	        rsp = new RegistrySearchParamaters();
                                      
	        rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CLASSES_ROOT;
	        rsp.RegistryKey = @"|";

	        rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchKey;
	        rsp.SetKeyMatchText(Globals.Get_TypeLib());

	        rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
	        rsp.ExactMatch = false;
	        rsp.DeleteBackXSubkeys = 0;

	        _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            //Otherwise, delete the installer data
            //Data Match: Installer Data
            //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-x\Components\3-90F39BCDF4ABA244083156E516503E14}  
            // (Value matches: "C:\Program Files\")
            //Match Data, Delete Key(s)
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\|\Components\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchDataAny;
            rsp.SetDataValueMatchText(Globals.Get_Folders());

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;
            if (_cancel) { return; }

            //Otherwise, delete the installer data
            //Data Match: Installer Data
            //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-x\Components\3-90F39BCDF4ABA244083156E516503E14}  
            // (Value matches: "C:\Program Files\")
            //Match Data, Delete Key(s)
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\|\Components\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchDataAny;
            rsp.SetDataValueMatchText(Globals.Get_Install_Path());

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;
            if (_cancel) { return; }
            //Key match: Scanner's Vendor id, Vendor Tel-Uninstall
            //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\App Management\ARPCache\Velbevan, Inc.
            //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\App Management\ARPCache\Velbevan Backup!
            //Match Key, Delete Key
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Management\ARPCache\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchKey;
            // These vendor key names are fixed here rather than taken from Globals, so a web
            // update does not change them.
            rsp.SetKeyMatchText(new string[] { "velbevan", "velbevan backup" });

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;

            if (_cancel) { return; }

            // This heuristic matches on manufacturer name alone.
            if (EnableHeruistics)
            {
                //Pirate driver store entries
                //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\DIFx\DriverStore\{
                // "ManufacturerName"="Velbevan"
                // Match Data, Delete Key(s)
                // *** This may be causing issues elsewhere on the system if other scanners manufactured by Velbevan are present in the system. ***
                rsp = new RegistrySearchParamaters();

                rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
                rsp.RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\DIFx\DriverStore\|";

                rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
                rsp.DataMatchValueName = "ManufacturerName";
                rsp.SetDataValueMatchText(Globals.Get_Publisher());

                rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
                rsp.ExactMatch = false;

                _regSearch.SearchRegistry(ref rsp);
                rsp = null;
            }
        }

        /// <summary>
        /// EnableHeruistics is accepted but no search here depends on it. The USB keys are matched
        /// against the VIDs from Globals.
        /// </summary>
        private void DeleteDetection(string[] Scanners, bool EnableHeruistics)
        {
            if (_cancel) { return; }


            RegistrySearchParamaters rsp = new RegistrySearchParamaters();
            //New ARPCache entries (Vista Default)
            //HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\App Management\ARPCache\VelbeVan,Inc. 1
            //Match Key, Delete Key
            //VIDs: HKLM\SYSTEM\CurrentControlSet\Enum\USB\VID_1411&PID_4CEC\H17900  !! If not removed, device will be cached by windows.  This causes issues.
            //-----
            // Match the VID with the scanner VID!;  This is not as convenient:  A removed device may not be scanned by the portal! this is no good!
            //Match Key, Delete Key
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SYSTEM\CurrentControlSet\Enum\USB\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchKey;
            rsp.SetKeyMatchText(Globals.Get_VIDS(Scanners));

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp);
            rsp = null;
        }

        #endregion

        #region Filesystem

        /// <summary>
        /// Removes all installed files
        /// </summary>
        private void DeleteFiles()
        {
            DeleteFiles(null);
        }

        /// <summary>
        /// Removes files for the specified scanners
        /// </summary>
        /// <param name="Scanners">String array of the scanners to remove</param>
        private void DeleteFiles(string[] Scanners)
        {
            if (_cancel) { return; }

            // A null list removes the files of every known product.
            if (Scanners == null)
            {
                _ffr.RemoveFile(Globals.Get_Files());
                return;
            }
            _ffr.RemoveFile(Globals.Get_Files(Scanners));
        }

        /// <summary>
        /// Removes all installed folders
        /// </summary>
        private void DeleteFolders()
        {
            DeleteFolders(null);
        }

        /// <summary>
        /// Removes folders for the specified scanners
        /// </summary>
        /// <param name="Scanners">String array of the scanners to remove</param>
        private void DeleteFolders(string[] Scanners)
        {
            if (_cancel) { return; }

            // Folders are removed last, after the registry entries that point into them.
            if (Scanners == null)
            {
                _ffr.RemoveFolder(Globals.Get_Folders());
                return;
            }

            _ffr.RemoveFolder(Globals.Get_Folders(Scanners));
        }

        /// <summary>
        /// Stops all services on the device database
        /// </summary>
        private void StopServices()
        {
            StopServices(null);
        }

        /// <summary>
        /// Stops services for the specified scanners
        /// </summary>
        /// <param name="Scanners">The scanners to stop the services for</param>
        private void StopServices(string[] Scanners)
        {
            if (_cancel) { return; }

            //Make sure the file remover was set
            if (_ffr == null)
            {
                // Thrown rather than skipped, so the run ends with the Exception status instead of
                // deleting files while services may still be running.
                throw new NullReferenceException("FileRemover has not been properly initalized");
            }
            else
            {
                if (Scanners == null)
                {
                    _ffr.KillService(Globals.Get_Services());
                    return;
                }
                _ffr.KillService(Globals.Get_Services(Scanners));
            }
        }
        #endregion

        #endregion

        #region Event Handlers
        /// <summary>
        /// Signals the event handlers with a new status message
        /// </summary>
        private void RaiseEventUpdateStatusText(string Message)
        {
            // Invoking an event with no subscribers would throw, so each raise is guarded.
            if (EventUpdateStatus != null)
            {
                EventUpdateStatus(Message);
            }
        }

        /// <summary>
        /// Signals the event handlers that the removal is complete
        /// </summary>
        private void RaiseEventRemovalComplete()
        {
            //Update the form
            if (_status == RemovalStatus.UserCanceled)
            {
                // Any status other than UserCanceled or Complete, such as Exception, is reported
                // as an error.
                RaiseEventUpdateStatusText("Removal Canceled");
            }
            else if (_status == RemovalStatus.Complete)
            {
                RaiseEventUpdateStatusText("Removal Complete");
            }
            else
            {
                RaiseEventUpdateStatusText("Error during removal");
            }

            //Fire the event
            if (EventRemovalComplete != null)
            {
                EventRemovalComplete();
            }

        }

        private void RecieveEventStatusUpdate(string Message)
        {
            RaiseEventUpdateStatusText(Message);
        }

        #endregion




        /// <summary>
        /// Searches the registry and looks for current installer IDs (from Com Data) : adds these to the current installer codes
        /// </summary>
        private void FindCurrentInstallerCodes()
        {
            FindCurrentInstallerCodes(Globals.Get_Product_Name());
        }

        /// <summary>
        /// Searches the registry and looks for current installer IDs (from Com Data). Adds these to the respective current installer codes
        /// </summary>
        /// <param name="Scanners">Scanners to search for</param>
        private void FindCurrentInstallerCodes(string[] Scanners)
        {
            // A null list searches under every product name known to Globals.
            if (Scanners == null) { Scanners = Globals.Get_Product_Name(); }
            foreach (string scanner in Scanners)
            {
                FindCurrentInstallerCodes(scanner);
            }
        }
        /// <summary>
        /// Searches the registry and looks for current installer IDs (from Com Data).  Adds these to the respective current installer codes
        /// </summary>
        /// <param name="Scanner">Scanner to search for</param>
        private void FindCurrentInstallerCodes(string Scanner)
        {
            // HKLM\SOFTWARE\Classes\Installer\products"
            //Match Value Name "ProductName"
            //Dump the key values
            RegistrySearchParamaters rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"SOFTWARE\Classes\Installer\products\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.DataMatchValueName = "ProductName";
            rsp.SetDataValueMatchText(Scanner);

            // Search only: DoNotDelete lists matching keys and removes nothing. Each key name
            // found is kept as an install code for that scanner.
            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DoNotDelete;
            rsp.ExactMatch = false;

            string[] results;
            _regSearch.SearchRegistry(ref rsp, out results);
            rsp = null;

            // When nothing matches, results may be null, and StripRegPath and AddInstallCodes are
            // skipped.
            if (results != null)
            {
                StripRegPath(ref results);
                Globals.AddInstallCodes(Scanner, results);
                results = null;
            }

            //Also HKCU
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CURRENT_USER;
            rsp.RegistryKey = @"SOFTWARE\Classes\Installer\products\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.DataMatchValueName = "ProductName";
            rsp.SetDataValueMatchText(Scanner);

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DoNotDelete;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp, out results);
            rsp = null;

            if (results != null)
            {
                StripRegPath(ref results);
                Globals.AddInstallCodes(Scanner, results);
                results = null;
            }


            //Also look in Software\Microsoft\Installer\Products

            // HKLM\Software\Microsoft\Installer\Products"
            //Match Value Name "ProductName"
            //Dump the key values
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            rsp.RegistryKey = @"Software\Microsoft\Installer\Products\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.DataMatchValueName = "ProductName";
            rsp.SetDataValueMatchText(Scanner);

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DoNotDelete;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp, out results);
            rsp = null;

            if (results != null)
            {
                StripRegPath(ref results);
                Globals.AddInstallCodes(Scanner, results);
                results = null;
            }

            //Also HKCU
            rsp = new RegistrySearchParamaters();

            rsp.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_CURRENT_USER;
            rsp.RegistryKey = @"Software\Microsoft\Installer\Products\|";

            rsp.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            rsp.DataMatchValueName = "ProductName";
            rsp.SetDataValueMatchText(Scanner);

            rsp.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DoNotDelete;
            rsp.ExactMatch = false;

            _regSearch.SearchRegistry(ref rsp, out results);
            rsp = null;

            if (results != null)
            {
                StripRegPath(ref results);
                Globals.AddInstallCodes(Scanner, results);
                results = null;
            }
        }

        /// <summary>
        /// Reduces each full key path to its last segment. For example,
        /// "HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Installer\products\ABC" becomes "ABC".
        /// </summary>
        private void StripRegPath(ref string[] Keys)
        {
            if (Keys == null) { return; }

            for (int i = 0; i < Keys.Length; i++)
            {
                //Get the position after the last "\\"
                int pos = Keys[i].LastIndexOf("\\");
                // A path with no backslash gives -1 + 1 = 0, so the whole string is kept.
                pos++;

                if (pos < 0) { pos = 0; }

                Keys[i] = Keys[i].Substring(pos);
            }
        }

        /// <summary>
        /// Downloads an INI-style list and merges each "[Name]" section into Globals. It returns
        /// false on any exception; sections merged before the failure stay merged.
        /// </summary>
        public bool DoWebUpdate()
        {
            //Count items before
            int beforeScan = Globals.Get_Product_Name_Count();
            int beforePC = Globals.Get_Product_Code_Count();
            int beforeIC = Globals.Get_Install_Codes_Count();

            StreamReader sr = null;

            string error = string.Empty;

            try
            {
                RaiseEventUpdateStatusText("Verifying connection to server...");

                System.Net.WebRequest wr = System.Net.WebRequest.Create(Globals.UPDATE_URL);
                // 30000 ms, so GetResponse gives up after 30 seconds.
                wr.Timeout = 30000;

                RaiseEventUpdateStatusText("Requesting file...");

                System.Net.WebResponse resp = wr.GetResponse();

                RaiseEventUpdateStatusText("Downloading file...");

                // false turns off byte-order-mark detection, so the text is read with the default
                // UTF-8 encoding.
                sr = new StreamReader(resp.GetResponseStream(), false);

                int bytesRead = 0;

                Globals.InstalledItem item = null;

                List<string> VIDs = new List<string>();
                List<string> installerCodes = new List<string>();
                List<string> productCodes = new List<string>();

                List<string> files = new List<string>();
                List<string> folders = new List<string>();
                List<string> services = new List<string>();

                while (!sr.EndOfStream)
                {
                    string l = sr.ReadLine();
                    // ReadLine drops the line break, and each char is counted as two bytes. This
                    // makes the shown count an estimate; for example, "file=a.dll" adds 20.
                    bytesRead += (l.Length * 2); //Unicode

                    l = l.Trim();

                    RaiseEventUpdateStatusText("Downloading file, bytes read: " + bytesRead.ToString());

                    // Lines whose first non-space char is ';' are whole-line comments.
                    if (!l.StartsWith(";"))
                    {
                        //Strip comments
                        if (l.Contains(";"))
                        {
                            // Everything after the first ';' is cut, even inside quotes, so no
                            // value can hold a ';'.
                            l = l.Substring(0, l.IndexOf(';'));
                        }
                        

                        //Trim Spaces
                        l = l.Trim();

                        if (!string.IsNullOrEmpty(l))
                        {
                            //Header
                            if (l.StartsWith("[") && l.EndsWith("]"))
                            {
                                // A new header closes the previous section. Only lists that
                                // gathered entries are added, so an empty list never reaches the
                                // item.
                                if (item != null)
                                {
                                    //Update last item
                                    if (files.Count > 0)
                                    {
                                        item.AddFiles(files.ToArray());
                                    }
                                    if (folders.Count > 0)
                                    {
                                        item.AddFolders(folders.ToArray());
                                    }
                                    if (installerCodes.Count > 0)
                                    {
                                        item.AddInstallerCode(installerCodes.ToArray());
                                    }
                                    if (productCodes.Count > 0)
                                    {
                                        item.AddProductCode(productCodes.ToArray());
                                    }
                                    if (VIDs.Count > 0)
                                    {
                                        item.AddVID(VIDs.ToArray());
                                    }
                                    if (services.Count > 0)
                                    {
                                        item.AddService(services.ToArray());
                                    }

                                    //Add the item back to the installed items list.
                                    Globals.UpdateOrAddItem(item);

                                }

                                item = null;

                                //Create next item
                                item = new Globals.InstalledItem(l.TrimStart('[').TrimEnd(']'));

                                // Cleared only after the previous item was merged, so each section
                                // starts with empty lists.
                                productCodes.Clear();
                                installerCodes.Clear();
                                VIDs.Clear();
                                files.Clear();
                                folders.Clear();
                                services.Clear();


                            }
                            else
                                //content
                                if (item != null && l.Contains("="))
                            {

                                // Reached only once a header has created item. key=value lines
                                // before the first header, and lines without '=', are dropped.
                                string sKey = string.Empty;
                                string[] sValues;

                                SplitINIEntry(l, out sKey, out sValues);

                                if (!string.IsNullOrEmpty(sKey) && sValues != null && sValues.Length >= 1)
                                {
                                    // Keys are compared in lower case, so "ProductCode" and
                                    // "productcode" are the same. Unknown keys are skipped.
                                    switch(sKey.ToLower())
                                    {
                                        case "productcode":
                                            productCodes.AddRange(sValues);
                                            break;
                                        case "installcode":
                                            installerCodes.AddRange(sValues);
                                            break;
                                        case "vid":
                                            VIDs.AddRange(sValues);
                                            break;
                                        case "file":
                                            files.AddRange(sValues);
                                            break;
                                        case "folder":
                                            folders.AddRange(sValues);
                                            break;
                                        case "service":
                                            services.AddRange(sValues);
                                            break;
                                        default:
                                            break;
                                    }

                                }
                            }
                        }
                    }
                }

                //Last Item
                if (item != null)
                {
                    //Update last item
                    if (files.Count > 0)
                    {
                        // The last section has no header after it, so it is merged here.
                        item.AddFiles(files.ToArray());
                    }
                    if (folders.Count > 0)
                    {
                        item.AddFolders(folders.ToArray());
                    }
                    if (installerCodes.Count > 0)
                    {
                        item.AddInstallerCode(installerCodes.ToArray());
                    }
                    if (productCodes.Count > 0)
                    {
                        item.AddProductCode(productCodes.ToArray());
                    }
                    if (VIDs.Count > 0)
                    {
                        item.AddVID(VIDs.ToArray());
                    }
                    if (services.Count > 0)
                    {
                        item.AddService(services.ToArray());
                    }

                    //Add the item back to the installed items list.
                    Globals.UpdateOrAddItem(item);

                }
            }
            catch (Exception ex)
            {
                //Alert the user the the update failed, and return false.
                error = ex.Message;
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }


            // error stays empty only when no exception was caught. The counts are net changes; for
            // example, 5 product names before and 7 after shows "New scanners: 2".
            if (error == string.Empty)
            {
                RaiseEventUpdateStatusText("Update complete. New scanners: " + Convert.ToString(Globals.Get_Product_Name_Count() - beforeScan) + ", New Product Codes: " + Convert.ToString(Globals.Get_Product_Code_Count() - beforePC) + ", New Install Codes: " + Convert.ToString(Globals.Get_Install_Codes_Count() - beforeIC));
                return true;
            }
            else
            {
                RaiseEventUpdateStatusText("Error during update: " + error + ".");
                return false;
            }
        }

        /// <summary>
        /// This function takes a string of the format "Key = value1, value2, "puts all, commas included" and parses it to a string array"
        /// </summary>
        /// <param name="Entry">The INI "Key = Value" entry</param>
        /// <param name="Key">The Key of the entry (before the =)</param>
        /// <param name="Values">An array of the values (anything to the right of the =).  If comma delimited, will be an array of the values.</param>
        /// <returns>Number of elements found in the string</returns>
        private int SplitINIEntry(string Entry, out string Key, out string[] Values)
        {
            // Splits one entry into a key and a list of values. For example, file = "a, b", c
            // gives Key "file" and Values ["a, b", "c"]. Quote marks are dropped and only group
            // text.
            const char delimiter = '='; //delimiter between the key and the values
            const char valueDelimiter = ','; //delimiter between the values

            List<string> result = new List<string>();
            string key = string.Empty;
            string temp = string.Empty;

            bool matchingQuote = false;
            bool valueOnRight = false;

            foreach (char c in Entry.ToCharArray())
            {

                if (c == '\"') //test for quotation mark
                {
                    // A ',' or '=' between quotes is kept as text. An unclosed quote keeps the
                    // rest of the line in one value.
                    matchingQuote = !matchingQuote;
                }
                else if (c == (valueOnRight ? valueDelimiter : delimiter) && !matchingQuote)
                {
                    // Before the first '=' only '=' splits; after it only ',' splits, so a second
                    // '=' stays part of a value. Empty values between commas are dropped.
                    if (valueOnRight)
                    {
                        if (!string.IsNullOrEmpty(temp.Trim()))
                        {
                            result.Add(temp.Trim());
                        }
                        temp = string.Empty;
                    }
                    else
                    {
                        //Empty data on the right - invalid entry
                        if (string.IsNullOrEmpty(temp)) { break; }

                        //First delimitor, get the key
                        key = temp.Trim();
                        // A key made only of spaces passes the check above but trims to empty
                        // here. The caller's IsNullOrEmpty check then drops the entry.
                        valueOnRight = true;
                        temp = string.Empty;
                    }
                }
                else
                {
                    temp += c.ToString();
                }
            }

            // Adds the text after the last comma. When no value was found, Values is null, not an
            // empty array, and the return is 0.
            if (valueOnRight && !string.IsNullOrEmpty(temp.Trim()))
            {
                result.Add(temp.Trim());
            }

            //Set the key to the output value
            Key = key;

            //Set the values to the output value
            Values = result.Count > 0 ? result.ToArray() : null;

            //Return the number of elements found.
            return result.Count;
        }
        #region Logging functions
        /// <summary>
        /// Write a blank space, as long as logging is enabled, and the file was previously set correctly
        /// </summary>
        private void log()
        {
            log(string.Empty);
        }

        /// <summary>
        /// Writes Text to the log file, as long as logging is enabled, and the file was previously set correctly.        
        /// </summary>
        /// <param name="Text">String: the text to write</param>
        private void log(string Text)
        {
            // Logging stops for good once _swError is set, for the life of this Remover.
            if (!_settings.CreateLog || _settings.LogFilePath == null || _swError) { return; }

            if (sw == null)
            {
                // The writer is opened on the first line logged. Later runs on the same Remover
                // keep writing to that file until Dispose.
                InitalizeWriter();
                if (sw == null)
                {
                    //Could not initalize log
                    return;
                }
            }
            try
            {
                sw.WriteLine(GetDate() + "  " + Text);
                sw.Flush();
            }
            catch
            {
                //Turn off logging
                _swError = true;
            }
        }

        /// <summary>
        ///  Initalizes the stream writer object if (a) logging is on and (b) the file was set correctly
        /// </summary>
        private void InitalizeWriter()
        {
            if (_swError) { return; }
            try
            {
                //If The file already exists, remove it
                if (File.Exists(_settings.LogFilePath))
                {
                    // The file is replaced only when the writer is first opened, so each log
                    // starts from empty.
                    File.Delete(_settings.LogFilePath);
                }
                sw = new StreamWriter(_settings.LogFilePath, false);

                sw.WriteLine("Begin Log File");
                sw.WriteLine(DateTime.Now.ToString());
                sw.WriteLine();
                sw.WriteLine();
                sw.Flush();
            }
            catch
            {
                // Any failure to open leaves sw null and sets _swError, so later log calls return
                // at once instead of retrying.
                _swError = true;
            }
        }

        /// <summary>
        /// Gets the current time in the format [HH.MM.SS.MMMM], as a sustring
        /// </summary>
        /// <returns>[HH:MM.SS.MMMM]</returns>
        private string GetDate()
        {


            //Date/time
            string dt;
            // For example, 9:05:03.042 gives "[09.05.03.0042]". Milliseconds are padded to four
            // digits.
            dt = "[";
            dt += DateTime.Now.Hour.ToString().PadLeft(2, '0');
            dt += ".";
            dt += DateTime.Now.Minute.ToString().PadLeft(2, '0');
            dt += ".";
            dt += DateTime.Now.Second.ToString().PadLeft(2, '0');
            dt += ".";


            //Milliseconds
            dt += DateTime.Now.Millisecond.ToString().PadLeft(4, '0');
            dt += "]";

            return dt;
        }
        #endregion


        #region Object ManagerMethods

        /// <summary>
        /// Writes the summary only if a log was opened. It reads ItemsRemoved and ItemsFailed,
        /// which are set by UpdateStats; if that has not run, the summary fails silently and the
        /// writer is still disposed.
        /// </summary>
        public void Dispose()
        {
            if (sw != null)
            {
                if (_settings.CreateLog)
                {
                    try
                    {
                        sw.WriteLine();
                        sw.WriteLine();
                        sw.WriteLine("==Items Removed==");
                        foreach (string temp in ItemsRemoved)
                        {
                            sw.WriteLine(temp);
                        }
                        sw.WriteLine();
                        sw.WriteLine("==Items Failed==");
                        foreach (string temp in ItemsFailed)
                        {
                            sw.WriteLine(temp);
                        }
                        sw.WriteLine();
                        sw.WriteLine();
                        sw.WriteLine("==Summary==");
                        sw.WriteLine("Items removed: " + ItemsRemovedCount.ToString());
                        sw.WriteLine("Items failed: " + ItemsFailedCount.ToString());
                        sw.WriteLine("Items scanned: " + ItemsScannedCount.ToString());
                        sw.WriteLine();
                        sw.WriteLine(DateTime.Now.ToString());

                        sw.WriteLine("End Log File");
                        sw.Flush();
                    }
                    catch { }


                }
                sw.Dispose();
                // With sw null, a second Dispose does nothing, and a later log call would open a
                // new file.
                sw = null;
            }
        }

        #endregion
    }
}
