/*
 * Parses the command-line switches into a RemovalSettings and runs one removal synchronously,
 * echoing each status message to the console. It then prints each removed and failed item and the
 * three counts, and disposes the remover. Any argument that is not a known switch is taken as a
 * scanner name.
 */
using System;
using System.Collections.Generic;
using Velbevan.Utilities.ManualRemover;

namespace Velbevan.Utilities.ManualRemover.Example
{
    /// <summary>
    /// Command-prompt caller of the removal library.
    /// Usage: ManualRemoverExample [--install-only] [--heuristics] [--update] [--log FILE] [scanner name ...]
    /// With no scanner names, every catalogued scanner is removed.
    /// </summary>
    class Program
    {
        static void Main(string[] Args)
        {
            RemovalSettings settings = new RemovalSettings();
            List<string> scanners = new List<string>();

            // Switches and scanner names may appear in any order. The --log case advances the loop
            // index itself, so the argument after it is taken as the path and never as a scanner
            // name.
            for (int i = 0; i < Args.Length; i++)
            {
                switch (Args[i])
                {
                    case "--install-only":
                        settings.RemoveInstallOnly = true;
                        break;
                    case "--heuristics":
                        settings.UseHeruistics = true;
                        break;
                    case "--update":
                        settings.AutomaticUpdate = true;
                        break;
                    case "--log":
                        settings.CreateLog = true;
                        // Level 3 is Verbose on the RemovalSettings scale, so --log always asks
                        // for the fullest log.
                        settings.LogLevel = 3;
                        settings.LogFilePath = Args[++i];
                        break;
                    default:
                        scanners.Add(Args[i]);
                        break;
                }
            }
            // An empty list becomes null, which RemovalSettings treats as removing every
            // catalogued scanner; for example, running with no arguments, or with only switches,
            // gives a full removal.
            settings.Scanners = scanners.Count > 0 ? scanners.ToArray() : null;

            Remover remover = new Remover();
            // Subscribed before RunRemoval so that status messages raised during the run reach the
            // console.
            remover.EventUpdateStatus += delegate(string Message) { Console.WriteLine(Message); };
            remover.RunRemoval(settings);

            // These lists are read after RunRemoval has returned, when the synchronous run has
            // finished filling them.
            foreach (string item in remover.ItemsRemoved)
            {
                Console.WriteLine("Removed: " + item);
            }
            foreach (string item in remover.ItemsFailed)
            {
                Console.WriteLine("Failed: " + item);
            }
            Console.WriteLine("Items removed: " + remover.ItemsRemovedCount + ", failed: " + remover.ItemsFailedCount + ", scanned: " + remover.ItemsScannedCount);
            remover.Dispose();
        }
    }
}
