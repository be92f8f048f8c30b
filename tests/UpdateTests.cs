/*
 * Tests the catalogue web update through a loopback server that the default web proxy points at,
 * so the update request is answered locally. The tests cover merging an update file into the
 * catalogue and an unreachable server leaving the catalogue unchanged. They also cover a cancel
 * that arrives while the update request is held open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Velbevan.Utilities.ManualRemover.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// The update file is INI-like. A semicolon starts a comment, even after a value. Sections
        /// name scanners, values are comma-separated lists, and quotes keep a comma inside a single
        /// value, as the Folder line shows.
        /// </summary>
        private const string UpdateFile =
            "; catalogue update\r\n" +
            "[Velbevan Test 999]\r\n" +
            "ProductCode = AAAA-1111, BBBB-2222 ; two codes\r\n" +
            "VID = vid_04a7&pid_0999\r\n" +
            "File = %windir%\\system32\\T999.DLL\r\n" +
            "Folder = \"%programfiles%\\Velbevan T999, Inc\"\r\n" +
            "Service = T999 Monitor\r\n" +
            "[OneTouch 4.6]\r\n" +
            "InstallCode = 0437DC962412EB74DAAB28A48ACBB999\r\n" +
            "File = %windir%\\system32\\OT46.DLL\r\n";

        [Fact]
        public void WebUpdateAddsNewScannersAndMergesIntoCataloguedOnes()
        {
            using (new LoopbackServer(UpdateFile))
            {
                // The server is disposed right after the update, so the lookups below read the
                // merged catalogue and not the network.
                Assert.True(new Remover().DoWebUpdate());
            }

            Assert.Contains("Velbevan Test 999", Globals.Get_Product_Name());
            Assert.Equal(new string[] { "AAAA-1111", "BBBB-2222" }, Globals.Get_Product_Codes("Velbevan Test 999"));
            Assert.Equal(new string[] { "vid_04a7&pid_0999" }, Globals.Get_VIDS("Velbevan Test 999"));
            Assert.Equal(new string[] { @"%windir%\system32\T999.DLL" }, Globals.Get_Files("Velbevan Test 999"));
            Assert.Equal(new string[] { @"%programfiles%\Velbevan T999, Inc" }, Globals.Get_Folders("Velbevan Test 999"));
            Assert.Equal(new string[] { "T999 Monitor" }, Globals.Get_Services("Velbevan Test 999"));
            // For a scanner already catalogued, the update adds its install code and file while
            // the product code it already had stays.
            Assert.Contains("0437DC962412EB74DAAB28A48ACBB999", Globals.Get_Install_Codes("OneTouch 4.6"));
            Assert.Contains(@"%windir%\system32\OT46.DLL", Globals.Get_Files("OneTouch 4.6"));
            Assert.Contains("AF8B1525-17EF-4D2E-A018-8D79CE260BA8", Globals.Get_Product_Codes("OneTouch 4.6"));
        }

        [Fact]
        public void UnreachableServerLeavesTheCatalogueAsItWas()
        {
            // Binding to port 0 and then stopping yields a port that is now closed, so the proxy
            // connection is refused.
            TcpListener Closed = new TcpListener(IPAddress.Loopback, 0);
            Closed.Start();
            int Port = ((IPEndPoint)Closed.LocalEndpoint).Port;
            Closed.Stop();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", Port);
            string[] Names = Globals.Get_Product_Name();
            string[] Codes = Globals.Get_Product_Codes();

            // DoWebUpdate reports the failure by returning false rather than throwing.
            Assert.False(new Remover().DoWebUpdate());

            Assert.Equal(Names, Globals.Get_Product_Name());
            Assert.Equal(Codes, Globals.Get_Product_Codes());
        }

        [Fact]
        public void CancelDuringTheUpdateEndsAsCanceled()
        {
            Scratch.NewFolder();
            string Dll = Scratch.File(@"%windir%\system32\VIZ7300.DLL");
            List<string> Messages = new List<string>();
            ManualResetEvent Complete = new ManualResetEvent(false);
            Remover Remover = new Remover();
            Remover.EventUpdateStatus += delegate (string Message) { lock (Messages) { Messages.Add(Message); } };
            Remover.EventRemovalComplete += delegate () { Complete.Set(); };

            using (LoopbackServer Server = new LoopbackServer(string.Empty))
            {
                // Holding the answer back keeps the update request open, so the cancel below lands
                // while the update is still in progress.
                Server.Release.Reset();
                Remover.RunRemovalAsync(new RemovalSettings { AutomaticUpdate = true });
                Assert.True(Server.Requested.WaitOne(30000));
                Remover.CancelRemoval();
                Server.Release.Set();
                Assert.True(Complete.WaitOne(30000));
            }

            // A cancel during the update ends with the canceled message and no items removed or
            // failed, and the completion event is still raised.
            Assert.Contains("Removal Canceled", Messages);
            Assert.Empty(Remover.ItemsRemoved);
            Assert.Empty(Remover.ItemsFailed);
            Assert.False(Remover.IsRunning);
            Assert.True(File.Exists(Dll));

            // The same remover can run again after a cancel, and this time it deletes the file.
            Remover.RunRemoval(new RemovalSettings());
            Assert.False(File.Exists(Dll));
        }
    }
}
