/*
 * Writes HKLM keys for two product lines and their installed applications, plus log and non-log
 * files in roaming AppData for two apps. The static constructor does all of this once per test
 * process. Seed has no body; calling it just makes that constructor run before a test reads the
 * config.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace ReportIssue.Tests
{
    /// <summary>
    /// Seeds the registry and AppData once, before anything reads the config: product line 1036
    /// (Ellemex 2020, the ControlCenter's install folder) and 1024 (Ellemex 11, the ControlCenter's
    /// name and version) are installed.
    /// </summary>
    static class TestMachine
    {
        public const string SharedKey = @"Software\Ellemex\Shared";
        /// <summary>
        /// A new GUID each run keeps the install folder unique, so an args.txt left by an earlier
        /// run cannot satisfy the launcher check.
        /// </summary>
        public static readonly string NccInstallDir = Path.Combine(Path.GetTempPath(), "ncc-" + Guid.NewGuid().ToString("N"));
        public static readonly string Roaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        /// <summary>
        /// CreateSubKey opens existing keys, so a repeated run overwrites the same values instead
        /// of failing.
        /// </summary>
        static TestMachine()
        {
            SetValues(Registry.LocalMachine, @"Software\Ellemex\Ellemex 2020\Shared", "FamilyLanguage", "de-DE");
            SetValues(Registry.LocalMachine, @"Software\Ellemex\Ellemex 11\Shared", "FamilyLanguage", "en-US");
            const string apps2020 = @"Software\Ellemex\Ellemex 2020\Installer\Applications\";
            SetValues(Registry.LocalMachine, apps2020 + "BurningROM", "ProductName", "Ellemex Burning ROM", "ProductVersion", "22.0.1", "ELLEMEX.APPID", 10);
            SetValues(Registry.LocalMachine, apps2020 + "Recode", "ProductName", "Ellemex Recode", "ProductVersion", "22.0.2", "ELLEMEX.APPID", 12);
            SetValues(Registry.LocalMachine, apps2020 + "Foreign", "ProductName", "Other App", "ProductVersion", "1.0", "ELLEMEX.APPID", 99);
            // Under the 2020 line the NCC entry holds only its id, with its install folder in the
            // UserProperties subkey; its name and version live under the 11 line.
            SetValues(Registry.LocalMachine, apps2020 + "NCC", "ELLEMEX.APPID", 63);
            SetValues(Registry.LocalMachine, apps2020 + @"NCC\UserProperties", "INSTALLDIR", NccInstallDir);
            const string ncc = @"Software\Ellemex\Ellemex 11\Installer\Applications\NCC";
            SetValues(Registry.LocalMachine, ncc, "ProductName", "Ellemex ControlCenter", "ProductVersion", "11.0.5", "ELLEMEX.APPID", 63);

            // Each folder mixes .log files with other files, so log collection sees both kinds.
            WriteFiles(Path.Combine(Roaming, "Ellemex", "Ellemex 2020", "Ellemex Burning ROM"), "EllemexHistory.log", "other.txt");
            WriteFiles(Path.Combine(Roaming, "Ellemex", "Ellemex 2020", "Ellemex Recode", "Xml", "Logs"), "a.log", "b.log", "notes.txt");
        }

        /// <summary>
        /// Calling this empty method forces the static constructor to run first.
        /// </summary>
        public static void Seed()
        {
        }

        public static void SetValues(RegistryKey root, string path, params object[] namesAndValues)
        {
            using (RegistryKey key = root.CreateSubKey(path))
            {
                // Arguments alternate name and value, so four items set two values; an int is
                // stored as a DWORD, and an odd count throws IndexOutOfRangeException after the
                // earlier pairs are written.
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    key.SetValue((string) namesAndValues[i], namesAndValues[i + 1]);
                }
            }
        }

        public static void WriteFiles(string folder, params string[] names)
        {
            Directory.CreateDirectory(folder);
            foreach (string name in names)
            {
                // Each file holds "content of " plus its name, so files are distinguishable; an
                // existing file is overwritten.
                File.WriteAllText(Path.Combine(folder, name), "content of " + name);
            }
        }
    }
}
