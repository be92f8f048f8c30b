/*
 * Holds the settings for one registry search: where to look, what key, value or data text to
 * match, how to match, and what to delete on a match. Most settings are fields with defaults,
 * exposed through read-write properties. The three match-text lists are set through paired methods
 * and read back through get-only properties.
 */
namespace Velbevan.Utilities.ManualRemover
{
    public class RegistrySearchParamaters
    {
        /// <summary>
        /// Starts at HKEY_CURRENT_USER unless KeyRoot is set.
        /// </summary>
        private RegistryKeyRoot _keyRoot = RegistryKeyRoot.HKEY_CURRENT_USER;
        private string _registryKey = string.Empty;
        private char _registryKeyWildcard = '|';
        private string _subkeysContainingValueorData = string.Empty;
        /// <summary>
        /// The three match-text arrays have no initializer, so they stay null until a setter is
        /// called, and their getters return null before then.
        /// </summary>
        private string[] _keyMatchText;
        private string[] _valueMatchText;
        private string[] _dataValueMatchText;
        private string _dataMatchValueName = string.Empty;
        /// <summary>
        /// Left unset, this takes the enum's first member, DoNotDelete, so a new instance asks for
        /// no deletion; likewise _matchMode starts as ListOnly.
        /// </summary>
        private DeleteMatchMode _deleteMatch;
        private MatchModeOptions _matchMode;
        /// <summary>
        /// Exact matching is on by default.
        /// </summary>
        private bool _exactMatch = true;
        /// <summary>
        /// Starts at 0 and is read and written through DeleteBackXSubkeys.
        /// </summary>
        private int _trailingSubkeysToRemoveWhenDeleting;

        public enum RegistryKeyRoot
        {
            HKEY_LOCAL_MACHINE,
            HKEY_CURRENT_USER,
            HKEY_CLASSES_ROOT,
            HKEY_USERS,
        }
        public enum MatchModeOptions
        {
            ListOnly,
            MatchKey,
            MatchValue,
            MatchData,
            MatchDataAny
        }
        public enum DeleteMatchMode
        {
            DoNotDelete,
            DeleteValue,
            DeleteKey
        }
        public RegistryKeyRoot KeyRoot
        {
            get { return _keyRoot; }
            set { _keyRoot = value; }
        }
        public string RegistryKey
        {
            get { return _registryKey; }
            set { _registryKey = value; }
        }
        public char RegistryKeyWildcard
        {
            get { return _registryKeyWildcard; }
            set { _registryKeyWildcard = value; }
        }
        public string SubkeysContainingValueorData
        {
            get { return _subkeysContainingValueorData; }
            set { _subkeysContainingValueorData = value; }
        }
        /// <summary>
        /// Stores the caller's array reference itself, not a copy, so later changes to that array
        /// show through KeyMatchText; the other two array setters behave the same.
        /// </summary>
        public void SetKeyMatchText(string[] KeyMatchText)
        {
            _keyMatchText = KeyMatchText;
        }
        public void SetValueMatchText(string[] ValueMatchText)
        {
            _valueMatchText = ValueMatchText;
        }
        public void SetDataValueMatchText(string[] DataValueMatchText)
        {
            _dataValueMatchText = DataValueMatchText;
        }
        /// <summary>
        /// Wraps one string in a one-element array, so readers always get an array; e.g.
        /// SetKeyMatchText("abc") gives KeyMatchText.Length 1. A null argument yields an array
        /// holding one null, not a null array.
        /// </summary>
        public void SetKeyMatchText(string KeyMatchText)
        {
            _keyMatchText = new string[1] { KeyMatchText };
        }
        public void SetValueMatchText(string ValueMatchText)
        {
            _valueMatchText = new string[1] { ValueMatchText };
        }
        public void SetDataValueMatchText(string DataValueMatchText)
        {
            _dataValueMatchText = new string[1] { DataValueMatchText };
        }
        /// <summary>
        /// Returns the stored array itself, so callers can change its elements in place.
        /// </summary>
        public string[] KeyMatchText 
        { 
            get { return _keyMatchText; } 
        }
        public string[] ValueMatchText 
        { 
            get { return _valueMatchText; } 
        }
        public string[] DataValueMatchText 
        { 
            get { return _dataValueMatchText; } 
        }
        public string DataMatchValueName
        {
            get { return _dataMatchValueName; }
            set { _dataMatchValueName = value; }
        }
        public DeleteMatchMode DeleteMatch
        {
            get { return _deleteMatch; }
            set { _deleteMatch = value; }
        }
        public MatchModeOptions MatchMode
        {
            get { return _matchMode; }
            set { _matchMode = value; }
        }
        public bool ExactMatch
        {
            get { return _exactMatch; }
            set { _exactMatch = value; }
        }
        public int DeleteBackXSubkeys
        {
            get { return _trailingSubkeysToRemoveWhenDeleting; }
            set { _trailingSubkeysToRemoveWhenDeleting = value; }
        }
    }
}
