namespace Velbevan.Utilities.ManualRemover
{
    /// <summary>
    /// The details of one removal, handed to Remover.RunRemoval or Remover.RunRemovalAsync.
    /// </summary>
    public class RemovalSettings
    {
        private string[] _scanners;
        private bool _removeInstallOnly;
        private bool _useHeruistics;
        private bool _automaticUpdate;
        private bool _createLog;
        private string _logFilePath;
        private int _logLevel;

        /// <summary>
        /// Catalogue names of the scanners to remove; null removes every catalogued scanner.
        /// </summary>
        public string[] Scanners
        {
            get { return _scanners; }
            set { _scanners = value; }
        }
        /// <summary>
        /// Removes only the install entries and files: no COM, USB or folder removal.
        /// </summary>
        public bool RemoveInstallOnly
        {
            get { return _removeInstallOnly; }
            set { _removeInstallOnly = value; }
        }
        /// <summary>
        /// Also removes entries matched by publisher, product name hints and the driver store.
        /// </summary>
        public bool UseHeruistics
        {
            get { return _useHeruistics; }
            set { _useHeruistics = value; }
        }
        /// <summary>
        /// Updates the catalogue from the update server before the removal.
        /// </summary>
        public bool AutomaticUpdate
        {
            get { return _automaticUpdate; }
            set { _automaticUpdate = value; }
        }
        /// <summary>
        /// Writes a log to LogFilePath.
        /// </summary>
        public bool CreateLog
        {
            get { return _createLog; }
            set { _createLog = value; }
        }
        /// <summary>
        /// The log file, replaced when the log starts.
        /// </summary>
        public string LogFilePath
        {
            get { return _logFilePath; }
            set { _logFilePath = value; }
        }
        /// <summary>
        /// 0 NoLog, 1 ErrorOnly, 2 Informational, 3 Verbose.
        /// </summary>
        public int LogLevel
        {
            get { return _logLevel; }
            set { _logLevel = value; }
        }
    }
}
