/*
 * Runs whole removals against seeded registry keys and files in a fresh scratch folder. Each test
 * checks what is deleted, what is left and what the remover reports. Each test seeds entries the
 * catalogue names alongside look-alikes it does not, then asserts both sides. The tests rely on
 * Unix tools such as ln and /bin/sleep and on forward-slash paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace Velbevan.Utilities.ManualRemover.Tests
{
    public class RemoverTests
    {
        /// <summary>
        /// These paths end in a backslash so that a key name can be appended directly.
        /// </summary>
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string Products = @"SOFTWARE\Classes\Installer\Products\";
        private const string Usb = @"SYSTEM\CurrentControlSet\Enum\USB\";
        private static readonly RegistryKey Machine = Registry.LocalMachine;

        [Fact]
        public void FullRemovalRemovesEveryCataloguedScannerAndKeepsTheRest()
        {
            Scratch.NewFolder();
            Scratch.Key(Machine, Uninstall + "{FULL-7300}", "DisplayName", "Velbevan Onetouch 7300");
            Scratch.Key(Machine, Products + "FULLC0DE7300", "ProductName", "Velbevan Onetouch 7300");
            Scratch.Key(Machine, Uninstall + "{FULL-OTHER}", "DisplayName", "Other Product");
            string Dll = Scratch.File(@"%windir%\system32\VIZ7300.DLL");
            Scratch.File(@"%programfiles%\Velbevan\sub\a.txt");
            string Folder = Environment.ExpandEnvironmentVariables(@"%programfiles%\Velbevan");
            string Other = Scratch.File(@"%windir%\system32\OTHER.DLL");
            string Linked = Scratch.File(@"%windir%\linked\b.txt");
            // A symbolic link inside the catalogued folder points at a folder outside it. The test
            // expects the folder removal to delete the link without following it, so the linked
            // file survives.
            Process.Start("ln", "-s " + Path.GetDirectoryName(Linked.Replace('\\', '/')) + " " + Folder.Replace('\\', '/') + "/link").WaitForExit();

            // Default settings leave Scanners null, so every catalogued scanner is removed.
            Remover Remover = Scratch.Run(new RemovalSettings());

            Assert.False(Scratch.KeyExists(Machine, Uninstall + "{FULL-7300}"));
            Assert.False(Scratch.KeyExists(Machine, Products + "FULLC0DE7300"));
            Assert.False(File.Exists(Dll));
            Assert.False(Directory.Exists(Folder));
            // Removed registry keys are reported with the root name and a trailing backslash, and
            // are compared here ignoring case.
            Assert.Contains(@"HKEY_LOCAL_MACHINE\" + Uninstall + @"{FULL-7300}\", Remover.ItemsRemoved, StringComparer.OrdinalIgnoreCase);
            Assert.Contains(@"HKEY_LOCAL_MACHINE\" + Products + @"FULLC0DE7300\", Remover.ItemsRemoved, StringComparer.OrdinalIgnoreCase);
            Assert.Contains(Dll, Remover.ItemsRemoved);
            // Folder removal reports the file, its subfolder and the folder itself, each as a
            // separate item.
            Assert.Contains(Path.Combine(Folder, "sub", "a.txt"), Remover.ItemsRemoved);
            Assert.Contains(Path.Combine(Folder, "sub"), Remover.ItemsRemoved);
            Assert.Contains(Folder, Remover.ItemsRemoved);
            // The count matches the list length, and more items are scanned than removed because
            // look-alike entries are scanned and kept.
            Assert.Equal(Remover.ItemsRemoved.Length, Remover.ItemsRemovedCount);
            Assert.Equal(0, Remover.ItemsFailedCount);
            Assert.True(Remover.ItemsScannedCount > Remover.ItemsRemovedCount);

            Assert.True(Scratch.KeyExists(Machine, Uninstall + "{FULL-OTHER}"));
            Assert.True(File.Exists(Other));
            Assert.True(File.Exists(Linked));
        }

        [Fact]
        public void ChosenScannersAloneAreRemoved()
        {
            Scratch.NewFolder();
            // Both scanners get an uninstall entry and a USB device key; only the entries of the
            // chosen scanner may go.
            Scratch.Key(Machine, Uninstall + "{CHOSEN-6400}", "DisplayName", "Xerox 6400");
            Scratch.Key(Machine, Usb + @"vid_04a7&pid_044a\CHOSEN", "DeviceDesc", "Xerox 6400");
            Scratch.Key(Machine, Uninstall + "{CHOSEN-7300}", "DisplayName", "Velbevan Onetouch 7300");
            Scratch.Key(Machine, Usb + @"vid_04a7&pid_0444\CHOSEN", "DeviceDesc", "Velbevan Onetouch 7300");
            string Dll = Scratch.File(@"%windir%\system32\6400D.DLL");
            string Other = Scratch.File(@"%windir%\system32\VIZ7300.DLL");
            string SharedFolder = Path.GetDirectoryName(Scratch.File(@"%programfiles%\Velbevan\a.txt").Replace('\\', '/'));

            Remover Remover = Scratch.Run(new RemovalSettings { Scanners = new string[] { "Xerox 6400" } });

            Assert.False(Scratch.KeyExists(Machine, Uninstall + "{CHOSEN-6400}"));
            // The device key is removed at its VID/PID level, not just the instance subkey below
            // it.
            Assert.False(Scratch.KeyExists(Machine, Usb + "vid_04a7&pid_044a"));
            Assert.False(File.Exists(Dll));
            Assert.Contains(Dll, Remover.ItemsRemoved);

            Assert.True(Scratch.KeyExists(Machine, Uninstall + "{CHOSEN-7300}"));
            Assert.True(Scratch.KeyExists(Machine, Usb + "vid_04a7&pid_0444"));
            Assert.True(File.Exists(Other));
            // The program folder that a full removal deletes is left standing when only this
            // scanner is chosen.
            Assert.True(Directory.Exists(SharedFolder));
        }

        [Fact]
        public void InstallOnlyRemovalLeavesDevicesAndFolders()
        {
            Scratch.NewFolder();
            Scratch.Key(Machine, Uninstall + "{INSTALLONLY-7300}", "DisplayName", "Velbevan Onetouch 7300");
            Scratch.Key(Machine, Usb + @"vid_04a7&pid_0444\INSTALLONLY", "DeviceDesc", "Velbevan Onetouch 7300");
            string Dll = Scratch.File(@"%windir%\system32\VIZ7300.DLL");
            string Folder = Path.GetDirectoryName(Scratch.File(@"%programfiles%\Velbevan\a.txt").Replace('\\', '/'));

            // Install-only skips device and folder removal but still deletes uninstall entries and
            // catalogued files.
            Scratch.Run(new RemovalSettings { RemoveInstallOnly = true });

            Assert.False(Scratch.KeyExists(Machine, Uninstall + "{INSTALLONLY-7300}"));
            Assert.False(File.Exists(Dll));
            Assert.True(Scratch.KeyExists(Machine, Usb + @"vid_04a7&pid_0444\INSTALLONLY"));
            Assert.True(Directory.Exists(Folder));
        }

        [Fact]
        public void HeuristicRemovalMatchesPublisherProductNameAndDriverStore()
        {
            Scratch.NewFolder();
            string DriverStore = @"SOFTWARE\Microsoft\Windows\CurrentVersion\DIFx\DriverStore\vel_1";
            Scratch.Key(Machine, Uninstall + "{HEUR-PUB}", "Publisher", "Velbevan, Inc.");
            Scratch.Key(Machine, Products + "HEURC0DE", "ProductName", "Velbevan PaperScan");
            Scratch.Key(Machine, DriverStore, "ManufacturerName", "Velbevan");
            Scratch.Key(Machine, Uninstall + "{HEUR-OTHER}", "Publisher", "Other Corp");

            // Without heuristics the look-alike publisher, product name and driver store entries
            // all survive. The second run on the same keys shows that the heuristics alone remove
            // them.
            Scratch.Run(new RemovalSettings());

            Assert.True(Scratch.KeyExists(Machine, Uninstall + "{HEUR-PUB}"));
            Assert.True(Scratch.KeyExists(Machine, Products + "HEURC0DE"));
            Assert.True(Scratch.KeyExists(Machine, DriverStore));

            Scratch.Run(new RemovalSettings { UseHeruistics = true });

            Assert.False(Scratch.KeyExists(Machine, Uninstall + "{HEUR-PUB}"));
            Assert.False(Scratch.KeyExists(Machine, Products + "HEURC0DE"));
            Assert.False(Scratch.KeyExists(Machine, DriverStore));
            // An entry from an unrelated publisher is kept even with heuristics on.
            Assert.True(Scratch.KeyExists(Machine, Uninstall + "{HEUR-OTHER}"));
        }

        [Fact]
        public void BackgroundRemovalReportsProgressAndCompletion()
        {
            Scratch.NewFolder();
            string Dll = Scratch.File(@"%windir%\system32\VIZ7300.DLL");
            string Other = Scratch.File(@"%windir%\system32\OTHER.DLL");
            List<string> Messages = new List<string>();
            ManualResetEvent Checked = new ManualResetEvent(false);
            ManualResetEvent Complete = new ManualResetEvent(false);
            Remover Remover = new Remover();
            // The handler blocks until Checked is set, so the removal cannot finish before
            // IsRunning is asserted true. The list is locked because the handler may run off the
            // test thread.
            Remover.EventUpdateStatus += delegate (string Message) { Checked.WaitOne(); lock (Messages) { Messages.Add(Message); } };
            Remover.EventRemovalComplete += delegate () { Complete.Set(); };

            Remover.RunRemovalAsync(new RemovalSettings { Scanners = new string[] { "Velbevan Onetouch 7300" } });
            Assert.True(Remover.IsRunning);
            Checked.Set();

            // Waits up to a minute for the completion event; IsRunning must be false once it has
            // fired.
            Assert.True(Complete.WaitOne(60000));
            Assert.False(Remover.IsRunning);
            Assert.Contains("Deleting files", Messages);
            Assert.Contains("Removal Complete", Messages);
            Assert.Contains(Dll, Remover.ItemsRemoved);
            Assert.False(File.Exists(Dll));
            Assert.True(File.Exists(Other));
        }

        [Fact]
        public void LogHoldsTheSearchesAndTheSummary()
        {
            string Root = Scratch.NewFolder();
            string Dll = Scratch.File(@"%windir%\system32\VIZ7300.DLL");
            string Other = Scratch.File(@"%windir%\system32\OTHER.DLL");
            string LogFile = Path.Combine(Root, "removal.log");

            // Verbose logging writes the search details that the assertions below look for, such
            // as the value-matching section.
            Remover Remover = Scratch.Run(new RemovalSettings { Scanners = new string[] { "Velbevan Onetouch 7300" }, CreateLog = true, LogLevel = (int)RegistrySearch.LogLevels.Verbose, LogFilePath = LogFile });
            // The log is read only after Dispose, and the test expects it to end with the closing
            // line by then.
            Remover.Dispose();

            string Log = File.ReadAllText(LogFile);
            Assert.StartsWith("Begin Log File", Log);
            Assert.Contains("File " + Dll + " deleted", Log);
            Assert.Contains("In value matching:" + Environment.NewLine, Log);
            Assert.Contains("\t\tDisplayName" + Environment.NewLine, Log);
            // The removed items are written one per line under a heading, in the same order as
            // ItemsRemoved.
            Assert.Contains("==Items Removed==" + Environment.NewLine + string.Join(Environment.NewLine, Remover.ItemsRemoved), Log);
            Assert.Contains("Items removed: " + Remover.ItemsRemovedCount, Log);
            Assert.Contains("Items scanned: " + Remover.ItemsScannedCount, Log);
            Assert.EndsWith("End Log File" + Environment.NewLine, Log);
            Assert.True(File.Exists(Other));
        }

        [Fact]
        public void RunningProgramIsStoppedBeforeItsFileIsDeleted()
        {
            string Root = Scratch.NewFolder();
            string Program = Path.Combine(Root, "RunningMonitor.exe");
            string OtherProgram = Path.Combine(Root, "Other.exe");
            // Copies of sleep give two running processes whose executable paths are known; only
            // the first is catalogued below.
            File.Copy("/bin/sleep", Program);
            File.Copy("/bin/sleep", OtherProgram);
            Process Running = Process.Start(Program, "60");
            Process Other = Process.Start(OtherProgram, "60");
            // The catalogue entry holds only a file path. The test expects the process running
            // from that file to be stopped and the file deleted, while the other copy keeps
            // running.
            Globals.UpdateOrAddItem(new Globals.InstalledItem("Running Scanner", null, null, null, new string[] { Program }, null));

            try
            {
                Remover Remover = Scratch.Run(new RemovalSettings { Scanners = new string[] { "Running Scanner" } });

                Assert.True(Running.WaitForExit(10000));
                Assert.False(File.Exists(Program));
                Assert.Contains(Program, Remover.ItemsRemoved);
                Assert.False(Other.HasExited);
                Assert.True(File.Exists(OtherProgram));
            }
            finally
            {
                // Kills whichever copy is still running, so a failed assertion does not leave
                // sleep processes behind for 60 seconds.
                foreach (Process Started in new Process[] { Running, Other })
                {
                    if (!Started.HasExited)
                    {
                        Started.Kill();
                    }
                }
            }
        }
    }
}
