/*
 * Starts the NCC executable from its configured install folder, or opens an existing file or
 * folder with Process.Start, logging each launch to "general.rs".
 */
using brataza.EllemexConfiguration.Helper;
using System.Diagnostics;
using System.IO;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Launch Ellemex or its sub process.
    /// </summary>
    sealed class EllemexAppLauncher
    {
        /// <summary>
        /// Lanuch NCC.exe
        /// </summary>
        public static void LaunchNCC()
        {
            // The folder comes from the configuration accessor's location for the NCC application
            // id.
            string nccExePath = Path.Combine(EllemexConfigAccessor.Instance.GetEllemexApplicationLocation(EllemexConfigAccessor.EllemexApplicationId.NCC), "NCC.exe");
            Logger.Log("Launch NCC from " + nccExePath, "general.rs");
            Process.Start(nccExePath, "STARTPAGE=UPDATE");
        }

        public static void OpenFileOrFolder(string path)
        {
            // A null path, or one naming no existing file or folder, is silently ignored.
            if (path != null && (Directory.Exists(path) || File.Exists(path)))
            {
                Logger.Log("Open file or folder at " + path, "general.rs");
                Process.Start(path);
            }
        }

    }
}
