/*
 * Searches one Windows registry hive for keys under a path, filters them by key name, value name
 * or value data, and can delete what matches. SearchRegistry is the entry point: it lists the
 * candidate keys, hands them to the matcher picked by MatchMode, can move each match up a few
 * levels with TruncateKeyPath, and then calls DeleteKeys or DeleteValue. Every step reports
 * progress through EventStatusUpdate and sends diagnostic text through EventLogUpdate, and
 * loglevel decides how much text is sent. Results build up in _scanned, _removed and _failed, and
 * the count and item properties expose them. The wildcard character in DELIM is shared state, set
 * at the start of each search and read by the enumeration methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Permissions;
using Microsoft.Win32;

namespace Velbevan.Utilities.ManualRemover
{
    #region Object
    public partial class RegistrySearch
    {
        #region Enums
        /// <summary>
        /// The levels are ordered from 0 (NoLog) to 3 (Verbose). Every check in the class tests
        /// loglevel &gt;= level, so each level also prints the messages of the levels below it. For
        /// example, Informational prints its own messages and ErrorOnly messages, but not Verbose
        /// ones.
        /// </summary>
        internal enum LogLevels : int
        {
            NoLog,
            ErrorOnly,
            Informational,
            Verbose
        }
        #endregion

        #region Events
        /// <summary>
        /// Carries the key being worked on, or a "Deleting: ..." line, while matching and deleting
        /// run. An empty message clears the status at the end of each pass.
        /// </summary>
        public delegate void DelegateStatusUpdate(string Message);
        public event DelegateStatusUpdate EventStatusUpdate;
        /// <summary>
        /// Receives every diagnostic line that log() produces, including blank lines that act as
        /// spacing. If no handler is attached, the text is dropped.
        /// </summary>
        public delegate void DelegateLogUpdate(string Message);
        public event DelegateLogUpdate EventLogUpdate;
        #endregion

        #region Actions
        /// <summary>
        /// Sends an empty string so listeners can clear their status display. The matchers and
        /// deleters call this after their loop ends.
        /// </summary>
        private void UpdateStatus()
        {
            UpdateStatus(String.Empty);
        }
        /// <summary>
        /// Raises the event only when a handler is attached, so a missing subscriber never causes a
        /// null call.
        /// </summary>
        private void UpdateStatus(string Message)
        {
            if (EventStatusUpdate != null)
            {
                EventStatusUpdate(Message);
            }
        }

        #region Properties
        /// <summary>
        /// SearchRegistry adds to _removed and never clears it, so this total keeps growing across
        /// successive searches on the same instance.
        /// </summary>
        public int RemovedCount
        {
            get { return _removed.Count; }
        }
        public int FailedCount
        {
            get { return _failed.Count; }
        }
        /// <summary>
        /// ToArray(typeof(string)) builds a new typed array each time, so callers get a snapshot
        /// and cannot change the internal list through it.
        /// </summary>
        public string[] FailedItems
        {
            get { return (string[])_failed.ToArray(typeof(string)); }
        }
        public string[] RemovedItems
        {
            get { return (string[])_removed.ToArray(typeof(string)); }
        }
        /// <summary>
        /// Counts candidate keys, not matches. Each search adds the length of its enumerated key
        /// list, even in ListOnly mode or when nothing matches.
        /// </summary>
        public int ScannedCount
        {
            get { return _scanned; }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Holds one entry for each key or value whose deletion threw. Entries are written as
        /// "&lt;root&gt;\&lt;path&gt;\" for keys and "&lt;root&gt;\&lt;path&gt;\&lt;value&gt;" for
        /// values.
        /// </summary>
        private ArrayList _failed = new ArrayList();
        /// <summary>
        /// Uses the same format as _failed. Key entries end with a backslash and value entries end
        /// with the value name, so the two kinds can be told apart.
        /// </summary>
        private ArrayList _removed = new ArrayList();
        /// <summary>
        /// Stays at zero until the first search that finds keys, and never decreases.
        /// </summary>
        private int _scanned;
        #endregion

        /// <summary>
        /// Marks the "any key" position in a search path. It starts as '|' and each search with a
        /// non-zero RegistryKeyWildcard replaces it. The new value then stays for later calls on
        /// the same instance.
        /// </summary>
        private char DELIM = '|';
        /// <summary>
        /// Holds the LogLevels value as an int. The parameterless constructor leaves it at 0, which
        /// is NoLog, so that instance produces no log text at all.
        /// </summary>
        private int loglevel;

        #region Search and Destroy
        /// <summary>
        /// Leaves loglevel at its default of 0, so nothing is logged.
        /// </summary>
        internal RegistrySearch() { }
        internal RegistrySearch(LogLevels LogLevel)
        {
            this.loglevel = (int)LogLevel;
        }
        /// <summary>
        /// Runs the full search and delete but discards the resulting key list. This suits callers
        /// that only read the counts and item properties afterwards.
        /// </summary>
        public void SearchRegistry(ref RegistrySearchParamaters SearchParamaters)
        {
            string[] Results;
            SearchRegistry(ref SearchParamaters, out Results);
            Results = null;
        }
        /// <summary>
        /// Steps run in this order: set the wildcard, log the request, enumerate candidate keys,
        /// count them as scanned, match and optionally delete according to MatchMode, then return
        /// the keys. SearchResults is null when enumeration finds nothing. SearchParamaters is
        /// passed by ref, but this method only reads it.
        /// </summary>
        public void SearchRegistry(ref RegistrySearchParamaters SearchParamaters, out string[] SearchResults)
        {
            // set the wildcard charater
            if (SearchParamaters.RegistryKeyWildcard != '\0')
            {
                // The '\0' test lets a caller keep the current wildcard by leaving this field
                // unset.
                this.DELIM = SearchParamaters.RegistryKeyWildcard;
            }

            // Logs a summary of the request only at Informational or Verbose, with two blank lines
            // and a ruler to separate one search from the next.
            if (this.loglevel >= (int)LogLevels.Informational)
            {
                log();
                log();
                log("-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-");
                log("Starting New Registry Search");
                // Replaces the wildcard with "[AnyKey]" in the logged path only, so the log is
                // readable. The path used for the search is not changed.
                log("\tSearching in " + SearchParamaters.KeyRoot.ToString() + "\\" + SearchParamaters.RegistryKey.Replace(DELIM.ToString(), "[AnyKey]"));
                switch (SearchParamaters.MatchMode)
                {
                    case RegistrySearchParamaters.MatchModeOptions.ListOnly:
                        log("\tListing keys");
                        break;
                    case RegistrySearchParamaters.MatchModeOptions.MatchKey:
                        log("\tLooking for key matching:");
                        foreach (string Match in SearchParamaters.KeyMatchText)
                        {
                            log("\t\t" + Match);
                        }
                        break;
                    case RegistrySearchParamaters.MatchModeOptions.MatchValue:
                        log("\tLooking for value matching:");
                        foreach (string Match in SearchParamaters.ValueMatchText)
                        {
                            log("\t\t" + Match);
                        }
                        break;
                    case RegistrySearchParamaters.MatchModeOptions.MatchData:
                        log("\tLooking for data matching:");
                        foreach (string Match in SearchParamaters.DataValueMatchText)
                        {
                            log("\t\t" + Match);
                        }
                        log("\tIn value matching:");
                        log("\t\t" + SearchParamaters.DataMatchValueName);
                        break;
                }
            }

            // Gives the out parameter a value before the early return below, so callers see null
            // when there are no keys.
            SearchResults = null;

            string[] KeysToSearch;

            // An empty path means the top level of the hive. GetSubKeys(root) returns bare subkey
            // names there rather than full paths, but at the top level a name and its path are the
            // same.
            if (SearchParamaters.RegistryKey == string.Empty)
            {
                KeysToSearch = GetSubKeys(SearchParamaters.KeyRoot);
            }
            else
            {
                // Any non-empty path goes to the wildcard-aware enumerator. The matchers below
                // then work on the full key paths it returns.
                KeysToSearch = GetSubKeysEnum(SearchParamaters.KeyRoot, SearchParamaters.RegistryKey);
            }

            // Stops before counting or matching. In this case nothing is added to _scanned and no
            // deletion happens.
            if (KeysToSearch == null)
            {
                if (this.loglevel >= (int)LogLevels.Informational)
                {
                    log();
                    log("No keys found!");
                }
                return ;
            }

            // Every key searched counts as scanned, whatever the match mode finds in it.
            _scanned += KeysToSearch.Length;

            // In ListOnly mode this list would repeat the final result, so it is logged only for
            // the matching modes.
            if (this.loglevel >= (int)LogLevels.Informational && SearchParamaters.MatchMode != RegistrySearchParamaters.MatchModeOptions.ListOnly)
            {
                log();
                log("Looking for matches in the following keys:");
                foreach (string Key in KeysToSearch)
                {
                    log("\t" + Key);
                }
            }

            switch (SearchParamaters.MatchMode)
            {
                // FindSubkeyMatch returns null when nothing matches, so the null test below also
                // stops deletion of an empty result. The matches replace KeysToSearch and become
                // the SearchResults.
                case RegistrySearchParamaters.MatchModeOptions.MatchKey:
                    // search subkeys for a match
                    KeysToSearch = FindSubkeyMatch(KeysToSearch, SearchParamaters.KeyMatchText, SearchParamaters.ExactMatch);

                    if (this.loglevel >= (int)LogLevels.Informational)
                    {
                        if (KeysToSearch != null && KeysToSearch.Length > 0)
                        {
                            log();
                            log("Found the following matching keys:");
                            foreach (string Key in KeysToSearch)
                            {
                                log("\t" + Key);
                            }
                        }
                        else
                        {
                            log();
                            log("No matches found");
                        }
                    }

                    // delete the key
                    if (KeysToSearch != null && SearchParamaters.DeleteMatch == RegistrySearchParamaters.DeleteMatchMode.DeleteKey)
                    {
                        if (this.loglevel >= (int)LogLevels.Informational)
                        {
                            log();
                            log("Deleting matches");
                        }
                        // TruncateKeyPath rewrites the array in place and returns it. With
                        // DeleteBackXSubkeys > 0, the strings in KeysToSearch, and so in
                        // SearchResults, become the shortened parent paths. For example, a match
                        // "Software\Vendor\App" with 1 becomes "Software\Vendor".
                        DeleteKeys(SearchParamaters.KeyRoot, TruncateKeyPath(KeysToSearch, SearchParamaters.DeleteBackXSubkeys));
                    }
                    break;
                // Matches on value names. KeysToSearch is not replaced in this case, so
                // SearchResults returns the scanned key list rather than the matching values.
                case RegistrySearchParamaters.MatchModeOptions.MatchValue:
                    // search subkeys for a value match
                    RegistryPair[] Values = FindMatchingValue(SearchParamaters.KeyRoot, KeysToSearch, SearchParamaters.SubkeysContainingValueorData, SearchParamaters.ValueMatchText, SearchParamaters.ExactMatch);

                    if (this.loglevel >= (int)LogLevels.Informational)
                    {
                        if (Values != null && Values.Length > 0)
                        {
                            log();
                            log("Found the following matching keys:");
                            foreach (RegistryPair RegPair in Values)
                            {
                                log("\t" + RegPair.Key + "\\" + RegPair.SubKey + "\\" + RegPair.Value);
                            }
                        }
                        else
                        {
                            log();
                            log("No matches found");
                        }
                    }

                    // FindMatchingValue returns null when nothing matches. A non-null result
                    // always holds at least one pair, so deletion runs only when there is
                    // something to remove.
                    if (Values != null)
                    {
                        if (SearchParamaters.DeleteMatch == RegistrySearchParamaters.DeleteMatchMode.DeleteValue)
                        {
                            if (this.loglevel >= (int)LogLevels.Informational)
                            {
                                log();
                                log("Deleting value(s)");
                            }
                            DeleteValue(SearchParamaters.KeyRoot, Values);
                        }
                        else if (SearchParamaters.DeleteMatch == RegistrySearchParamaters.DeleteMatchMode.DeleteKey)
                        {
                            if (this.loglevel >= (int)LogLevels.Informational)
                            {
                                log();
                                log("Deleting key(s)");
                            }
                            // delete the key
                            string[] KeysToDelete = new string[Values.Length];
                            // Takes each pair's Key, without its SubKey. The whole parent key is
                            // therefore what gets deleted. Several matching values in one key give
                            // repeated paths; the second DeleteKeys attempt finds the key already
                            // gone and logs "Did not exist".
                            for (int i = 0; i < KeysToDelete.Length; i++)
                            {
                                KeysToDelete[i] = Values[i].Key;
                            }
                            // KeysToDelete is a fresh array, so truncating it does not change
                            // KeysToSearch or the returned results.
                            DeleteKeys(SearchParamaters.KeyRoot, TruncateKeyPath(KeysToDelete, SearchParamaters.DeleteBackXSubkeys));
                        }
                    }

                    break;
                case RegistrySearchParamaters.MatchModeOptions.MatchData:
                    // GetKeysMatchingData returns an empty array, never null, when nothing
                    // matches. The null test below always passes, and DeleteKeys then loops over
                    // zero keys. The keys returned include the appended
                    // SubkeysContainingValueorData part.
                    KeysToSearch = GetKeysMatchingData(SearchParamaters.KeyRoot, KeysToSearch, SearchParamaters.SubkeysContainingValueorData, SearchParamaters.DataMatchValueName, SearchParamaters.DataValueMatchText, SearchParamaters.ExactMatch);

                    if (this.loglevel >= (int)LogLevels.Informational)
                    {
                        if (KeysToSearch != null && KeysToSearch.Length > 0)
                        {
                            log();
                            log("Found the following matching keys:");
                            foreach (string Key in KeysToSearch)
                            {
                                log("\t" + Key);
                            }
                        }
                        else
                        {
                            log();
                            log("No matches found");
                        }
                    }

                    // delete the key
                    if (KeysToSearch != null && SearchParamaters.DeleteMatch == RegistrySearchParamaters.DeleteMatchMode.DeleteKey)
                    {
                        if (this.loglevel >= (int)LogLevels.Informational)
                        {
                            log();
                            log("Deleting key(s)");
                        }
                        DeleteKeys(SearchParamaters.KeyRoot, TruncateKeyPath(KeysToSearch, SearchParamaters.DeleteBackXSubkeys));
                    }

                    break;
                case RegistrySearchParamaters.MatchModeOptions.MatchDataAny:
                    // Checks every value in each key rather than one named value. A key can appear
                    // once for each value and pattern that match, so DeleteKeys may see the same
                    // path more than once.
                    KeysToSearch = GetKeysMatchingAnyData(SearchParamaters.KeyRoot, KeysToSearch, SearchParamaters.SubkeysContainingValueorData, SearchParamaters.DataValueMatchText, SearchParamaters.ExactMatch);

                    if (this.loglevel >= (int)LogLevels.Informational)
                    {
                        if (KeysToSearch != null && KeysToSearch.Length > 0)
                        {
                            log();
                            log("Found the following matching keys:");
                            foreach (string Key in KeysToSearch)
                            {
                                log("\t" + Key);
                            }
                        }
                        else
                        {
                            log();
                            log("No matches found");
                        }
                    }

                    // delete the key
                    if (KeysToSearch != null && SearchParamaters.DeleteMatch == RegistrySearchParamaters.DeleteMatchMode.DeleteKey)
                    {
                        if (this.loglevel >= (int)LogLevels.Informational)
                        {
                            log();
                            log("Deleting key(s)");
                        }
                        DeleteKeys(SearchParamaters.KeyRoot, TruncateKeyPath(KeysToSearch, SearchParamaters.DeleteBackXSubkeys));
                    }
                    break;
                case RegistrySearchParamaters.MatchModeOptions.ListOnly:
                    break;
            }

            // In ListOnly mode this is the enumerated list. In the other modes it holds whatever
            // the matching step left in KeysToSearch.
            SearchResults = KeysToSearch;

            if (this.loglevel >= (int)LogLevels.Informational)
            {
                log();
                log("End Registry Search");
                log("-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-");
            }
        }
        #endregion
        #endregion

        #region Registry Methods

        #region OpenRegistry
        /// <summary>
        /// Opens the hive read-only.
        /// </summary>
        private int OpenRegistry(ref RegistryKey RegKey, RegistrySearchParamaters.RegistryKeyRoot KeyRoot)
        {
            return OpenRegistry(ref RegKey, KeyRoot, false);
        }
        /// <summary>
        /// Returns 0 on success and 1 on failure, and passes the key back through RegKey. Only this
        /// overload maps HKEY_USERS; the subkey overload below does not.
        /// </summary>
        private int OpenRegistry(ref RegistryKey RegKey, RegistrySearchParamaters.RegistryKeyRoot KeyRoot, bool Writable)
        {
            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log("Opening reg key " + KeyRoot.ToString() + "\\" + (Writable ? " as writable" : " as read only"));
            }
            try
            {
                switch (KeyRoot)
                {

                    // Predefined hive roots are returned as they are. Only the switch sits in the
                    // try, so the error path below is taken only if reading a Registry property
                    // throws.
                    case RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE:
                        RegKey = Registry.LocalMachine;
                        break;
                    case RegistrySearchParamaters.RegistryKeyRoot.HKEY_CURRENT_USER:
                        RegKey = Registry.CurrentUser;
                        break;
                    case RegistrySearchParamaters.RegistryKeyRoot.HKEY_CLASSES_ROOT:
                        RegKey = Registry.ClassesRoot;
                        break;
                    case RegistrySearchParamaters.RegistryKeyRoot.HKEY_USERS:
                        RegKey = Registry.Users;
                        break;
                    // Sets RegKey to null before returning 1, so callers that test the return code
                    // never use a stale key.
                    default:
                        RegKey = null;
                        if (this.loglevel >= (int)LogLevels.ErrorOnly)
                        {
                            log("Error: Unknown Registry Key" + Environment.NewLine);
                        }
                        return 1;
                }
            }
            catch (Exception error)
            {
                if (this.loglevel >= (int)LogLevels.ErrorOnly)
                {
                    log("Error opening Registry Key " + KeyRoot.ToString() + ": " + error.Message);
                }
                return 1;
            }

            // This is a defensive check for a hive property that yields null. A return code of 1
            // covers it the same way as the unknown-root case.
            if (RegKey == null)
            {
                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tOpen failed");
                }
                return 1;
            }
            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log("\tOpen successful");
            }


            return 0;
        }
        private int OpenRegistry(ref RegistryKey RegKey, RegistrySearchParamaters.RegistryKeyRoot KeyRoot, string SubKey)
        {
            return OpenRegistry(ref RegKey, KeyRoot, SubKey, false);
        }
        /// <summary>
        /// Opens SubKey under the chosen hive and returns 0 with RegKey set, or 1. A missing key
        /// makes OpenSubKey return null, which the null check below turns into 1. An access error
        /// is caught and also returns 1.
        /// </summary>
        private int OpenRegistry(ref RegistryKey RegKey, RegistrySearchParamaters.RegistryKeyRoot KeyRoot, string SubKey, bool Writable)
        {
            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log("\tOpening reg key " + KeyRoot.ToString() + "\\" + SubKey + (Writable ? " as writable" : " as read only"));
            }

            try
            {
                switch (KeyRoot)
                {

                    case RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE:
                        RegKey = Registry.LocalMachine.OpenSubKey(SubKey, Writable);
                        break;
                    case RegistrySearchParamaters.RegistryKeyRoot.HKEY_CURRENT_USER:
                        RegKey = Registry.CurrentUser.OpenSubKey(SubKey, Writable);
                        break;
                    case RegistrySearchParamaters.RegistryKeyRoot.HKEY_CLASSES_ROOT:
                        RegKey = Registry.ClassesRoot.OpenSubKey(SubKey, Writable);
                        break;
                    // HKEY_USERS also lands here, so any subkey lookup under that hive returns 1.
                    default:
                        RegKey = null;
                        if (this.loglevel >= (int)LogLevels.ErrorOnly)
                        {
                            log("Error: Unknown Registry Key" + Environment.NewLine);
                        }
                        return 1;
                }
            }
            catch (Exception error)
            {
                if (this.loglevel >= (int)LogLevels.ErrorOnly)
                {
                    log("\tError opening Registry Key " + KeyRoot.ToString() + ": " + error.Message);
                }
                return 1;
            }
     
            // This check separates "key does not exist" from a thrown error. Both give 1, but only
            // a thrown error is logged at ErrorOnly.
            if (RegKey == null)
            {
                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tOpen failed");
                }
                return 1;
            }
            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log("\tOpen successful");
            }
            return 0;
        }
        #endregion

        #region Enumerations

        /// <summary>
        /// Returns the top-level subkey names of the hive as bare names, or null if the hive cannot
        /// be opened or listing them throws. An empty hive gives an empty array, not null.
        /// </summary>
        private string[] GetSubKeys(RegistrySearchParamaters.RegistryKeyRoot HKEY)
        {
            //' use this to enumerate all of the keys
            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log();
                log();
                log("Enumerating subkeys for " + HKEY.ToString());
            }

            RegistryKey RegKey = null;
            string[] SubKeys = null;

            if (OpenRegistry(ref RegKey, HKEY) == 0)
            {
                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log();
                    log("\tKeys found:");
                }
                try
                {
                    //Enumerate the subkeys.
                    try
                    {
                        // If this throws, SubKeys stays null. The finally below still closes the
                        // key before the method returns null.
                        SubKeys = RegKey.GetSubKeyNames();
                    }
                    catch (Exception error)
                    {
                        if (this.loglevel >= (int)LogLevels.ErrorOnly)
                        {
                            log("Error enumerating subkeys: " + error.Message);
                        }
                    }
                }
                finally
                {
                    if (RegKey != null)
                    {
                        RegKey.Close();
                    }
                }
                return SubKeys;
            }
            return null;

        }
        /// <summary>
        /// Lists the direct children of one key as full paths. A path that contains the wildcard is
        /// sent to the pattern enumerator instead, because a single OpenSubKey cannot resolve it.
        /// </summary>
        private string[] GetSubKeys(RegistrySearchParamaters.RegistryKeyRoot HKEY, string Key)
        {
            // always try to use this method first as it is MUCH faster
            if (Key.IndexOf(DELIM) >= 0)
            {
                return GetSubKeysEnum(HKEY, Key);
            }

            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log();
                log();
                log("Enumerating subkeys for " + HKEY.ToString() + (Key.StartsWith("\\") ? "" : "\\") + Key);
            }

            RegistryKey RegKey = null;

            if (OpenRegistry(ref RegKey, HKEY, Key) == 0)
            {
                ArrayList SubKeys = new ArrayList();
                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tKeys found:");
                }
                try
                {
                    //Enumerate the subkeys.
                    try
                    {
                        foreach (string s in RegKey.GetSubKeyNames())
                        {
                            // Joins the parent and child with exactly one backslash. For example,
                            // "Software\Foo" or "Software\Foo\" plus "Bar" both give
                            // "Software\Foo\Bar".
                            SubKeys.Add(Key + (Key.EndsWith("\\") ? "" : "\\") + s);
                            if (this.loglevel >= (int)LogLevels.Verbose)
                            {
                                log("\t" + Key + (Key.EndsWith("\\") ? "" : "\\") + s);
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        if (this.loglevel >= (int)LogLevels.ErrorOnly)
                        {
                            log("Error enumerating subkeys: " + error.Message);
                        }
                    }
                }
                finally
                {
                    if (RegKey != null)
                    {
                        RegKey.Close();
                    }
                }
                // Returns null both for a key with no children and for a failed listing, so
                // callers only need a null check.
                if (SubKeys.Count == 0)
                {
                    return null;
                }
                return (string[])SubKeys.ToArray(typeof(string));
            }

            return null;
        }
        /// <summary>
        /// Joins the children of every given key in the order of the input. Keys that are missing
        /// or have no children add nothing, and null is returned if the total is zero.
        /// </summary>
        private string[] GetSubKeys(RegistrySearchParamaters.RegistryKeyRoot HKEY, string[] Keys)
        {

            ArrayList SubKeys = new ArrayList();
            foreach (string Key in Keys)
            {
                string[] TempKeys = GetSubKeys(HKEY, Key);
                if (TempKeys != null)
                {
                    SubKeys.AddRange(TempKeys);
                }
            }
            if (SubKeys.Count <= 0)
            {
                return null;
            }
            return (string[])SubKeys.ToArray(typeof(string));
        }
        private string[] GetSubKeys(RegistrySearchParamaters.RegistryKeyRoot HKEY, string Key, string ContainingKey)
        {
            return GetSubKeys(HKEY, Key, ContainingKey, false);
        }
        private string[] GetSubKeys(RegistrySearchParamaters.RegistryKeyRoot HKEY, string[] Key, string ContainingKey)
        {
            return GetSubKeys(HKEY, Key, ContainingKey, false);
        }
        private string[] GetSubKeys(RegistrySearchParamaters.RegistryKeyRoot HKEY, string Key, string ContainingKey, bool RequireExactMatch)
        {
            return GetSubKeys(HKEY, Key, ContainingKey, RequireExactMatch, string.Empty);
        }
        /// <summary>
        /// Lists the children of Key and keeps those whose last path segment matches ContainingKey.
        /// With SubkeytoRemoveFromKeyMatch set, each kept path has trailing characters trimmed.
        /// </summary>
        private string[] GetSubKeys(RegistrySearchParamaters.RegistryKeyRoot HKEY, string Key, string ContainingKey, bool RequireExactMatch, string SubkeytoRemoveFromKeyMatch)
        {

            // Lower-cases the pattern once here. The candidate names are lower-cased below, so the
            // comparison ignores case.
            ContainingKey = ContainingKey.ToLower();

            // get all subkeys
            string[] Keys = GetSubKeys(HKEY, Key);
            if (Keys == null)
            {
                return null;
            }

            ArrayList KeysFound = new ArrayList();

            // iterate through the keys found to see if any are a match
            foreach (string TheKey in Keys)
            {
                string KeyLower = TheKey.ToLower();
                // Takes the text from the last backslash onward, and that text keeps the leading
                // backslash. For "Software\Foo", LastIndexOf gives 8 and KeyMatch is "\foo". An
                // exact match therefore needs ContainingKey written as "\foo".
                string KeyMatch = KeyLower.TrimEnd('\\').Substring(TheKey.LastIndexOf("\\") >= 0 ? TheKey.LastIndexOf("\\") : 0);

                // && binds tighter than ||, so this reads as (exact and equal) or (not exact and
                // contains).
                if (RequireExactMatch && KeyMatch == ContainingKey || !RequireExactMatch && KeyMatch.IndexOf(ContainingKey) >= 0)
                {
                    // match found
                    if (SubkeytoRemoveFromKeyMatch != string.Empty)
                    {
                        // TrimEnd with a char array removes any trailing characters found in the
                        // set, not the exact substring. For example, with "ab", "x\cab" becomes
                        // "x\c" and "x\ba" becomes "x\".
                        KeysFound.Add(TheKey.TrimEnd('\\').TrimEnd(SubkeytoRemoveFromKeyMatch.ToCharArray()));
                    }
                    else
                    {
                        KeysFound.Add(TheKey);
                    }
                }
            }
            if (KeysFound.Count > 0)
            {
                return (string[])KeysFound.ToArray(typeof(string));
            }
            return null;
        }
        private string[] GetSubKeys(RegistrySearchParamaters.RegistryKeyRoot HKEY, string[] Keys, string ContainingKey, bool RequireExactMatch)
        {
            return GetSubKeys(HKEY, Keys, ContainingKey, RequireExactMatch, string.Empty);
        }
        /// <summary>
        /// Applies the single-key filter to each key and joins the hits. Null is returned when no
        /// key yields a match.
        /// </summary>
        private string[] GetSubKeys(RegistrySearchParamaters.RegistryKeyRoot HKEY, string[] Keys, string ContainingKey, bool RequireExactMatch, string SubkeytoRemoveFromKeyMatch)
        {

            ArrayList SubKeys = new ArrayList();
            foreach (string Key in Keys)
            {
                string[] TempKeys = GetSubKeys(HKEY, Key, ContainingKey, RequireExactMatch, SubkeytoRemoveFromKeyMatch);
                if (TempKeys != null)
                {
                    SubKeys.AddRange(TempKeys);
                }
            }
            if (SubKeys.Count <= 0)
            {
                return null;
            }
            return (string[])SubKeys.ToArray(typeof(string));
        }

        #endregion

        #region Matches
        /// <summary>
        /// Keeps the keys whose last path segment matches any pattern in ContainingKey. Keys must
        /// not be null; SearchRegistry ensures this before calling. There is no break after a hit,
        /// so a key that matches two patterns is added twice. Null is returned when nothing
        /// matches.
        /// </summary>
        private string[] FindSubkeyMatch(string[] Keys, string[] ContainingKey, bool RequireExactMatch)
        {
            // this exists to find keys with the specified text
            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log();
                log();
                log("****Searching for matching keys****");
            }

            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log("\tSearching for matches with:");
                foreach (string Key in ContainingKey)
                {
                    log("\t\t" + Key);
                }
            }

            ArrayList MatchesFound = new ArrayList();
            foreach (string TheKey in Keys)
            {
                UpdateStatus(TheKey);
                string KeyLower = TheKey.ToLower();
                // Uses the same last-segment slice as GetSubKeys. For "Software\Foo", KeyMatch is
                // "\foo".
                string KeyMatch = KeyLower.TrimEnd('\\').Substring(TheKey.LastIndexOf("\\") >= 0 ? TheKey.LastIndexOf("\\") : 0);
                // Drops the leading backslash so patterns are written without one. "\foo" becomes
                // "foo".
                string TempKey = KeyMatch.TrimStart('\\');

                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tChecking " + TempKey);
                }

                // compare the key to the specified matching keys
                foreach (string Key in ContainingKey)
                {
                    // TempKey is already lower case. In exact mode it must equal the lower-cased
                    // pattern. Otherwise the pattern may appear anywhere in the segment, so "App"
                    // matches "myapp2".
                    if (RequireExactMatch && TempKey == Key.ToLower() || !RequireExactMatch && TempKey.ToLower().IndexOf(Key.ToLower()) >= 0)
                    {
                        // a match was found
                        if (this.loglevel >= (int)LogLevels.Verbose)
                        {
                            log("\t\tMatch found");
                        }
                        // Adds the full original path, not the lower-cased segment, so the result
                        // can be passed straight to DeleteKeys.
                        MatchesFound.Add(TheKey);

                    }
                }

            }

            UpdateStatus();

            if (MatchesFound.Count > 0)
            {
                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tFound " + MatchesFound.Count.ToString() + " matches");
                }
                return (string[])MatchesFound.ToArray(typeof(string));
            }
            else
            {
                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tNo match found");
                }
            }

            return null;
        }

        /// <summary>
        /// For each key, optionally extended by SubKey, reads all value names and tests each
        /// value's data through GetKeysMatchingData. The result can repeat a key once per matching
        /// value and pattern. An empty array, never null, is returned when nothing matches.
        /// </summary>
        private string[] GetKeysMatchingAnyData(RegistrySearchParamaters.RegistryKeyRoot HKEY, string[] Keys, string SubKey, string[] ContainingData, bool RequireExactMatch)
        {
            List<string> MatchesFound = new List<string>();

            foreach (string Key in Keys)
            {
                UpdateStatus(Key);
                string TestKey = Key;

                // Puts one backslash between the key and SubKey. Unlike GetKeysMatchingData, a
                // leading backslash on SubKey is not stripped here.
                if (SubKey != string.Empty)
                {
                    if (!TestKey.EndsWith("\\"))
                    {
                        TestKey += "\\";
                    }
                    TestKey += SubKey;
                }

                // open the specified key
                RegistryKey RegKey = null;
                string[] ValueNames = null;
                try
                {
                    // Errors while opening or listing are swallowed. ValueNames then stays null
                    // and the key is skipped.
                    if (OpenRegistry(ref RegKey, HKEY, TestKey) == 0)
                    {
                        ValueNames = RegKey.GetValueNames();
                    }
                }
                catch { }
                finally
                {
                    if (RegKey != null)
                    {
                        RegKey.Close();
                    }
                }

                if (ValueNames != null && ValueNames.Length > 0)
                {
                    foreach (string ValueName in ValueNames)
                    {
                        // Calls the single-value matcher once for each value, with an empty SubKey
                        // because TestKey already includes it. This reopens the key for every
                        // value name.
                        MatchesFound.AddRange(GetKeysMatchingData(HKEY, new string[] { TestKey }, string.Empty, ValueName, ContainingData, RequireExactMatch));

                    }
                }
            }

            // Returns an empty array when nothing matched.
            return MatchesFound.ToArray();
        }

        /// <summary>
        /// Reads the named value in each key, extended by SubKey, and keeps those whose string data
        /// matches any pattern. Matching ignores case and is exact or by substring. The returned
        /// paths include SubKey. An empty array is returned on bad input or when nothing matches.
        /// </summary>
        private string[] GetKeysMatchingData(RegistrySearchParamaters.RegistryKeyRoot HKEY, string[] Keys, string SubKey, string ValueName, string[] ContainingData, bool RequireExactMatch)
        {
            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log();
                log();
                log("****Searching for key with matching data****");
            }

            // Returns an empty array rather than null so callers such as GetKeysMatchingAnyData
            // can pass the result straight to AddRange.
            if (Keys == null || ContainingData == null)
            {
                if (this.loglevel >= (int)LogLevels.ErrorOnly)
                {
                    log();
                    log("Invalid parameter(s)");
                }
                return new string[0];
            }

            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log("\tLooking for matches with:");
                foreach (string Data in ContainingData)
                {
                    log("\t\t" + Data);
                }
            }

            List<string> MatchesFound = new List<string>();

            // Removes leading backslashes so the join below produces exactly one. For example,
            // "\Settings" on "Software\App" gives "Software\App\Settings".
            if (!string.IsNullOrEmpty(SubKey) && SubKey.StartsWith("\\"))
            {
                SubKey = SubKey.TrimStart('\\');
            }

            // iterate through the keys to be checked
            foreach (string Key in Keys)
            {
                UpdateStatus(Key);
                string TestKey = Key;
                if (!string.IsNullOrEmpty(SubKey))
                {
                    if (!TestKey.EndsWith("\\"))
                    {
                        TestKey += "\\";
                    }
                    TestKey += SubKey;
                }

                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tChecking value " + TestKey + "\\" + ValueName);
                }
                // open the specified key
                RegistryKey RegKey = null;
                if (OpenRegistry(ref RegKey, HKEY, TestKey) == 0)
                {

                    // Stays empty when the value is missing or is not a string, so such keys are
                    // skipped below.
                    string KeyValue = string.Empty;
                    try
                    {
                        // read the specified value name to compare data
                        KeyValue = (string)RegKey.GetValue(ValueName);
                    }
                    catch (Exception error)
                    {
                        // A value that is not a string, such as a DWORD or binary value, fails the
                        // string cast and is logged here. A missing value makes GetValue return
                        // null, which casts without error.
                        if (this.loglevel >= (int)LogLevels.ErrorOnly)
                        {
                            log("Error retrieving data for " + TestKey + "\\" + ValueName + ": " + error.Message);
                        }
                    }
                    finally
                    {
                        if (RegKey != null)
                        {
                            RegKey.Close();
                        }
                    }

                    if (this.loglevel >= (int)LogLevels.Verbose)
                    {
                        log("\t\tData = " + KeyValue);
                    }

                    // Only non-empty string data is compared. An empty value never matches, even
                    // against an empty pattern.
                    if (!string.IsNullOrEmpty(KeyValue))
                    {
                        // compare the value to the specified matching data
                        foreach (string Data in ContainingData)
                        {
                            // Both sides are lower-cased, so "C:\App" and "c:\app" match exactly,
                            // and "app" matches "C:\App\run.exe" as a substring.
                            if (RequireExactMatch && KeyValue.ToLower() == Data.ToLower() || !RequireExactMatch && KeyValue.ToLower().Contains(Data.ToLower()))
                            {
                                // a match was found
                                if (this.loglevel >= (int)LogLevels.Verbose)
                                {
                                    log("\tMatch found: " + TestKey);
                                }
                                // Adds the key once for every pattern that matches, so overlapping
                                // patterns give duplicate entries.
                                MatchesFound.Add(TestKey);
                            }
                        }
                    }

                }
            }

            UpdateStatus();

            if (MatchesFound.Count > 0)
            {
                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tFound " + MatchesFound.Count + " matches");
                    foreach (string key in MatchesFound)
                    {
                        log("\t\t" + key);
                    }
                }
                return MatchesFound.ToArray();
            }
            else
            {
                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tNo match found");
                }
            }

            // Returns an empty array, not null, when nothing matched.
            return new string[0];
        }

        #region Value Matches
        /// <summary>
        /// Runs the value-name search directly on each key, with no SubKey.
        /// </summary>
        private RegistryPair[] FindMatchingValue(RegistrySearchParamaters.RegistryKeyRoot HKEY, string[] Keys, string[] ContainingData, bool RequireExactMatch)
        {
            return FindMatchingValue(HKEY, Keys, string.Empty, ContainingData, RequireExactMatch);
        }
        /// <summary>
        /// Opens each key, extended by SubKey, and keeps every value whose name contains any
        /// pattern. Case is ignored. Each hit is returned as a RegistryPair with Key and SubKey
        /// stored apart, so callers can delete the value or its parent key. Null is returned when
        /// nothing matches.
        /// </summary>
        private RegistryPair[] FindMatchingValue(RegistrySearchParamaters.RegistryKeyRoot HKEY, string[] Keys, string SubKey, string[] ContainingData, bool RequireExactMatch)
        {
            //' this will look in each subkey provided and see if there are any values that match the provided criteria

            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log();
                log();
                log("****Searching for matching value in key****");
            }

            // slightly different methodology here. we need to open the key and read the value names

            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log("\tLooking for matches with:");
                foreach (string Key in ContainingData)
                {
                    log("\t\t" + Key);
                }
            }

            ArrayList MatchesFound = new ArrayList();

            // iterate through the keys to be checked
            foreach (string Key in Keys)
            {
                UpdateStatus(Key);
                //' open the specified key
                RegistryKey RegKey = null;

                string TestKey = Key;

                // Adds a backslash only when neither side already has one. "A\" plus "B" and "A"
                // plus "\B" both give "A\B".
                if (SubKey != string.Empty)
                {
                    if (!TestKey.EndsWith("\\") && !SubKey.StartsWith("\\"))
                    {
                        TestKey += "\\";
                    }
                    TestKey += SubKey;
                }

                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tSearching for values in " + TestKey);
                }
                //' use reference instead of byval to preserve RegKey
                if (OpenRegistry(ref RegKey, HKEY, TestKey) == 0)
                {
                    // An error while listing values is logged and that key is skipped. The finally
                    // closes RegKey, which is non-null whenever the open returned 0.
                    try
                    {
                        //Iterate through the values.
                        foreach (string ValueName in RegKey.GetValueNames())
                        {
                            if (this.loglevel >= (int)LogLevels.Verbose)
                            {
                                log("\tChecking value: " + ValueName);
                            }
                            foreach (string ContainingValue in ContainingData)
                            {
                                // This is a substring test on the lower-cased name and pattern, so
                                // "Run" matches a value named "RunOnce".
                                if (ValueName.ToLower().IndexOf(ContainingValue.ToLower()) >= 0)
                                {
                                    // match found
                                    if (this.loglevel >= (int)LogLevels.Verbose)
                                    {
                                        log("\tMatch found: " + ValueName);
                                    }
                                    // Stores the original Key, not TestKey, together with SubKey.
                                    // DeleteValue rebuilds the full path from both.
                                    MatchesFound.Add(new RegistryPair(Key, SubKey, ValueName));
                                    // Stops at the first pattern that matches, so each value is
                                    // added at most once whatever the number of patterns.
                                    break;
                                }
                            }
                        }

                    }
                    catch (Exception error)
                    {
                        if (this.loglevel >= (int)LogLevels.ErrorOnly)
                        {
                            log("Error enumurating key " + TestKey + ": " + error.Message);
                        }
                    }
                    finally
                    {
                        RegKey.Close();
                    }
                }
            }

            UpdateStatus();

            if (MatchesFound.Count > 0)
            {
                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tFound " + MatchesFound.Count + " matches");
                }
                return (RegistryPair[])MatchesFound.ToArray(typeof(RegistryPair));
            }
            else
            {
                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tNo matches found");
                }
                // Callers treat null as "no matches".
                return null;
            }
        }
        #endregion
        #endregion

        #region Pattern methods

        /// <summary>
        /// Splits a path on the wildcard and keeps the wildcard as a token of its own. With '|',
        /// "Software\|\Uninstall" gives ["Software\", "|", "\Uninstall"], and "a||b" gives ["a",
        /// "|", "|", "b"]. An empty string gives an empty array.
        /// </summary>
        private string[] SplitRecursePattern(string Key)
        {
            ArrayList KeyParts = new ArrayList();

            StringBuilder String = new StringBuilder();

            char[] Chars = Key.ToCharArray();

            for (int i = 0; i < Chars.Length; i++)
            {
                if (Chars[i] == DELIM)
                {
                    if (String.Length > 0)
                    {
                        KeyParts.Add(String.ToString());
                    }
                    // Each wildcard is added even when there was no text before it. This keeps the
                    // position of every wildcard, including ones that follow each other.
                    KeyParts.Add(DELIM.ToString());
                    // Setting Length to 0 empties the builder so it can be reused for the next
                    // segment.
                    String.Length = 0;

                }
                else
                {
                    String.Append(Chars[i]);
                }
            }
            if (String.Length > 0)
            {
                KeyParts.Add(String.ToString());
            }

            // Adds the trailing segment after the loop, since it has no wildcard after it to
            // trigger the add.
            return (string[])KeyParts.ToArray(typeof(string));
        }
        /// <summary>
        /// Removes SubkeysToRemove trailing segments from each path, one level per recursive call.
        /// The array is changed in place and also returned. For example, "Software\Vendor\App" with
        /// 2 becomes "Software\Vendor", then "Software".
        /// </summary>
        private string[] TruncateKeyPath(string[] Keys, int SubkeysToRemove)
        {
            if (SubkeysToRemove < 1)
            {
                return Keys;
            }

            for (int i = 0; i < Keys.Length; i++)
            {
                // Trims a trailing backslash only to find the cut point. "A\B\" cuts at index 1
                // and gives "A".
                int last =  Keys[i].TrimEnd('\\').LastIndexOf('\\');
                // A path with no backslash (-1), or whose only backslash is at index 0, is left as
                // it is. Top-level keys therefore never truncate to an empty string.
                if (last > 0)
                {
                    Keys[i] = Keys[i].Substring(0, last);
                }
            }
            // Recursion ends when the count reaches zero. Each level cuts one more segment from
            // every path.
            SubkeysToRemove--;
            if (SubkeysToRemove < 1)
            {
                return Keys;
            }
            return TruncateKeyPath(Keys, SubkeysToRemove);
        }
        #endregion

        #region Delete Keys & Values

        /// <summary>
        /// Deletes each key and its entire subtree from the hive. Each key that is removed is
        /// recorded in _removed, and each deletion that throws in _failed. Keys that do not exist
        /// are skipped without recording either.
        /// </summary>
        private void DeleteKeys(RegistrySearchParamaters.RegistryKeyRoot HKEY, string[] Keys)
        {

            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log("Deleting keys:");
            }

            // A null list is normal for matchers that report "no match" as null.
            if (Keys == null)
            {
                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tNo keys to delete");
                }
                return;
            }

            RegistryKey RegKey = null;
            RegistryKey WriteableKey = null;

            try
            {
                // Uses the static root lookup, which has no HKEY_USERS case. For that hive RegKey
                // is null and the "Error opening key" branch runs.
                RegKey = OpenRegistry(HKEY);
                if (RegKey != null)
                {
                    foreach (string Key in Keys)
                    {
                        if (this.loglevel >= (int)LogLevels.Verbose)
                        {
                            log("\t" + Key);
                        }
                        // Runs before the existence check. A failed demand is only logged, so
                        // deletion is still attempted.
                        GrantPermission(HKEY.ToString() + "\\" + Key);
                        try
                        {
                            UpdateStatus("Deleting: " + Key);
                            // A read-only open used as an existence test. It returns null for a
                            // path that is missing, including one already removed earlier in this
                            // loop or under a deleted parent.
                            WriteableKey = OpenRegistry(HKEY, Key);

                            if (WriteableKey != null)
                            {
                                // Closes the test handle before deleting, so this method holds no
                                // open handle on the key while it is being removed.
                                WriteableKey.Close();
                                RegKey.DeleteSubKeyTree(Key);
                                // Recorded with a trailing backslash to mark it as a key rather
                                // than a value.
                                _removed.Add(HKEY.ToString() + "\\" + Key + "\\");
                                if (this.loglevel >= (int)LogLevels.Verbose)
                                {
                                    log("\t\tRemoved");
                                }
                            }
                            else
                            {
                                if (this.loglevel >= (int)LogLevels.Verbose)
                                {
                                    log("\t\tDid not exist");
                                }
                            }
                        }
                        catch (Exception error)
                        {
                            // Also catches exceptions from the existence check, such as access
                            // being denied, so one bad key does not stop the rest of the loop.
                            this._failed.Add(HKEY.ToString() + "\\" + Key + "\\");
                            if (this.loglevel >= (int)LogLevels.ErrorOnly)
                            {
                                log("\t\tError deleting " + Key + ": " + error.Message);
                            }
                        }
                    }
                }
                else
                {
                    if (this.loglevel >= (int)LogLevels.ErrorOnly)
                    {
                        log("\tError opening key");
                    }
                }

            }
            finally
            {
                if (RegKey != null)
                {
                    RegKey.Close();
                }
            }
            UpdateStatus();
        }

        /// <summary>
        /// Returns the hive root or null. Unlike the ref overload, this one returns no status code
        /// and writes no log text.
        /// </summary>
        private static RegistryKey OpenRegistry(RegistrySearchParamaters.RegistryKeyRoot HKEY)
        {

            switch (HKEY)
            {
                case RegistrySearchParamaters.RegistryKeyRoot.HKEY_CLASSES_ROOT:
                    return Registry.ClassesRoot;
                case RegistrySearchParamaters.RegistryKeyRoot.HKEY_CURRENT_USER:
                    return Registry.CurrentUser;
                case RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE:
                    return Registry.LocalMachine;
            }
            return null;
        }

        /// <summary>
        /// Opens a subkey read-only and returns null if it is missing or the root is not handled.
        /// Exceptions reach the caller, where DeleteKeys records them as failures.
        /// </summary>
        private static RegistryKey OpenRegistry(RegistrySearchParamaters.RegistryKeyRoot HKEY, string Key)
        {

            switch (HKEY)
            {
                case RegistrySearchParamaters.RegistryKeyRoot.HKEY_CLASSES_ROOT:
                    return Registry.ClassesRoot.OpenSubKey(Key);
                case RegistrySearchParamaters.RegistryKeyRoot.HKEY_CURRENT_USER:
                    return Registry.CurrentUser.OpenSubKey(Key);
                case RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE:
                    return Registry.LocalMachine.OpenSubKey(Key);
            }
            return null;
        }

        /// <summary>
        /// Deletes each value named in Values, opening its key as writable. Successes go to
        /// _removed and exceptions to _failed. A key that cannot be opened is skipped without
        /// recording either.
        /// </summary>
        private void DeleteValue(RegistrySearchParamaters.RegistryKeyRoot HKEY, RegistryPair[] Values)
        {
            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log("Deleting values:");
            }

            if (Values == null)
            {
                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\tNo values to delete");
                }
                return;
            }

            RegistryKey RegKey = null;

            foreach (RegistryPair Value in Values)
            {
                string Key = Value.Key;

                // Rebuilds the path that FindMatchingValue searched, using the same join rule, so
                // the value is deleted from the key where it was found.
                if (Value.SubKey != string.Empty)
                {
                    if (!Key.EndsWith("\\") && !Value.SubKey.StartsWith("\\"))
                    {
                        Key += "\\";
                    }
                    Key += Value.SubKey;
                }


                UpdateStatus("Deleting: " + Key + "\\" + Value.Value);
                if (this.loglevel >= (int)LogLevels.Verbose)
                {
                    log("\t" + Key + "\\" + Value.Value);
                }

                GrantPermission(HKEY.ToString() + "\\" + Key);
                // Opens the key as writable, since DeleteValue needs write access. One RegKey
                // variable is reused across the loop and closed after each use.
                if (OpenRegistry(ref RegKey, HKEY, Key, true) == 0)
                {
                    try
                    {
                        RegKey.DeleteValue(Value.Value);
                        // A value entry ends with the value name and has no trailing backslash,
                        // which sets it apart from key entries.
                        _removed.Add(HKEY.ToString() + "\\" + Key + "\\" + Value.Value);
                        if (this.loglevel >= (int)LogLevels.Verbose)
                        {
                            log("\t\tRemoved");
                        }
                    }
                    catch (Exception error)
                    {
                        // The value stays in place; only the failure is recorded and logged.
                        _failed.Add(HKEY.ToString() + "\\" + Key + "\\" + Value.Value);
                        if (this.loglevel >= (int)LogLevels.ErrorOnly)
                        {
                            log("\t\tError deleting value " + Key + "\\" + Value.Value + ": " + error.Message);
                        }
                    }
                    finally
                    {
                        RegKey.Close();
                    }
                }

            }
            UpdateStatus();
        }
        /// <summary>
        /// Builds a RegistryPermission for full access to the path and calls Demand, which checks
        /// that the running code holds that permission and throws if not. Any failure is only
        /// logged, so callers go on either way.
        /// </summary>
        private void GrantPermission(string Key)
        {
            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log("\t\tSetting permissions");
            }
            try
            {
                // The path is given as "<root>\<key>", using the enum name as the hive prefix.
                RegistryPermission perm = new RegistryPermission(RegistryPermissionAccess.AllAccess, Key);
                perm.Demand();
            }
            catch (Exception error)
            {
                if (this.loglevel >= (int)LogLevels.ErrorOnly)
                {
                    log("\t\tError granting permission to key " + Key + ": " + error.Message);
                }
            }
        }
        #endregion

        /// <summary>
        /// Holds one value match as three parts: the searched key, the subkey appended to it during
        /// the search, and the value name. Keeping Key separate lets SearchRegistry delete the
        /// parent key without the SubKey part.
        /// </summary>
        internal class RegistryPair
        {
            internal string Key = String.Empty;
            internal string SubKey = String.Empty;
            internal string Value = String.Empty;

            internal RegistryPair(string KeyName, string SubKeyName, string ValueName)
            {
                this.Key = KeyName;
                this.SubKey = SubKeyName;
                this.Value = ValueName;
            }
        }
        #endregion

        /// <summary>
        /// Writes a blank line, used as spacing between log sections.
        /// </summary>
        private void log()
        {
            log(String.Empty);
        }
        /// <summary>
        /// Every log message in the class passes through here. Level checks happen at each call
        /// site, and this method only forwards the text to subscribers when there are any.
        /// </summary>
        private void log(string Text)
        {
            if (this.EventLogUpdate != null)
            {
                this.EventLogUpdate(Text);
            }
        }
    }
    #endregion
}
