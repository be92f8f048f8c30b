/*
 * Builds an in-memory catalog of named scanner and software entries once per process and answers
 * lookups over it. Static field initializers first create the shared InstalledItemList and the
 * fixed string arrays, and the static constructor then fills the list through ReplaceOrAddItem.
 * Each InstalledItem keeps its own lists of VIDs, product codes, installer codes, files, folders
 * and services. InstalledItemList finds entries by lower-cased name and flattens those lists into
 * de-duplicated arrays in insertion order. The public static Get_ methods forward to that list,
 * and the catalog can still change after startup through UpdateOrAddItem, ReplaceOrAddItem,
 * AddProductCodes and AddInstallCodes.
 */
using System;
using System.Collections.Generic;

namespace Velbevan.Utilities.ManualRemover
{
    /// <summary>
    /// Every member is static, so all callers in the process share the catalog in _items, and
    /// nothing in this class locks around reads or changes.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// The field initializer runs before the static constructor body, so the constructor can
        /// call ReplaceOrAddItem on this list straight away. The field is private, so outside code
        /// reaches the catalog only through the static wrappers below.
        /// </summary>
        private static InstalledItemList _items = new InstalledItemList();

        /// <summary>
        /// Holds one named entry and six string lists. The constructors copy input arrays with
        /// AddRange and keep any duplicates those arrays contain, while the Add methods skip a
        /// value that is already stored. The array properties return new arrays from ToArray, so
        /// editing a returned array never changes the entry.
        /// </summary>
        public class InstalledItem
        {
            /// <summary>
            /// Starts as string.Empty, and each constructor overwrites it only with a non-empty
            /// argument. A null or empty name therefore leaves the entry named string.Empty rather
            /// than null.
            /// </summary>
            private string _name = string.Empty;
            /// <summary>
            /// Every list is created at declaration, so each one exists even when a constructor
            /// receives null for it, and the getters can call ToArray without a null check.
            /// </summary>
            private List<string> _vid = new List<string>();
            private List<string> _productCode = new List<string>();
            private List<string> _installerCode = new List<string>();
            private List<string> _files = new List<string>();
            private List<string> _folders = new List<string>();
            private List<string> _service = new List<string>();

            /// <summary>
            /// Name-only form that leaves every list empty; the static constructor uses it for
            /// product names that carry no codes or paths.
            /// </summary>
            public InstalledItem(String Name)
            {
                if (!String.IsNullOrEmpty(Name))
                    _name = Name;
            }

            /// <summary>
            /// Null arrays are skipped one by one, so a caller can pass only VIDs and null for the
            /// rest, as many catalog entries do. Files, folders and services stay empty in this
            /// form.
            /// </summary>
            public InstalledItem(String Name, String[] VIDs, String[] ProductCodes, String[] InstallCodes)
            {
                if (!String.IsNullOrEmpty(Name))
                    _name = Name;

                if (ProductCodes != null)
                    _productCode.AddRange(ProductCodes);

                if (InstallCodes != null)
                    _installerCode.AddRange(InstallCodes);

                if (VIDs != null)
                    _vid.AddRange(VIDs);
            }

            /// <summary>
            /// Same as the four-argument form plus files and folders. Passing null for either
            /// leaves that list empty.
            /// </summary>
            public InstalledItem(String Name, String[] VIDs, String[] ProductCodes, String[] InstallCodes, String[] Files, String[] Folders)
            {
                if (!String.IsNullOrEmpty(Name))
                    _name = Name;

                if (ProductCodes != null)
                    _productCode.AddRange(ProductCodes);

                if (InstallCodes != null)
                    _installerCode.AddRange(InstallCodes);

                if (VIDs != null)
                    _vid.AddRange(VIDs);

                if (Files != null)
                    _files.AddRange(Files);

                if (Folders != null)
                    _folders.AddRange(Folders);
            }

            /// <summary>
            /// Fullest form. In the static constructor only the two OneTouch 4.x entries use it to
            /// pass services. Duplicates inside any one array are kept because AddRange does not
            /// check for them.
            /// </summary>
            public InstalledItem(String Name, String[] VIDs, String[] ProductCodes, String[] InstallCodes, String[] Files, String[] Folders, String[] Services)
            {
                if (!String.IsNullOrEmpty(Name))
                    _name = Name;

                if (ProductCodes != null)
                    _productCode.AddRange(ProductCodes);

                if (InstallCodes != null)
                    _installerCode.AddRange(InstallCodes);

                if (VIDs != null)
                    _vid.AddRange(VIDs);

                if (Files != null)
                    _files.AddRange(Files);

                if (Folders != null)
                    _folders.AddRange(Folders);

                if (Services != null)
                    _service.AddRange(Services);
            }

            /// <summary>
            /// The setter accepts any value, including null. InstalledItemList calls ToLower on
            /// Name whenever it matches entries, so an entry renamed to null would throw there.
            /// </summary>
            public String Name
            {
                get { return _name; }
                set { _name = value; }
            }

            /// <summary>
            /// Each read returns a new array. The setter clears the list first and then copies
            /// value in with AddRange. Assigning therefore replaces rather than merges and keeps
            /// duplicates inside value, and a null value makes AddRange throw after the list has
            /// already been emptied.
            /// </summary>
            public String[] VID
            {
                get { return _vid.ToArray(); }
                set { _vid.Clear(); _vid.AddRange(value); }
            }

            /// <summary>
            /// Number of stored VIDs, duplicates included, read without copying the list.
            /// </summary>
            public Int32 VIDCount
            {
                get { return _vid.Count; }
            }

            /// <summary>
            /// Same copy-out reads and clear-then-copy-in writes as VID, applied to the
            /// product-code list.
            /// </summary>
            public String[] ProductCode
            {
                get { return _productCode.ToArray(); }
                set { _productCode.Clear(); _productCode.AddRange(value); }
            }

            public Int32 ProductCodeCount
            {
                get { return _productCode.Count; }
            }

            /// <summary>
            /// Same pattern for installer codes; AddInstallCodes in InstalledItemList uses this
            /// setter when it creates a new entry.
            /// </summary>
            public String[] InstallerCode
            {
                get { return _installerCode.ToArray(); }
                set { _installerCode.Clear(); _installerCode.AddRange(value); }
            }

            public Int32 InstallerCodeCount
            {
                get { return _installerCode.Count; }
            }

            /// <summary>
            /// Same pattern for file paths, which are stored exactly as given, environment tokens
            /// and wildcards included.
            /// </summary>
            public String[] Files
            {
                get { return _files.ToArray(); }
                set { _files.Clear(); _files.AddRange(value); }
            }

            public Int32 FilesCount
            {
                get { return _files.Count; }
            }

            /// <summary>
            /// Same pattern for folder paths.
            /// </summary>
            public String[] Folders
            {
                get { return _folders.ToArray(); }
                set { _folders.Clear(); _folders.AddRange(value); }
            }

            /// <summary>
            /// Folder count; unlike its sibling counters this name starts in lower case, so callers
            /// must write it as folderCount.
            /// </summary>
            public Int32 folderCount
            {
                get { return _folders.Count; }
            }

            /// <summary>
            /// Same pattern for service names; AddServices in InstalledItemList assigns through
            /// this setter when it creates an entry.
            /// </summary>
            public String[] Services 
            {
                get { return _service.ToArray(); }
                set { _service.Clear(); _service.AddRange(value); }
            }

            public Int32 ServiceCount
            {
                get { return _service.Count; }
            }

            /// <summary>
            /// Adds each element through the single-value overload, so values already stored or
            /// repeated within NewVIDS are skipped. A null array throws as soon as foreach starts,
            /// while a null element is stored once like any other value.
            /// </summary>
            public void AddVID(String[] NewVIDS)
            {
                foreach (String add in NewVIDS)
                {
                    AddVID(add);
                }
            }

            /// <summary>
            /// List.Contains uses default string equality, which is ordinal and case-sensitive, so
            /// 'vid_04a7&amp;PID_04AD' and 'vid_04a7&amp;pid_04ad' would both be kept.
            /// </summary>
            public void AddVID(String NewVID)
            {
                if (!_vid.Contains(NewVID))
                    _vid.Add(NewVID);
            }

            /// <summary>
            /// Array overload; each code passes through the duplicate check in the single-value
            /// form below.
            /// </summary>
            public void AddProductCode(String[] NewProductCodes)
            {
                foreach (String AddCode in NewProductCodes)
                {
                    AddProductCode(AddCode);
                }
            }

            /// <summary>
            /// Skips a code already present by exact comparison, so a code written with lower-case
            /// hex digits counts as different from the same code in upper case.
            /// </summary>
            public void AddProductCode(String NewProductCode)
            {
                if (!_productCode.Contains(NewProductCode))
                    _productCode.Add(NewProductCode);
            }

            /// <summary>
            /// Array overload used by UpdateOrAddItem and AddInstallCodes when merging into an
            /// existing entry.
            /// </summary>
            public void AddInstallerCode(String[] NewInstallerCodes)
            {
                foreach (String addCode in NewInstallerCodes)
                {
                    AddInstallerCode(addCode);
                }
            }

            /// <summary>
            /// Appends only when no identical string is already stored.
            /// </summary>
            public void AddInstallerCode(String NewInstallerCode)
            {
                if (!_installerCode.Contains(NewInstallerCode))
                    _installerCode.Add(NewInstallerCode);
            }

            /// <summary>
            /// Plural name, unlike AddVID, but the same pattern: each path goes through AddFile and
            /// is kept only if no identical path is stored.
            /// </summary>
            public void AddFiles(String[] NewFiles)
            {
                foreach (String addCode in NewFiles)
                {
                    AddFile(addCode);
                }
            }

            /// <summary>
            /// Path comparison is exact, so two spellings that differ only in letter case are
            /// stored as separate paths.
            /// </summary>
            public void AddFile(String NewFile)
            {
                if (!_files.Contains(NewFile))
                    _files.Add(NewFile);
            }

            /// <summary>
            /// Each folder passes through AddFolder and its duplicate check.
            /// </summary>
            public void AddFolders(String[] NewFolders)
            {
                foreach (String addCode in NewFolders)
                {
                    AddFolder(addCode);
                }
            }

            /// <summary>
            /// Same exact-match check as AddFile.
            /// </summary>
            public void AddFolder(String NewFolder)
            {
                if (!_folders.Contains(NewFolder))
                    _folders.Add(NewFolder);
            }

            /// <summary>
            /// Shares the name AddService with the single-value form, and overload resolution picks
            /// this one for an array argument, which is how UpdateOrAddItem's call with
            /// Item.Services reaches it.
            /// </summary>
            public void AddService(String[] NewServices)
            {
                foreach (String addService in NewServices)
                {
                    AddService(addService);
                }
            }

            /// <summary>
            /// Appends a service name only if no identical name is already stored.
            /// </summary>
            public void AddService(String NewService)
            {
                if (!_service.Contains(NewService))
                    _service.Add(NewService);
            }
        }

        /// <summary>
        /// Ordered collection of InstalledItem entries matched by name. Every lookup walks
        /// _itemList from the front and compares names after calling ToLower on both sides, so the
        /// first case-insensitive match wins and result arrays follow insertion order. Each add
        /// method appends only when no match exists, which keeps one entry per lower-cased name as
        /// long as _itemList is not edited directly.
        /// </summary>
        internal class InstalledItemList
        {
            /// <summary>
            /// Nothing to set up; _itemList gets its value from its field initializer.
            /// </summary>
            public InstalledItemList()
            {
            }

            #region methods
            /// <summary>
            /// Merges into an existing entry with the same name, ignoring case. The incoming VIDs,
            /// product codes, installer codes, files, folders and services are added without
            /// duplicates. With no match, the item object itself is appended. A null item is
            /// ignored.
            /// </summary>
            internal void UpdateOrAddItem(InstalledItem Item)
            {
                // Returning on null also keeps Item.Name.ToLower() below from being reached with
                // no object.
                if (Item == null)
                    return;

                Int32 Index = 0;
                while (Index < _itemList.Count)
                {
                    // Both names are lower-cased with the current culture on every comparison, so
                    // 'XEROX DOCUMATE 150' matches 'Xerox DocuMate 150'. Merging goes through the
                    // array Add overloads, so each incoming value is appended only if the stored
                    // list lacks an identical string, and stored values are never removed.
                    if (_itemList[Index].Name.ToLower() == Item.Name.ToLower())
                    {
                        _itemList[Index].AddVID(Item.VID);
                        _itemList[Index].AddProductCode(Item.ProductCode);
                        _itemList[Index].AddInstallerCode(Item.InstallerCode);
                        _itemList[Index].AddService(Item.Services);
                        _itemList[Index].AddFiles(Item.Files);
                        _itemList[Index].AddFolders(Item.Folders);
                        // Stops at the first match, so any later entry with the same lower-cased
                        // name is left untouched.
                        return;
                    }
                    Index++;
                }
                // The caller's object itself is stored, not a copy, so later changes the caller
                // makes through its setters or Add methods show up in the catalog.
                _itemList.Add(Item);
            }

            /// <summary>
            /// Unlike UpdateOrAddItem, a match is overwritten wholesale and nothing from the old
            /// entry survives. The new entry takes the old slot, so the order of Get results does
            /// not change. With no match the item is appended, and a null item is ignored.
            /// </summary>
            internal void ReplaceOrAddItem(InstalledItem Item)
            {
                if (Item == null)
                    return;

                Int32 Index = 0;
                while (Index < _itemList.Count)
                {
                    if (_itemList[Index].Name.ToLower() == Item.Name.ToLower())
                    {
                        // Only the reference in the slot changes. Example: replacing 'OneTouch
                        // 4.0' with an entry that has no product codes would drop its two codes
                        // from GetProductCodes, unless another entry still held them, and here
                        // 'OneTouch 4.6' does.
                        _itemList[Index] = Item;
                        return;
                    }
                    Index++;
                }
                _itemList.Add(Item);
            }

            /// <summary>
            /// Adds installer codes to the entry whose name matches ScannerName, ignoring case, or
            /// creates a name-only entry that carries them. A null array is rejected with a
            /// NullReferenceException thrown explicitly, and a null ScannerName fails at ToLower.
            /// </summary>
            internal void AddInstallCodes(String ScannerName, String[] InstallCodes)
            {
                if (InstallCodes == null)
                    throw new NullReferenceException("No install codes to add");

                // The search name is lower-cased once here, but each stored name is still
                // lower-cased again on every pass of the loop.
                String SearchName = ScannerName.ToLower();
                Int32 Index = 0;
                // see if this scanner is already in the list
                while (Index < _itemList.Count)
                {
                    if (_itemList[Index].Name.ToLower() == SearchName)
                    {
                        // Merging de-duplicates against the entry's stored codes, so adding
                        // {"X","X"} to an entry without "X" stores "X" once.
                        _itemList[Index].AddInstallerCode(InstallCodes);
                        return;
                    }
                    Index++;
                }

                // The scanner is not present, add a new entry
                InstalledItem NewScanner = new InstalledItem(ScannerName);
                // A new entry is filled through the setter, which copies with AddRange, so this
                // path keeps duplicates inside InstallCodes: {"X","X"} is stored twice here,
                // unlike on the merge path above.
                NewScanner.InstallerCode = InstallCodes;
                _itemList.Add(NewScanner);
            }

            /// <summary>
            /// Product-code counterpart of AddInstallCodes, with the same matching, the same null
            /// handling and the same difference between merging and creating.
            /// </summary>
            internal void AddProductCodes(String ScannerName, String[] ProductCodes)
            {
                if (ProductCodes == null)
                    throw new NullReferenceException("No product codes codes to add");

                String SearchName = ScannerName.ToLower();
                Int32 Index = 0;
                // see if this scanner is already in the list
                while (Index < _itemList.Count)
                {
                    if (_itemList[Index].Name.ToLower() == SearchName)
                    {
                        // De-duplicated merge through AddProductCode's array overload.
                        _itemList[Index].AddProductCode(ProductCodes);
                        return;
                    }
                    Index++;
                }

                // The scanner is not present, add a new entry
                InstalledItem NewScanner = new InstalledItem(ScannerName);
                // The setter copies the array, so the caller can reuse or change ProductCodes
                // afterwards without affecting the entry.
                NewScanner.ProductCode = ProductCodes;
                _itemList.Add(NewScanner);
            }

            /// <summary>
            /// Service counterpart of AddInstallCodes; a null Services array is rejected in the
            /// same way.
            /// </summary>
            internal void AddServices(String ScannerName, String[] Services)
            {
                if (Services == null)
                    throw new NullReferenceException("No services to add");

                String SearchName = ScannerName.ToLower();
                Int32 Index = 0;
                // see if this scanner is already in the list
                while (Index < _itemList.Count)
                {
                    if (_itemList[Index].Name.ToLower() == SearchName)
                    {
                        // Existing services are kept, and only names not already present are
                        // appended.
                        _itemList[Index].AddService(Services);
                        return;
                    }
                    Index++;
                }

                // The scanner is not present, add a new entry
                InstalledItem NewScanner = new InstalledItem(ScannerName);
                // Same copy-on-create behaviour as the other add methods, so duplicates inside
                // Services are kept here.
                NewScanner.Services = Services;
                _itemList.Add(NewScanner);
            }

            /// <summary>
            /// Contians, spelled as declared, reports whether any entry's name equals ItemName
            /// ignoring case. A null ItemName throws at ToLower, and reassigning the parameter does
            /// not change the caller's string.
            /// </summary>
            internal Boolean Contians(String ItemName)
            {
                ItemName = ItemName.ToLower();
                Int32 Index = 0;
                while (Index < _itemList.Count)
                {
                    if (_itemList[Index].Name.ToLower() == ItemName)
                        return true;
                    Index++;
                }
                return false;
            }

            /// <summary>
            /// Removes only the first case-insensitive match. If nothing matches, the list is left
            /// unchanged and no error is raised.
            /// </summary>
            internal void Remove(String ItemName)
            {
                ItemName = ItemName.ToLower();
                Int32 Index = 0;
                while (Index < _itemList.Count)
                {
                    if (_itemList[Index].Name.ToLower() == ItemName)
                    {
                        // RemoveAt shifts later entries down by one, and returning at once means
                        // Index is never used again after the shift.
                        _itemList.RemoveAt(Index);
                        return;
                    }
                    Index++;
                }
            }
            #endregion

            #region properties
            /// <summary>
            /// Counts entries, not distinct names, so GetInstalledItemNames can return fewer
            /// elements if two entries share an exact name.
            /// </summary>
            internal Int32 ItemCount
            {
                get { return _itemList.Count; }
            }

            /// <summary>
            /// Rebuilds the whole de-duplicated product-code array on every read, so it counts
            /// distinct codes across all entries. For example, 'OneTouch 4.6' and 'OneTouch 4.0'
            /// hold the same two codes and together add 2, not 4.
            /// </summary>
            internal Int32 ProductCodeCount
            {
                get { return GetProductCodes().Length; }
            }

            /// <summary>
            /// Distinct installer codes across all entries, also rebuilt on each read. The DocuMate
            /// 150, 152 and 162 entries share one code and together add 1.
            /// </summary>
            internal Int32 InstallCodeCount
            {
                get { return GetInstallerCodes().Length; }
            }
            #endregion

            #region Item Methods

            /// <summary>
            /// Collects names in list order and skips a name already collected by exact,
            /// case-sensitive comparison. Two names that differ only in case would therefore both
            /// appear, even though the lookup methods treat them as one.
            /// </summary>
            internal String[] GetInstalledItemNames()
            {
                List<String> Ret_List = new List<String>();
                foreach (InstalledItem thisItem in _itemList)
                {
                    if (!Ret_List.Contains(thisItem.Name))
                        Ret_List.Add(thisItem.Name);
                }
                return Ret_List.ToArray();
            }

            /// <summary>
            /// Walks every entry in list order and appends each product code not collected yet. The
            /// pair shared by the 7300, 7400 and 9420 entries comes back once, but a code spelled
            /// with different letter case in two entries would come back twice.
            /// </summary>
            internal String[] GetProductCodes()
            {
                List<String> Ret_List = new List<String>();
                foreach (InstalledItem thisItem in _itemList)
                {
                    foreach (String Code in thisItem.ProductCode)
                    {
                        if (!Ret_List.Contains(Code))
                            Ret_List.Add(Code);
                    }
                }
                return Ret_List.ToArray();
            }

            /// <summary>
            /// A null or empty Name means no filter and returns every code. Otherwise Name is
            /// wrapped in a one-element array and handed to the array overload.
            /// </summary>
            internal String[] GetProductCodes(String Name)
            {
                if (String.IsNullOrEmpty(Name))
                    return GetProductCodes();

                return GetProductCodes(new string[1] { Name });
            }

            /// <summary>
            /// A null array returns every code, but an empty array matches nothing and gives an
            /// empty result. A null element in Names throws at ToLower as soon as an entry is
            /// compared with it.
            /// </summary>
            internal String[] GetProductCodes(String[] Names)
            {
                if (Names == null)
                    return GetProductCodes();

                List<String> Ret_List = new List<String>();
                foreach (InstalledItem thisItem in _itemList)
                {
                    foreach (String SearchName in Names)
                    {
                        // For each entry, the loop looks for the first requested name that matches
                        // it. Example: Names {"xerox documate 152", "Xerox DocuMate 150"} visits
                        // the 150 entry before the 152, because results follow catalog order, not
                        // the order of Names. Both entries hold the same two codes, so the result
                        // has 2 elements.
                        if (SearchName.ToLower() == thisItem.Name.ToLower())
                        {
                            foreach (String Code in thisItem.ProductCode)
                            {
                                if (!Ret_List.Contains(Code))
                                    Ret_List.Add(Code);
                            }
                            // break leaves only the inner loop: a name listed twice does not visit
                            // the same entry twice, and the outer loop still goes on to later
                            // entries.
                            break;
                        }
                    }
                }
                return Ret_List.ToArray();
            }

            /// <summary>
            /// Same flattening over installer codes; entries built without installer codes add
            /// nothing.
            /// </summary>
            internal String[] GetInstallerCodes()
            {
                List<String> Ret_List = new List<String>();
                foreach (InstalledItem thisItem in _itemList)
                {
                    foreach (String Code in thisItem.InstallerCode)
                    {
                        if (!Ret_List.Contains(Code))
                            Ret_List.Add(Code);
                    }
                }
                return Ret_List.ToArray();
            }

            /// <summary>
            /// Null or empty Name returns all installer codes instead of none.
            /// </summary>
            internal String[] GetInstallerCodes(String Name)
            {
                if (String.IsNullOrEmpty(Name))
                    return GetInstallerCodes();

                return GetInstallerCodes(new string[1] { Name });
            }

            /// <summary>
            /// Same matching rules as the product-code array overload: a null array means all
            /// codes, an empty array means none, and results follow catalog order.
            /// </summary>
            internal String[] GetInstallerCodes(String[] Names)
            {
                if (Names == null)
                    return GetInstallerCodes();

                List<String> Ret_List = new List<String>();
                foreach (InstalledItem thisItem in _itemList)
                {
                    foreach (String SearchName in Names)
                    {
                        if (SearchName.ToLower() == thisItem.Name.ToLower())
                        {
                            // Codes already collected from an earlier matching entry are skipped
                            // here.
                            foreach (String Code in thisItem.InstallerCode)
                            {
                                if (!Ret_List.Contains(Code))
                                    Ret_List.Add(Code);
                            }
                            break;
                        }
                    }
                }
                return Ret_List.ToArray();
            }

            /// <summary>
            /// Stored VIDs include shorter strings such as 'vid_04a7&amp;pid_049' and a bare
            /// 'vid_04a7'. De-duplication compares whole strings, so 'vid_04a7&amp;pid_049' and
            /// 'vid_04a7&amp;pid_0494' are both returned.
            /// </summary>
            internal String[] GetVIDs()
            {
                List<String> Ret_List = new List<String>();
                foreach (InstalledItem thisItem in _itemList)
                {
                    foreach (String Code in thisItem.VID)
                    {
                        if (!Ret_List.Contains(Code))
                            Ret_List.Add(Code);
                    }
                }
                return Ret_List.ToArray();
            }

            /// <summary>
            /// Null or empty Name returns every VID.
            /// </summary>
            internal String[] GetVIDs(String Name)
            {
                if (String.IsNullOrEmpty(Name))
                    return GetVIDs();

                return GetVIDs(new string[1] { Name });
            }

            /// <summary>
            /// Example: Names {"Velbevan 9450", "Velbevan 9750"} gives 'vid_04a7&amp;pid_047' and
            /// 'vid_04a7&amp;pid_042' from the 9450 entry, then only 'vid_04a7&amp;pid_049' from
            /// the 9750 entry, because its 'vid_04a7&amp;pid_042' is already collected, so 3
            /// elements in all.
            /// </summary>
            internal String[] GetVIDs(String[] Names)
            {
                if (Names == null)
                    return GetVIDs();

                List<String> Ret_List = new List<String>();
                foreach (InstalledItem thisItem in _itemList)
                {
                    foreach (String SearchName in Names)
                    {
                        if (SearchName.ToLower() == thisItem.Name.ToLower())
                        {
                            foreach (String Code in thisItem.VID)
                            {
                                if (!Ret_List.Contains(Code))
                                    Ret_List.Add(Code);
                            }
                            break;
                        }
                    }
                }
                return Ret_List.ToArray();
            }

            /// <summary>
            /// Paths are returned as stored, with tokens such as %windir% and wildcards such as
            /// OTClassic*.pf left unexpanded. The shared entry was inserted first, so its paths
            /// lead the result.
            /// </summary>
            internal String[] GetFiles()
            {
                List<String> Ret_List = new List<String>();
                foreach (InstalledItem thisItem in _itemList)
                {
                    foreach (String Code in thisItem.Files)
                    {
                        if (!Ret_List.Contains(Code))
                            Ret_List.Add(Code);
                    }
                }
                return Ret_List.ToArray();
            }

            /// <summary>
            /// Null or empty Name returns every file path from every entry, the shared one
            /// included.
            /// </summary>
            internal String[] GetFiles(String Name)
            {
                if (String.IsNullOrEmpty(Name))
                    return GetFiles();

                return GetFiles(new string[1] { Name });
            }

            /// <summary>
            /// The 'Shared Files and Folders' entry adds its paths here only if its name is among
            /// Names, because a name filter never selects it implicitly.
            /// </summary>
            internal String[] GetFiles(String[] Names)
            {
                if (Names == null)
                    return GetFiles();

                List<String> Ret_List = new List<String>();
                foreach (InstalledItem thisItem in _itemList)
                {
                    foreach (String SearchName in Names)
                    {
                        if (SearchName.ToLower() == thisItem.Name.ToLower())
                        {
                            foreach (String Code in thisItem.Files)
                            {
                                if (!Ret_List.Contains(Code))
                                    Ret_List.Add(Code);
                            }
                            break;
                        }
                    }
                }
                return Ret_List.ToArray();
            }

            /// <summary>
            /// The shared entry holds '%windir%\twain_32\XP100' and '%windir%\twain_32\xp100',
            /// which differ only in case, so both are returned.
            /// </summary>
            internal String[] GetFolders()
            {
                List<String> Ret_List = new List<String>();
                foreach (InstalledItem thisItem in _itemList)
                {
                    foreach (String Code in thisItem.Folders)
                    {
                        if (!Ret_List.Contains(Code))
                            Ret_List.Add(Code);
                    }
                }
                return Ret_List.ToArray();
            }

            /// <summary>
            /// Null or empty Name falls back to all folders.
            /// </summary>
            internal String[] GetFolders(String Name)
            {
                if (String.IsNullOrEmpty(Name))
                    return GetFolders();

                return GetFolders(new string[1] { Name });
            }

            /// <summary>
            /// Same name matching and ordering as the other array lookups, applied to folder lists.
            /// </summary>
            internal String[] GetFolders(String[] Names)
            {
                if (Names == null)
                    return GetFolders();

                List<String> Ret_List = new List<String>();
                foreach (InstalledItem thisItem in _itemList)
                {
                    foreach (String SearchName in Names)
                    {
                        if (SearchName.ToLower() == thisItem.Name.ToLower())
                        {
                            foreach (String Code in thisItem.Folders)
                            {
                                if (!Ret_List.Contains(Code))
                                    Ret_List.Add(Code);
                            }
                            break;
                        }
                    }
                }
                return Ret_List.ToArray();
            }

            /// <summary>
            /// In the static constructor only the two OneTouch 4.x entries carry a service, and it
            /// is the same name in both, so this returns one element until services are added
            /// later.
            /// </summary>
            internal String[] GetServices()
            {
                List<String> Ret_List = new List<String>();
                foreach (InstalledItem thisItem in _itemList)
                {
                    foreach (String Code in thisItem.Services)
                    {
                        if (!Ret_List.Contains(Code))
                            Ret_List.Add(Code);
                    }
                }
                return Ret_List.ToArray();
            }

            /// <summary>
            /// Null or empty Name returns all services.
            /// </summary>
            internal String[] GetServices(String Name)
            {
                if (String.IsNullOrEmpty(Name))
                    return GetServices();

                return GetServices(new string[1] { Name });
            }

            /// <summary>
            /// Same name matching as the other array lookups, applied to service lists.
            /// </summary>
            internal String[] GetServices(String[] Names)
            {
                if (Names == null)
                    return GetServices();

                List<String> Ret_List = new List<String>();
                foreach (InstalledItem thisItem in _itemList)
                {
                    foreach (String SearchName in Names)
                    {
                        if (SearchName.ToLower() == thisItem.Name.ToLower())
                        {
                            foreach (String Code in thisItem.Services)
                            {
                                if (!Ret_List.Contains(Code))
                                    Ret_List.Add(Code);
                            }
                            break;
                        }
                    }
                }
                return Ret_List.ToArray();
            }
            #endregion
            
            /// <summary>
            /// Internal, so other code in the assembly can change it directly and bypass the name
            /// checks in the add methods. Its order is the order every Get method reports.
            /// </summary>
            internal List<InstalledItem> _itemList = new List<InstalledItem>();
        }

        /// <summary>
        /// The update address is held privately and exposed only through the read-only UPDATE_URL
        /// property below.
        /// </summary>
        static String _UPDATE_URL = @"http://updates.example/utilities/OTManualRemover3.txt";

        public static String UPDATE_URL
        {
            get { return _UPDATE_URL; }
        }

        #region Vendor IDs
        /// <summary>
        /// Every VID in the catalog, de-duplicated by exact match, in catalog order.
        /// </summary>
        public static String[] Get_VIDS()
        {
            return _items.GetVIDs();
        }

        /// <summary>
        /// Null or empty ScannerName returns every VID rather than none.
        /// </summary>
        public static String[] Get_VIDS(String ScannerName)
        {
            return _items.GetVIDs(ScannerName);
        }

        /// <summary>
        /// A null array also returns every VID, while an empty array returns none.
        /// </summary>
        public static String[] Get_VIDS(String[] ScannerName)
        {
            return _items.GetVIDs(ScannerName);
        }

        #endregion

        #region Product Codes
        /// <summary>
        /// Every distinct product code across the catalog, in catalog order.
        /// </summary>
        public static String[] Get_Product_Codes()
        {
            return _items.GetProductCodes();
        }

        /// <summary>
        /// Case-insensitive name filter; null or empty means every code.
        /// </summary>
        public static String[] Get_Product_Codes(String ScannerModel)
        {
            return _items.GetProductCodes(ScannerModel);
        }

        /// <summary>
        /// Results follow catalog order, not the order of ScannerModels.
        /// </summary>
        public static String[] Get_Product_Codes(String[] ScannerModels)
        {
            return _items.GetProductCodes(ScannerModels);
        }

        /// <summary>
        /// Distinct product codes, counted by rebuilding the full list on each call.
        /// </summary>
        public static Int32 Get_Product_Code_Count()
        {
            return _items.ProductCodeCount;
        }

        /// <summary>
        /// Merges into the entry that matches ScannerModel ignoring case, or creates a name-only
        /// entry. A null ProductCodes array throws NullReferenceException.
        /// </summary>
        public static void AddProductCodes(String ScannerModel, String[] ProductCodes)
        {
            _items.AddProductCodes(ScannerModel, ProductCodes);
        }

        #endregion

        #region Install Codes
        /// <summary>
        /// Every distinct installer code across the catalog.
        /// </summary>
        public static String[] Get_Install_Codes()
        {
            return _items.GetInstallerCodes();
        }

        /// <summary>
        /// Null or empty ScannerModel returns every installer code.
        /// </summary>
        public static String[] Get_Install_Codes(String ScannerModel)
        {
            return _items.GetInstallerCodes(ScannerModel);
        }

        /// <summary>
        /// Same filter rules as the product-code array lookup.
        /// </summary>
        public static String[] Get_Install_Codes(String[] ScannerModels)
        {
            return _items.GetInstallerCodes(ScannerModels);
        }

        /// <summary>
        /// Distinct installer codes, so codes shared between entries count once.
        /// </summary>
        public static Int32 Get_Install_Codes_Count()
        {
            return _items.InstallCodeCount;
        }

        /// <summary>
        /// Same merge-or-create behaviour as AddProductCodes, applied to installer codes.
        /// </summary>
        public static void AddInstallCodes(String Scanner, String[] InstallCodes)
        {
            _items.AddInstallCodes(Scanner, InstallCodes);
        }
        #endregion

        #region product Name
        /// <summary>
        /// Distinct entry names in catalog order, compared case-sensitively.
        /// </summary>
        public static String[] Get_Product_Name()
        {
            return _items.GetInstalledItemNames();
        }

        /// <summary>
        /// Returns the PRODUCT_NAME_HEURISTIC array itself, not a copy, so a caller that writes to
        /// an element changes it for every later caller.
        /// </summary>
        public static String[] Get_Product_Name_Heuristics()
        {
            return PRODUCT_NAME_HEURISTIC;
        }


        #endregion

        #region Publisher
        /// <summary>
        /// One-element array of lower-case text. Like the other fixed arrays below, it is set by
        /// its initializer before the static constructor runs.
        /// </summary>
        static String[] PUBLISHER = { "velbevan" };

        /// <summary>
        /// Hands out the shared array instance, so element writes by a caller persist.
        /// </summary>
        public static String[] Get_Publisher()
        {
            return PUBLISHER;
        }

        #endregion

        #region Type Lib
        /// <summary>
        /// Lower-case fragments, one of them ending in a dot ('onetouch 4.'). Nothing in this class
        /// checks them against catalog entry names.
        /// </summary>
        static String[] PRODUCT_NAME_HEURISTIC = { "onetouch 4.", "velbevan", "documate", "onetouch 3", "onetouch 2" };
        static String[] TYPELIB = { "vizot" };

        /// <summary>
        /// Returns the shared TYPELIB instance rather than a copy.
        /// </summary>
        public static String[] Get_TypeLib()
        {
            return TYPELIB;
        }
        #endregion

        #region Install Path
        /// <summary>
        /// The path starts with a backslash and has no drive or environment token. It is returned
        /// exactly as written.
        /// </summary>
        static String[] INSTALL_PATH = { @"\Velbevan\OneTouch" };

        /// <summary>
        /// Returns the shared array, so writes to it are seen by all callers.
        /// </summary>
        public static String[] Get_Install_Path()
        {
            return INSTALL_PATH;
        }

        /// <summary>
        /// Counts catalog entries through ItemCount, not the heuristics array.
        /// </summary>
        public static Int32 Get_Product_Name_Count()
        {
            return _items.ItemCount;
        }
        #endregion

        #region Files
        /// <summary>
        /// All file paths from every entry, de-duplicated by exact match.
        /// </summary>
        public static String[] Get_Files()
        {
            return _items.GetFiles();
        }

        /// <summary>
        /// Null or empty ScannerName returns every path.
        /// </summary>
        public static String[] Get_Files(String ScannerName)
        {
            return _items.GetFiles(ScannerName);
        }

        /// <summary>
        /// Array filter; the shared entry is included only if named.
        /// </summary>
        public static String[] Get_Files(String[] ScannerName)
        {
            return _items.GetFiles(ScannerName);
        }
        #endregion

        #region Folders
        /// <summary>
        /// All folder paths, the shared entry's first.
        /// </summary>
        public static String[] Get_Folders()
        {
            return _items.GetFolders();
        }

        /// <summary>
        /// Null or empty ScannerName returns every folder.
        /// </summary>
        public static String[] Get_Folders(String ScannerName)
        {
            return _items.GetFolders(ScannerName);
        }

        /// <summary>
        /// Array filter with the same null and empty-array rules.
        /// </summary>
        public static String[] Get_Folders(String[] ScannerName )
        {
            return _items.GetFolders(ScannerName);
        }
        #endregion

        #region Service
        /// <summary>
        /// All distinct service names in the catalog.
        /// </summary>
        public static String[] Get_Services()
        {
            return _items.GetServices();
        }

        /// <summary>
        /// Null or empty ScannerName returns every service.
        /// </summary>
        public static String[] Get_Services(String ScannerName)
        {
            return _items.GetServices(ScannerName);
        }

        /// <summary>
        /// Array filter with the same rules as the other lookups.
        /// </summary>
        public static String[] Get_Services(String[] ScannerName)
        {
            return _items.GetServices(ScannerName);
        }
        #endregion

        #region Item

        /// <summary>
        /// Merges into an existing entry of the same name, files and folders included.
        /// </summary>
        public static void UpdateOrAddItem(InstalledItem Item)
        {
            // The merge only adds, so it cannot take a code or path away from an existing entry;
            // ReplaceOrAddItem is the way to do that.
            _items.UpdateOrAddItem(Item);
        }

        public static void ReplaceOrAddItem(InstalledItem Item)
        {
            // On a case-insensitive name match the whole entry is swapped in place and keeps its
            // position; otherwise the item is appended.
            _items.ReplaceOrAddItem(Item);
        }

        #endregion

        /// <summary>
        /// Runs once, after the static field initializers and before any Globals member is first
        /// used. Each call uses ReplaceOrAddItem, so a name repeated (ignoring case) would let the
        /// later definition win. The call order here fixes the order of every Get result.
        /// </summary>
        static Globals()
        {
            #region shared files/folders
            // Holds prefetch, inf, program-files and twain paths not tied to one model. It has no
            // VIDs or codes, so it adds nothing to those lookups, but as the first entry its paths
            // lead Get_Files and Get_Folders.
            _items.ReplaceOrAddItem(new InstalledItem("Shared Files and Folders",
                null, null, null,
                new String[] {
                            @"%windir%\prefetch\OTClassic*.pf",
                            @"%windir%\prefetch\OTClass~*.pf",
                            @"%windir%\prefetch\OTService*.pf",
                            @"%windir%\prefetch\OTServ~*.pf",
                            @"%windir%\prefetch\OTISISclient*.pf",
                            @"%windir%\prefetch\OTISIS~*.pf",
                            @"%windir%\prefetch\OTMonitor*.pf",
                            @"%windir%\prefetch\OTMon~*.pf",
                            @"%windir%\prefetch\OneTouch*.pf",
                            @"%windir%\prefetch\OneTou~*.pf",
                            @"%windir%\prefetch\OneTouchMon*.pf",
                            @"%windir%\prefetch\Stbxp*.pf",
                            @"%windir%\prefetch\Strobe*.pf",
                            @"%windir%\prefetch\STBXPpro*.pf",
                            @"%windir%\prefetch\StbPro*.pf",
                            @"%windir%\prefetch\STBxp100*.pf",
                            @"%windir%\prefetch\viper*.pf",
                            @"%windir%\prefetch\Velbevan*.pf",
                            @"%windir%\inf\onetouch.inf",
                            @"%windir%\inf\onetouch.pnf",
                            @"%windir%\inf\vizpnpin.exe",
                            @"%windir%\inf\xerox.inf",
                            @"%windir%\inf\xerox.pnf"
                        },
               new string[] {
                            @"%programfiles%\Velbevan",
                            @"%programfiles%\Velbevan OneTouch",
                            @"%programfiles(x86)%\Velbevan",
                            @"%programfiles(x86)%\Velbevan OneTouch",
                            @"%windir%\twain_32\OTtwain",
                            @"%windir%\twain_32\XP100",
                            @"%windir%\twain_32\Strobe",
                            @"%windir%\twain_32\DM510",
                            @"%windir%\twain_32\DM520",
                            @"%windir%\twain_32\9320",
                            @"%windir%\twain_32\PaperPort",
                            @"%windir%\twain_32\Vizscan",
                            @"%windir%\twain_32\v9450",
                            @"%windir%\twain_32\v9650",
                            @"%windir%\twain_32\v9750",
                            @"%windir%\inf\i386",
                            @"%windir%\inf\VizPnP",
                            @"%homedrive%\DM510",
                            @"%homedrive%\DM520",
                            @"%homedrive%\9450",
                            @"%homedrive%\9650",
                            @"%homedrive%\9750",
                            @"%allusersprofile%\application data\Velbevan",
                            @"%windir%\system32\stbxp200",
                            @"%windir%\twain_32\xp100"
                        }
               ));
            #endregion

            #region Velbevan OneTouch 4.0
            // Both OneTouch 4.x names carry the same two product codes and the same service, and
            // the flattening lookups return each of them once.
            _items.ReplaceOrAddItem(new InstalledItem("OneTouch 4.6",
                null,
                new String[] { "AF8B1525-17EF-4D2E-A018-8D79CE260BA8", //4.6 Product Code
                               "FC317C1D-30CE-419E-B113-5BFE587F948F" 
                             },
                null,
                null, null, new String[]{"OneTouch 4.0 Monitor"}
               ));

            // Same data under a different name, so it is a second entry rather than a replacement
            // of 4.6.
            _items.ReplaceOrAddItem(new InstalledItem("OneTouch 4.0",
                null,
                new String[] { "AF8B1525-17EF-4D2E-A018-8D79CE260BA8", //4.6 Product Code
                               "FC317C1D-30CE-419E-B113-5BFE587F948F" 
                             },
                null,
                null, null, new String[]{"OneTouch 4.0 Monitor"}
               ));
            #endregion
            #region OneTouch versions/formats

            // Name-only entries add names to Get_Product_Name and nothing to any code, file,
            // folder or service lookup. 'OneTouch 2.2' and 'Onetouch Ver. 2.2' are different names
            // and stay separate.
            _items.ReplaceOrAddItem(new InstalledItem("OneTouch 2.0"));
            _items.ReplaceOrAddItem(new InstalledItem("OneTouch 2.2"));
            _items.ReplaceOrAddItem(new InstalledItem("Onetouch Ver. 2.2"));
            _items.ReplaceOrAddItem(new InstalledItem("Onetouch Version 2.0"));
            _items.ReplaceOrAddItem(new InstalledItem("Onetouch Ver. 3.0"));
            _items.ReplaceOrAddItem(new InstalledItem("Onetouch Version 3.0"));
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Onetouch"));
            #endregion

            #region Velbevan
            // Name-only entry; a lookup by this name returns empty arrays.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan 3100b Scanner Driver"));
            // From here on, entries use the four-argument constructor with VIDs first, and null
            // product and installer codes leave those lists empty.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan 5300 USB Scanner",
                new String[] { "vid_0461&pid_0360", "vid_04a7&pid_0221" }, null, null));
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan 7600 Scanner Driver",
                new String[] { "vid_0461&pid_0340", "vid_04a7&pid_0211" }, null, null));
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan 8100 Scanner Driver", new String[] { "vid_04a7&pid_0321" }, null, null));
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan 6100 Scanner Driver", new String[] { "vid_04a7&pid_0231" }, null, null));
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan 8600 Scanner Driver", new String[] { "vid_04a7&pid_0331" }, null, null));
            // Gives files but passes null for installer codes and folders, using the six-argument
            // form.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Onetouch 7300",
                new String[] { "vid_04a7&pid_0444" },
                new String[] { "BCDA28CF-BDE3-49BE-AB50-87FD47CA4559", "15255EDF-81AC-40B9-9733-3DEC02CB7A89" }, null,
                new String[] { @"%windir%\system32\VIZ7300.DLL" }, null));
            // Only a VID is stored; a name lookup returns empty code and path arrays.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Onetouch 9120", new String[] { "vid_0461&pid_0376" }, null, null));
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Onetouch 9320", new String[] { "vid_04a7&pid_0420" }, null, null));
            // '7400', '9420', '9420M', '2400' and '4800' are bare model numbers. Name lookups must
            // match them as whole strings, ignoring only case.
            _items.ReplaceOrAddItem(new InstalledItem("7400",
                new String[] { "vid_04a7&pid_04A0" },
                new String[] { "BCDA28CF-BDE3-49BE-AB50-87FD47CA4559", "15255EDF-81AC-40B9-9733-3DEC02CB7A89" }, null));
            // '9420' and '9420M' are distinct names, so a lookup for '9420' does not return the
            // 9420M entry.
            _items.ReplaceOrAddItem(new InstalledItem("9420",
                new String[] { "vid_04a7&pid_047D" },
                new String[] { "BCDA28CF-BDE3-49BE-AB50-87FD47CA4559", "15255EDF-81AC-40B9-9733-3DEC02CB7A89" },
                null, new String[] { @"%windir%\system32\9420TW.dll", @"%windir%\system32\9420W.dll" }, null));
            // Shares its first product code with 9420 and 9520 but not its second, so both second
            // codes appear in Get_Product_Codes.
            _items.ReplaceOrAddItem(new InstalledItem("9420M",
                new String[] { "vid_0461&pid_03A8" },
                new String[] { "BCDA28CF-BDE3-49BE-AB50-87FD47CA4559", "AAC85D9B-866D-4446-9D98-B16EBBA60522" }, null));
            // Codes unique to this entry in the catalog.
            _items.ReplaceOrAddItem(new InstalledItem("2400",
                new String[] { "vid_04a7&pid_038B" },
                new String[] { "B2BB21FB-F0AF-4354-8FDC-7C9140A113C9", "DEA3CF8C-EA08-4719-AF25-08438278745B" }, null));
            _items.ReplaceOrAddItem(new InstalledItem("4800",
                new String[] { "vid_04a7&pid_03A0" },
                new String[] { "DD6AFAE6-E443-41FB-A57F-91F0F74C0FFC", "FE8E8122-E883-4A79-905A-4052C2914525" }, null));
            #endregion

            #region Velbevan_Xerox
            // Only a VID and files; product and installer codes are null.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox 6400",
                new String[] { "vid_04a7&pid_044A" }, null, null,
                new String[]{@"%windir%\system32\6400D.DLL",
                             @"%windir%\system32\6400TW.DLL",
                             @"%windir%\system32\6400W.DLL"}, null));
            // Supplies an installer code through the fourth argument. The VID has 'PID' in upper
            // case, which the case-sensitive de-duplication treats as different from a lower-case
            // spelling.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 700",
                new String[] { "vid_04a7&PID_04AD" },
                new String[] { "78760E59-90F1-47FB-A6EF-2685F435FD6B", "A033542A-1C4C-4941-B5C7-D9A01A006CB8" },
                new String[] { "95E067871F09BF746AFE62584F53DFB6"}));

            // VID and product codes only.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox 7600",
                new String[] { "vid_04a7&pid_04A6" },
                new String[] { "4F7EE569-CF67-4054-82D2-8FF309489682", "9C1E64AD-D64F-4381-A90F-B7B40CB31C49" }, null));
            // Shares its product codes with the Strobe XP100, XP200, XP220 and XP300 entries, so
            // Get_Product_Codes returns that pair once.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan RoadWarrior",
                new String[] { "vid_04a7&pid_0494" },
                new String[] { "1DF396A6-8A93-4539-A226-0FFE7301A567", "865321E0-EBC2-4E38-A147-FACB3F6D359D" },
                new String[] { "6A693FD139A893542A62F0EF37105A76" }, new String[] { @"%windir%\system32\RWARC.DLL", 
                                                                @"%windir%\system32\RWARD.DLL", 
                                                                @"%windir%\system32\RWARTW.DLL", 
                                                                @"%windir%\system32\RWARW.DLL" }, null));
            #endregion

            #region Velbevan Xerox Strobe XP SANE Devices
            // Its VIDs are shorter strings than the full ones elsewhere and are stored exactly as
            // written. 'vid_04a7&pid_042' also appears on other entries, so Get_VIDS returns it
            // once.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Strobe XP100",
                new String[] { "vid_04a7&pid_049", "vid_04a7&pid_042" },
                new String[] { "1DF396A6-8A93-4539-A226-0FFE7301A567", "865321E0-EBC2-4E38-A147-FACB3F6D359D" },
                null,
                new String[] { @"%windir%\system32\XP100C.DLL", @"%windir%\system32\XP100D.DLL", @"%windir%\system32\XP100TW.DLL", @"%windir%\system32\XP100W.DLL" }, null));

            // Ten file paths, none of them shared with another entry.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Strobe XP200",
                new String[] { "vid_04a7&pid_0426" },
                new String[] { "1DF396A6-8A93-4539-A226-0FFE7301A567", "865321E0-EBC2-4E38-A147-FACB3F6D359D" },
                null, new String[] { @"%windir%\system32\XP200C.DLL",
                                     @"%windir%\system32\XP200D.DLL",
                                     @"%windir%\system32\XP200TW.DLL",
                                     @"%windir%\system32\XP200W.DLL",
                                     @"%windir%\system32\STBXP200.DLL",
                                     @"%windir%\system32\STBXPEXT.DLL",
                                     @"%windir%\system32\STBXPWIA.DLL",
                                     @"%windir%\system32\STBXPDRV.DLL",
                                     @"%windir%\system32\STBXPINS.DLL",
                                     @"%windir%\system32\STBXPINT.DLL" }, null));

            // Passing null for files and folders gives the same result as the four-argument
            // constructor.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Strobe XP220",
                new String[] { "vid_04a7&pid_0478" },
                new String[] { "1DF396A6-8A93-4539-A226-0FFE7301A567", "865321E0-EBC2-4E38-A147-FACB3F6D359D" },
                null, null, null));

            // Same product codes as XP100 and XP200, with four files of its own.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Strobe XP300",
                new String[] { "vid_04a7&pid_0474" },
                new String[] { "1DF396A6-8A93-4539-A226-0FFE7301A567", "865321E0-EBC2-4E38-A147-FACB3F6D359D" },
                null,
                new String[] { @"%windir%\system32\XP300C.DLL", @"%windir%\system32\XP300D.DLL", @"%windir%\system32\XP300TW.DLL", @"%windir%\system32\XP300W.DLL" }, null));

            // Only a VID; code lookups by this name return empty arrays.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Strobe 400",
                new String[] { "vid_04a7&pid_04BB" }, null, null));

            // Its product codes differ from those of the 'Strobe 500' entry below, so all three
            // codes appear in Get_Product_Codes().
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Strobe 500",
                new String[] { "vid_04a7&pid_04B7" },
                new String[] { "9BD60593-6893-4598-9311-7B62844D9DCF", "629F7523-FBA9-42cb-9BCE-AC3C29E219F0" }, null));

            // "Strobe 500" and "Velbevan Strobe 500" are different names, so both entries are kept.
            // Their shared VID comes back once from Get_VIDS().
            _items.ReplaceOrAddItem(new InstalledItem("Strobe 500",
                new String[] { "vid_04a7&pid_04B7" },
                new String[] { "0C1C2658-41DD-4ED1-A91A-38AE923CEB84" },
                null, null, new String[] { @"%windir%\Velbevan\Strobe 500", @"%homedrive%\strobe 500" }));
            #endregion

            #region Velbevan_Xerox Scanners
            #region 1SAN Scanners
            // VID and product-code pair, with no paths.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox Travel Scanner 100",
                new String[] { "vid_04a7&pid_04AC" },
                new String[] { "9B575496-A9BD-4C5E-8748-5C41ECCDA795", "8D800ED0-BA2A-4934-993F-E275F5ACA967" }, null));

            // VID and product-code pair only.
            _items.ReplaceOrAddItem(new InstalledItem("CardScanner 200",
                new String[] { "vid_04a7&pid_04AB" },
                new String[] { "F0E3A00E-FD16-41DD-8187-987DBD741454", "26A10C49-DF4A-49BB-A809-01EA42EC21D2" }, null));

            // Some hex groups in these codes are lower case, and they are stored and compared as
            // written.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 3115",
                new String[] { "vid_04a7&pid_04B8" },
                new String[] { "E0467788-97EB-46c1-AB39-FB52C12A87DC", "B8B8225E-0921-422d-AB27-23435F28DB49" }, null));

            // Lists both 'v9450.dll' and 'V9450.dll'. The constructor's AddRange and the
            // case-sensitive de-duplication in GetFiles keep both spellings.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan 9450",
                new String[] { "vid_04a7&pid_047", "vid_04a7&pid_042" },
                new String[] { "4C2BB796-A02C-4AD5-847C-0FC307EB79D1", "3F1042C6-C576-4A00-BEA3-62AB12A3FDD5" },
                null, new String[] { @"%windir%\system32\9450.dll", 
                                     @"%windir%\system32\v9450.dll", 
                                     @"%windir%\system32\9450TW.dll", 
                                     @"%windir%\system32\9450W.DLL", 
                                     @"%windir%\system32\C9450.DLL",
                                     @"%windir%\system32\R9450G.DLL",
                                     @"%windir%\system32\V9450.dll"
                }, null));

            // Shares its product codes with the 9420M entry.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan 9520",
                new String[] { "vid_04a7&pid_0480" },
                new String[] { "BCDA28CF-BDE3-49BE-AB50-87FD47CA4559", "AAC85D9B-866D-4446-9D98-B16EBBA60522" },
                null, new String[]{
                                        @"%windir%\system32\9520_cOLOR.DLL",
                                        @"%windir%\system32\9520LLD.DLL",
                                        @"%windir%\system32\9520TW.DLL",
                                        @"%windir%\system32\9520w.DLL"}, null));

            // Shares its product codes with 9450 and DocuMate 510, so asking for all three names
            // returns the pair once.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan 9650",
                new String[] { "vid_04a7&pid_047", "vid_04a7&pid_039" },
                new String[] { "4C2BB796-A02C-4AD5-847C-0FC307EB79D1","3F1042C6-C576-4A00-BEA3-62AB12A3FDD5" },
                null, new String[]{  @"%windir%\system32\9650.DLL",
                                     @"%windir%\system32\9650TW.DLL",
                                     @"%windir%\system32\9650U.DLL",
                                     @"%windir%\system32\9650W.DLL",
                                     @"%windir%\system32\C9650.DLL",
                                     @"%windir%\system32\V9650.DLL"}, null));
            // Its 'vid_04a7&pid_049' and 'vid_04a7&pid_042' also appear on XP100, XP450 and other
            // entries, and each is reported once.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan 9750",
                new String[] { "vid_04a7&pid_049", "vid_04a7&pid_042" },
                new String[] { "CD1A42D3-9BE4-46EC-B317-AF9BB644C04D", "00B5A0A5-9C74-43EC-8D12-CDE7D50E3850" },
                null, new String[]{  @"%windir%\system32\9750.DLL",
                                     @"%windir%\system32\9750TW.DLL",
                                     @"%windir%\system32\9750W.DLL",
                                     @"%windir%\system32\C9750.DLL",
                                     @"%windir%\system32\R9750G.DLL"}, null));
            // Product codes shared with DocuMate 150, 152, 162 and 252.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Patriot 430",
                new String[] { "vid_04a7&pid_0497" },
                new String[] { "69CD7340-2142-47BE-ADBA-824AA8BC1B73", "B95EB328-C345-4E10-B0FE-C52DB297B66A" },
                null, new String[]{  @"%windir%\system32\PT430.DLL",
                                     @"%windir%\system32\PT430TW.DLL",
                                     @"%windir%\system32\PT430U.DLL",
                                     @"%windir%\system32\PT430W.DLL"}, null));
            // Product codes shared with DocuMate 632.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Patriot 680",
                new String[] { "vid_04a7&pid_0498" },
                new String[] { "02D9B2EE-04E4-4483-9D11-289794C69DFD", "7BF9632D-0345-4A67-8CAE-EED9A0C32839" },
                null, new String[]{  @"%windir%\system32\PATRIOT680.DLL",
                                     @"%windir%\system32\PATRIOT680KERN.DLL",
                                     @"%windir%\system32\PT680TW.DLL",
                                     @"%windir%\system32\PT6800U.DLL",
                                     @"%windir%\system32\PT680W.DLL"}, null));
            // Codes unique to this entry, with three files.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Patriot 780",
                new String[] { "vid_04a7&pid_0499" },
                new String[] { "3E324610-CB7F-4B95-8F75-83B71B32CB39", "0D6640BE-59AA-4FBB-8277-935D806C13BC" },
                null, new String[]{  @"%windir%\system32\PT780.DLL",
                                     @"%windir%\system32\PT780TW.DLL",
                                     @"%windir%\system32\PT780W.DLL"}, null));
            #endregion

            #region 2SAN
            // Two VIDs, one installer code and two files.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 510",
                new String[] { "vid_04a7&pid_047C", "vid_04a7&pid_0446" },
                new String[] { "4C2BB796-A02C-4AD5-847C-0FC307EB79D1", "3F1042C6-C576-4A00-BEA3-62AB12A3FDD5" },
                new String[] { "2838D8DF850447F4EB1FEF1690F158A4" },
                new String[] { @"%windir%\system32\X510.DLL", @"%windir%\system32\dm510.dll" }, null));

            // VID and product codes only.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 515",
                new String[] { "vid_04a7&pid_0495" },
                new String[] { "FB3888EF-464F-489B-A2BF-456CAECA3DC2", "D3E11850-70A4-495D-9302-986894E4DBF5" }, null));

            // VID and product codes only.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 520",
                new String[] { "vid_04a7&pid_0447" },
                new String[] { "0E8D487D-CD52-4E16-AE8B-8DF549CE4541", "26F979F9-19E1-4A75-A37C-ADC4D039F3E4" }, null));

            // Same product codes as Patriot 680, plus its own installer code and five files.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 632",
                new String[] { "vid_04a7&pid_0476" },
                new String[] { "02D9B2EE-04E4-4483-9D11-289794C69DFD", "7BF9632D-0345-4A67-8CAE-EED9A0C32839" },
                new String[] { "EE2B9D204E403844D9118279496CD9DF" }, new String[]{  @"%windir%\system32\DM632.DLL",
                                                                                    @"%windir%\system32\DM632KERN.DLL",
                                                                                    @"%windir%\system32\DM632TW.DLL",
                                                                                    @"%windir%\system32\DM632U.DLL",
                                                                                    @"%windir%\system32\DM632W.DLL" }, null));

            // DocuMate 3640 and 3460 hold identical VIDs and product codes under different names.
            // Both entries remain, and the all-entries lookups return those values once.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 3640",
                new String[] { "vid_04a7&pid_04B3" },
                new String[] { "8EA65E41-0A2A-4138-B8F3-79559F1EE07B", "1876C099-61F3-4EE4-97C5-BA75372365B7" }, null));

            // Two files and no installer code.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 752",
                new String[] { "vid_04a7&pid_049A" },
                new String[] { "372D202B-C22D-4D6A-A0FF-31F4ECBF7840", "B07B95E2-6DC2-4CB2-9874-76C1C87E7847" },
                null, new String[]{  @"%windir%\system32\DM752.DLL",
                                     @"%windir%\system32\DM752TW.DLL"}, null));
            #endregion

            #region 4SAN
            // Its VIDs repeat shorter strings found on other entries, so de-duplication returns
            // them once.
            _items.ReplaceOrAddItem(new InstalledItem("XP450",
                new String[] { "vid_04a7&pid_049", "vid_04a7&pid_042" },
                new String[] { "54E65872-682B-4201-8DFE-3A77F5E624F8", "BFC10887-2001-417D-8106-931C9EA968C4" },
                null, new String[]{  @"%windir%\system32\XP450.DLL",
                                     @"%windir%\system32\XP450TW.DLL",
                                     @"%windir%\system32\XP450U.DLL",
                                     @"%windir%\system32\XP450W.DLL"}, null));

            // 'vid_04a7&pid_048' and 'vid_04a7&pid_047' are also stored on other entries.
            _items.ReplaceOrAddItem(new InstalledItem("XP470",
                new String[] { "vid_04a7&pid_048", "vid_04a7&pid_047" },
                new String[] { "0DC83E50-C943-4365-9ABE-18C9A5383D0D", "5449B59D-A048-4920-B48F-1150EB9FB307" },
                null, new String[]{  @"%windir%\system32\XP470.DLL",
                                     @"%windir%\system32\XP470TW.DLL",
                                     @"%windir%\system32\XP470U.DLL",
                                     @"%windir%\system32\XP470W.DLL"}, null));

            // DocuMate 150, 152 and 162 share one installer code, so Get_Install_Codes_Count
            // counts it once.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 150",
                new String[] { "vid_04a7&pid_049C" },
                new String[] { "69CD7340-2142-47BE-ADBA-824AA8BC1B73", "B95EB328-C345-4E10-B0FE-C52DB297B66A" },
                new String[] { "0437DC962412EB74DAAB28A48ACBB137" }));

            // Same VID family and codes as 150, with four files added.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 152",
                new String[] { "vid_04a7&pid_0477" },
                new String[] { "69CD7340-2142-47BE-ADBA-824AA8BC1B73", "B95EB328-C345-4E10-B0FE-C52DB297B66A" },
                new String[] { "0437DC962412EB74DAAB28A48ACBB137" }, new String[]{  @"%windir%\system32\DM152.DLL",
                                                                                    @"%windir%\system32\DM152TW.DLL",
                                                                                    @"%windir%\system32\DM152U.DLL",
                                                                                    @"%windir%\system32\DM152W.DLL"}, null));

            // Same product and installer codes as 150 and 152, with no files.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 162",
                new String[] { "vid_04a7&pid_049D" },
                new String[] { "69CD7340-2142-47BE-ADBA-824AA8BC1B73", "B95EB328-C345-4E10-B0FE-C52DB297B66A" },
                new String[] { "0437DC962412EB74DAAB28A48ACBB137" }));

            // Four files, including OADM250.DLL.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 250",
                new String[] { "vid_04a7&pid_049", "vid_04a7&pid_044" },
                new String[] { "A1D947B5-7310-4F13-AA4D-545AA53B81F7", "C88B1CA7-C5AF-43EB-8F5B-D8258F12DA06" },
                null,
                new String[] { @"%windir%\system32\DM250.DLL", @"%windir%\system32\DM250TW.DLL", @"%windir%\system32\DM250W.DLL", @"%windir%\system32\OADM250.DLL" }, null));

            // Same product codes as the Patriot 430 and DocuMate 150 group.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 252",
                new String[] { "vid_04a7&pid_048", "vid_04a7&pid_044" },
                new String[] { "69CD7340-2142-47BE-ADBA-824AA8BC1B73", "B95EB328-C345-4E10-B0FE-C52DB297B66A" },
                null, new String[]{  @"%windir%\system32\DM252.DLL",
                                     @"%windir%\system32\DM252TW.DLL",
                                     @"%windir%\system32\DM252W.DLL"}, null));

            // '262' and '262i' below are whole-string different names, so a lookup for one never
            // returns the other.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 262",
                new String[] { "vid_04a7&pid_048", "vid_04a7&pid_044" },
                new String[] { "467F620C-5EE7-4474-BE64-F91391D0BA27", "77895B3C-4640-41C9-BF6B-B74B496EB5CF" },
                new String[] { "C026F7647EE54744EB469F31190DAB72" },
                new String[]{ 
                                        @"%windir%\system32\DM262.DLL",
                                        @"%windir%\system32\DM262TW.DLL",
                                        @"%windir%\system32\DM262W.DLL"
                }, null));

            // Installer code of its own, with no files.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 272",
                new String[] { "vid_04a7&pid_048", "vid_04a7&pid_047" },
                new String[] { "4DE5809B-B4C2-4375-9200-52DCDD6E5B7B", "7D363F5A-83C7-48F5-9269-0FDE943F5AD9" },
                new String[] { "B9085ED42C4B5734290025CDDDE6B5B7" }));

            // Distinct VID, codes and installer code from the plain 262.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 262i",
                new String[] { "vid_04a7&pid_04A7" },
                new String[] { "0907DC2A-2F39-4DA5-81C2-74683E679B0A", "29B308E4-E3A6-4D0E-AA92-2878836ADE9E" },
                new String[] { "A2CD709093F25AD4182C4786E376B9A0" }));

            // Same values as the DocuMate 3640 entry above, kept as a separate entry under this
            // name.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 3460",
                new String[] { "vid_04a7&pid_04B3" },
                new String[] { "8EA65E41-0A2A-4138-B8F3-79559F1EE07B", "1876C099-61F3-4EE4-97C5-BA75372365B7" }, null));

            // Two VIDs and one installer code.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 742",
                new String[] { "vid_04a7&pid_08AF", "vid_04a7&pid_04B0" },
                new String[] { "94F81EFD-15F3-40F2-BA36-EBE028580A99", "DEBECBD4-CD6F-417C-A636-7F808B4ED1CE" },
                new String[] { "DFE18F493F512F04AB63BE0E8285A099" }));

            // VID and product codes only.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 765",
                new String[] { "vid_04a7&pid_04A8" },
                new String[] { "3E3EC7AF-280F-4738-BFE9-A409C70B41E7", "4F4C7CCF-E2B2-438D-B35B-03EB826F7871" }, null));

            // DocuMate 3850 and Strobe 350 store only 'vid_04a7' as their VID, and Get_VIDS
            // returns that string once even though both entries hold it.
            _items.ReplaceOrAddItem(new InstalledItem("Xerox DocuMate 3850",
                new String[] { "vid_04a7" },
                new String[] { "92A35151-0463-4cd8-9091-7660F5C1B469", "4B6891B7-4DE1-43b0-AA3B-6B45C922C893" }, null));

            // Last entry added, so its values come last in every all-entries lookup.
            _items.ReplaceOrAddItem(new InstalledItem("Velbevan Strobe 350",
                new String[] { "vid_04a7" },
                new String[] { "351C4755-F07D-4f31-BE9E-EEF784B70991", "61E89AE6-5858-49e1-BC7B-4F64C463A807" }, null));
            #endregion
            #endregion
        }
    }
}
