using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

// The catalogue and the registry are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velbevan.Utilities.ManualRemover.Tests
{
    /// <summary>
    /// Seeds keys, files and folders for a test: a new scratch folder per call, with the
    /// catalogue's folder variables pointing into it.
    /// </summary>
    static class Scratch
    {
        /// <summary>
        /// Creates an empty folder and points %windir%, %programfiles% and the like into it.
        /// </summary>
        public static string NewFolder()
        {
            string Root = Path.Combine(Path.GetTempPath(), "manualremover-" + Guid.NewGuid().ToString("N"));
            foreach (string Variable in new string[] { "windir", "programfiles", "programfiles(x86)", "homedrive", "allusersprofile" })
            {
                Environment.SetEnvironmentVariable(Variable, Path.Combine(Root, Variable));
            }
            Directory.CreateDirectory(Root);
            return Root;
        }

        /// <summary>
        /// Creates the file at a catalogue path such as %windir%\system32\X.DLL and returns the
        /// expanded path, as the removal reports it.
        /// </summary>
        public static string File(string CataloguePath)
        {
            string FileName = Environment.ExpandEnvironmentVariables(CataloguePath);
            Directory.CreateDirectory(Path.GetDirectoryName(FileName.Replace('\\', '/')));
            System.IO.File.WriteAllText(FileName, "x");
            return FileName;
        }

        /// <summary>
        /// Creates the key with one string value and closes it, so the removal sees it.
        /// </summary>
        public static void Key(RegistryKey Root, string KeyPath, string ValueName, string Data)
        {
            RegistryKey Key = Root.CreateSubKey(KeyPath);
            Key.SetValue(ValueName, Data);
            Key.Close();
        }

        public static bool KeyExists(RegistryKey Root, string KeyPath)
        {
            RegistryKey Key = Root.OpenSubKey(KeyPath);
            if (Key == null)
            {
                return false;
            }
            Key.Close();
            return true;
        }

        /// <summary>
        /// Runs a removal as a caller does and returns the remover with its results.
        /// </summary>
        public static Remover Run(RemovalSettings Settings)
        {
            Remover Remover = new Remover();
            Remover.RunRemoval(Settings);
            return Remover;
        }
    }
}
