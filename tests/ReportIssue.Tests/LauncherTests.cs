/*
 * Checks that launching the control center runs the NCC.exe found under the seeded install folder
 * with a start-page argument. It also checks that opening a file or folder throws for neither a
 * nonexistent path nor null.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using brataza.ReportIssue.Helper;
using Xunit;

namespace ReportIssue.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void LaunchNccStartsTheUpdatePageOfTheConfiguredControlCenter()
        {
            TestMachine.Seed();
            string folder = Path.Combine(TestMachine.NccInstallDir, "Ellemex ControlCenter");
            string argsFile = Path.Combine(TestMachine.NccInstallDir, "args.txt");
            Directory.CreateDirectory(folder);
            string ncc = Path.Combine(folder, "NCC.exe");
            // NCC.exe is written as a shell script that writes its arguments into args.txt and is
            // then marked executable, so the launch leaves a file to inspect.
            File.WriteAllText(ncc, "#!/bin/sh\necho \"$@\" > '" + argsFile + "'\n");
            Process.Start("chmod", "+x '" + ncc + "'").WaitForExit();

            EllemexAppLauncher.LaunchNCC();

            // Polls up to 100 times at 100 ms, about ten seconds, because the script may write its
            // file after LaunchNCC returns.
            for (int i = 0; i < 100 && !File.Exists(argsFile); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("STARTPAGE=UPDATE", File.ReadAllText(argsFile).Trim());
        }

        [Fact]
        public void OpenFileOrFolderIgnoresAMissingPath()
        {
            EllemexAppLauncher.OpenFileOrFolder(Path.Combine(Path.GetTempPath(), "missing", "file.log"));
            EllemexAppLauncher.OpenFileOrFolder(null);
        }
    }
}
