/*
 * Exercises RegistrySearch against scratch keys created under the local machine and classes roots.
 * It covers wildcard expansion of key patterns, deleting the parent of a matched key, and the
 * scanned count. The Search helper lower-cases and sorts results, so the assertions do not depend
 * on enumeration order or stored casing.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace Velbevan.Utilities.ManualRemover.Tests
{
    public class RegistrySearchTests
    {
        private static readonly RegistryKey Machine = Registry.LocalMachine;

        /// <summary>
        /// Passes a null result straight through, so tests can tell an expansion that found nothing
        /// apart from a list of keys.
        /// </summary>
        private static string[] Search(RegistrySearch Search, RegistrySearchParamaters.RegistryKeyRoot Root, string Pattern)
        {
            RegistrySearchParamaters Paramaters = new RegistrySearchParamaters();
            Paramaters.KeyRoot = Root;
            Paramaters.RegistryKey = Pattern;
            string[] Results;
            Search.SearchRegistry(ref Paramaters, out Results);
            return Results == null ? null : Results.Select(Key => Key.ToLower()).OrderBy(Key => Key).ToArray();
        }

        [Fact]
        public void WildcardStandsForEverySubkeyAtItsLevel()
        {
            string Base = @"SOFTWARE\MRTest\Expand\UserData";
            Scratch.Key(Machine, Base + @"\S-1\Products\P1\InstallProperties", "DisplayName", "One");
            Scratch.Key(Machine, Base + @"\S-2\Products\P2\InstallProperties", "DisplayName", "Two");
            Scratch.Key(Machine, Base + @"\S-2\Components\C1", "Path", "Three");
            Scratch.Key(Registry.ClassesRoot, "MRTestRoot", "Name", "Four");
            RegistrySearch RegSearch = new RegistrySearch();
            RegistrySearchParamaters.RegistryKeyRoot Hklm = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;

            // Two wildcards expand level by level: every user-data subkey, then every product
            // under each. The Components key under S-2 is never reached, because the literal
            // Products part follows the first wildcard.
            Assert.Equal(new string[] { Base.ToLower() + @"\s-1\products\p1\installproperties", Base.ToLower() + @"\s-2\products\p2\installproperties" },
                Search(RegSearch, Hklm, Base + @"\|\Products\|\InstallProperties"));
            // A trailing wildcard yields the immediate subkeys themselves, with no trailing
            // backslash.
            Assert.Equal(new string[] { Base.ToLower() + @"\s-2\components", Base.ToLower() + @"\s-2\products" },
                Search(RegSearch, Hklm, Base + @"\S-2\|"));
            // A pattern with no wildcard yields its one key, with the trailing backslash trimmed.
            Assert.Equal(new string[] { Base.ToLower() }, Search(RegSearch, Hklm, Base + @"\"));
            // A bare wildcard lists the whole top level of the classes root, so only membership of
            // the seeded key is checked.
            Assert.Contains("mrtestroot", Search(RegSearch, RegistrySearchParamaters.RegistryKeyRoot.HKEY_CLASSES_ROOT, "|"));
            // A base key that does not exist, and a key with no subkeys, both expand to null
            // rather than to an empty array.
            Assert.Null(Search(RegSearch, Hklm, @"SOFTWARE\MRTest\Missing\|"));
            Assert.Null(Search(RegSearch, Hklm, Base + @"\S-2\Components\C1\|"));
        }

        [Fact]
        public void DeleteBackXSubkeysDeletesTheMatchedKeysParent()
        {
            string Base = @"SOFTWARE\MRTest\Back\UserData\S-1\Products\";
            Scratch.Key(Machine, Base + @"P1\InstallProperties", "DisplayName", "Target Scanner");
            Scratch.Key(Machine, Base + @"P2\InstallProperties", "DisplayName", "Other Scanner");
            RegistrySearchParamaters Paramaters = new RegistrySearchParamaters();
            Paramaters.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            Paramaters.RegistryKey = @"SOFTWARE\MRTest\Back\UserData\|\Products\|\InstallProperties";
            Paramaters.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchData;
            Paramaters.DataMatchValueName = "DisplayName";
            Paramaters.SetDataValueMatchText("target");
            Paramaters.ExactMatch = false;
            Paramaters.DeleteMatch = RegistrySearchParamaters.DeleteMatchMode.DeleteKey;
            // One step back means a data match on P1\InstallProperties deletes P1 itself. The
            // removed item is recorded as that parent path, with the root name in front and a
            // trailing backslash.
            Paramaters.DeleteBackXSubkeys = 1;
            RegistrySearch RegSearch = new RegistrySearch();

            RegSearch.SearchRegistry(ref Paramaters);

            Assert.False(Scratch.KeyExists(Machine, Base + "P1"));
            Assert.True(Scratch.KeyExists(Machine, Base + @"P2\InstallProperties"));
            Assert.Equal(new string[] { @"hkey_local_machine\" + Base.ToLower() + @"p1\" }, RegSearch.RemovedItems.Select(Key => Key.ToLower()).ToArray());
        }

        [Fact]
        public void EveryCandidateKeyCountsAsScanned()
        {
            // Three candidate keys sit under one wildcard and only one matches the key text, so a
            // scanned count of 3 shows that every candidate is counted, not just the match.
            foreach (string Name in new string[] { "Alpha", "Velbevan Backup", "Gamma" })
            {
                Scratch.Key(Machine, @"SOFTWARE\MRTest\Count\" + Name, "Name", Name);
            }
            RegistrySearchParamaters Paramaters = new RegistrySearchParamaters();
            Paramaters.KeyRoot = RegistrySearchParamaters.RegistryKeyRoot.HKEY_LOCAL_MACHINE;
            Paramaters.RegistryKey = @"SOFTWARE\MRTest\Count\|";
            Paramaters.MatchMode = RegistrySearchParamaters.MatchModeOptions.MatchKey;
            Paramaters.SetKeyMatchText("velbevan");
            Paramaters.ExactMatch = false;
            RegistrySearch RegSearch = new RegistrySearch();
            string[] Results;

            RegSearch.SearchRegistry(ref Paramaters, out Results);

            Assert.Single(Results);
            Assert.Equal(3, RegSearch.ScannedCount);
        }
    }
}
