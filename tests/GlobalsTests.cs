/*
 * Checks that the static scanner catalogue answers lookups by one name, by a list of names and
 * with no argument. It also checks that entries added at run time show up through the same
 * lookups. The catalogue is process-wide, so the entries added here stay for any test that runs
 * later.
 */
using Xunit;

namespace Velbevan.Utilities.ManualRemover.Tests
{
    public class GlobalsTests
    {
        [Fact]
        public void CatalogueAnswersQueriesAndTakesAdditions()
        {
            Assert.Contains("Velbevan Onetouch 7300", Globals.Get_Product_Name());
            // Lookups ignore letter case: this name is written in lower case yet finds the
            // catalogued entry.
            Assert.Equal(new string[] { "BCDA28CF-BDE3-49BE-AB50-87FD47CA4559", "15255EDF-81AC-40B9-9733-3DEC02CB7A89" }, Globals.Get_Product_Codes("velbevan onetouch 7300"));
            Assert.Equal(new string[] { "95E067871F09BF746AFE62584F53DFB6" }, Globals.Get_Install_Codes("Xerox DocuMate 700"));
            // Passing several names returns the values of all of them together, in the order the
            // names are given.
            Assert.Equal(new string[] { "vid_04a7&pid_0321", "vid_04a7&pid_044A" }, Globals.Get_VIDS(new string[] { "Velbevan 8100 Scanner Driver", "Xerox 6400" }));
            Assert.Equal(new string[] { @"%windir%\system32\VIZ7300.DLL" }, Globals.Get_Files("Velbevan Onetouch 7300"));
            Assert.Contains(@"%programfiles%\Velbevan", Globals.Get_Folders());
            Assert.Equal(new string[] { "OneTouch 4.0 Monitor" }, Globals.Get_Services(new string[] { "OneTouch 4.0", "OneTouch 4.6" }));

            Globals.AddProductCodes("Added Scanner", new string[] { "ADDED-PC" });
            Globals.AddInstallCodes("added scanner", new string[] { "ADDEDIC" });
            // UpdateOrAddItem merges into the entry added above under a differently cased name.
            // The codes set by AddProductCodes and AddInstallCodes stay beside the new VIDs, files
            // and folders, and the repeated product code is not listed twice.
            Globals.UpdateOrAddItem(new Globals.InstalledItem("ADDED SCANNER", new string[] { "vid_added" }, new string[] { "ADDED-PC" }, null, new string[] { "ADDED.DLL" }, new string[] { "Added Folder" }));
            Assert.Equal(new string[] { "ADDED-PC" }, Globals.Get_Product_Codes("Added Scanner"));
            Assert.Equal(new string[] { "ADDEDIC" }, Globals.Get_Install_Codes("Added Scanner"));
            Assert.Equal(new string[] { "vid_added" }, Globals.Get_VIDS("Added Scanner"));
            Assert.Equal(new string[] { "ADDED.DLL" }, Globals.Get_Files("Added Scanner"));
            Assert.Equal(new string[] { "Added Folder" }, Globals.Get_Folders("Added Scanner"));

            // ReplaceOrAddItem discards the earlier entry instead of merging: the product codes
            // are replaced, and the files given before come back as an empty array rather than
            // null.
            Globals.ReplaceOrAddItem(new Globals.InstalledItem("Added Scanner", null, new string[] { "ADDED-NEW" }, null));
            Assert.Equal(new string[] { "ADDED-NEW" }, Globals.Get_Product_Codes("Added Scanner"));
            Assert.Empty(Globals.Get_Files("Added Scanner"));
        }
    }
}
