using Xunit;

namespace Velbevan.Utilities.ManualRemover.Tests
{
    public class GlobalsTests
    {
        [Fact]
        public void CatalogueAnswersQueriesAndTakesAdditions()
        {
            Assert.Contains("Velbevan Onetouch 7300", Globals.Get_Product_Name());
            Assert.Equal(new string[] { "BCDA28CF-BDE3-49BE-AB50-87FD47CA4559", "15255EDF-81AC-40B9-9733-3DEC02CB7A89" }, Globals.Get_Product_Codes("velbevan onetouch 7300"));
            Assert.Equal(new string[] { "95E067871F09BF746AFE62584F53DFB6" }, Globals.Get_Install_Codes("Xerox DocuMate 700"));
            Assert.Equal(new string[] { "vid_04a7&pid_0321", "vid_04a7&pid_044A" }, Globals.Get_VIDS(new string[] { "Velbevan 8100 Scanner Driver", "Xerox 6400" }));
            Assert.Equal(new string[] { @"%windir%\system32\VIZ7300.DLL" }, Globals.Get_Files("Velbevan Onetouch 7300"));
            Assert.Contains(@"%programfiles%\Velbevan", Globals.Get_Folders());
            Assert.Equal(new string[] { "OneTouch 4.0 Monitor" }, Globals.Get_Services(new string[] { "OneTouch 4.0", "OneTouch 4.6" }));

            Globals.AddProductCodes("J9 Scanner", new string[] { "J9-PC" });
            Globals.AddInstallCodes("j9 scanner", new string[] { "J9IC" });
            Globals.UpdateOrAddItem(new Globals.InstalledItem("J9 SCANNER", new string[] { "vid_j9" }, new string[] { "J9-PC" }, null, new string[] { "J9.DLL" }, new string[] { "J9 Folder" }));
            Assert.Equal(new string[] { "J9-PC" }, Globals.Get_Product_Codes("J9 Scanner"));
            Assert.Equal(new string[] { "J9IC" }, Globals.Get_Install_Codes("J9 Scanner"));
            Assert.Equal(new string[] { "vid_j9" }, Globals.Get_VIDS("J9 Scanner"));
            Assert.Equal(new string[] { "J9.DLL" }, Globals.Get_Files("J9 Scanner"));
            Assert.Equal(new string[] { "J9 Folder" }, Globals.Get_Folders("J9 Scanner"));

            Globals.ReplaceOrAddItem(new Globals.InstalledItem("J9 Scanner", null, new string[] { "J9-NEW" }, null));
            Assert.Equal(new string[] { "J9-NEW" }, Globals.Get_Product_Codes("J9 Scanner"));
            Assert.Empty(Globals.Get_Files("J9 Scanner"));
        }
    }
}
