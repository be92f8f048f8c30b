namespace Velbevan.Utilities.ManualRemover
{
    public partial class RegistrySearch
    {
        #region Enumerations
        /// <summary>
        /// Expands a key pattern in which DELIM stands for every subkey at that level. Example
        /// with '|': "Software\|\Products" gives "Software\A\Products" and "Software\B\Products"
        /// when Software holds A and B. A pattern with no wildcard gives that one key. The keys
        /// have no trailing backslash; null means nothing was found.
        /// </summary>
        private string[] GetSubKeysEnum(RegistrySearchParamaters.RegistryKeyRoot HKEY, string Key)
        {
            if (this.loglevel >= (int)LogLevels.Verbose)
            {
                log();
                log("Expanding " + HKEY.ToString() + "\\" + Key);
            }

            string[] KeysFound = null;
            bool Started = false;

            foreach (string Part in SplitRecursePattern(Key))
            {
                if (Part == DELIM.ToString())
                {
                    // A leading wildcard starts from the root's own subkeys.
                    KeysFound = Started ? GetSubKeys(HKEY, KeysFound) : GetSubKeys(HKEY);
                    Started = true;
                    if (KeysFound == null || KeysFound.Length == 0)
                    {
                        return null;
                    }
                }
                else
                {
                    string PlainPart = Part.Trim('\\');
                    if (PlainPart == string.Empty)
                    {
                        continue;
                    }
                    if (!Started)
                    {
                        KeysFound = new string[] { PlainPart };
                        Started = true;
                    }
                    else
                    {
                        for (int i = 0; i < KeysFound.Length; i++)
                        {
                            KeysFound[i] = KeysFound[i].TrimEnd('\\') + "\\" + PlainPart;
                        }
                    }
                }
            }
            return KeysFound;
        }
        #endregion
    }
}
