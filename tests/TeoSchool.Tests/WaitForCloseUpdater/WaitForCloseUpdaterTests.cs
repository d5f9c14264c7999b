/*
 * Runs the WaitForCloseUpdater program end to end under mono, in a fresh temporary folder seeded
 * with small text files named like the application's. Each test prepares files, runs the program
 * with an option string, then checks the exit code, the error output, and which files exist and
 * what they contain. The "-v" option raises the version and stages "New"-prefixed copies, "-d"
 * removes those copies, and a run with no option swaps staged copies in, deletes updater files and
 * starts the application.
 */
namespace TeoSchool.Tests.WaitForCloseUpdater
{
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using Xunit;

    /// <summary>Runs the built WaitForCloseUpdater.exe with mono in a folder laid out like the application's.</summary>
    public class WaitForCloseUpdaterTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own empty folder,
        /// which the constructor then fills.
        /// </summary>
        private readonly string appDir = StubServer.TempDir();

        public WaitForCloseUpdaterTests()
        {
            // Run passes only the relative exe name and sets the working directory to this folder,
            // so the program must be copied here.
            File.Copy(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "WaitForCloseUpdater.exe"), Path.Combine(appDir, "WaitForCloseUpdater.exe"));
            File.WriteAllText(Path.Combine(appDir, "TeoSchool.exe"), "old exe");
            File.WriteAllText(Path.Combine(appDir, "MelnoDex.dll"), "old dll");
            File.WriteAllText(Path.Combine(appDir, "TeoSchool.exe.config"), "<configuration/>");
            File.WriteAllText(Path.Combine(appDir, "update.exe"), "updater");
        }

        private Process Run(string args)
        {
            // Standard error is redirected so a failing test can read the exception text.
            var process = Process.Start(new ProcessStartInfo("mono", "WaitForCloseUpdater.exe " + args)
            {
                WorkingDirectory = appDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // This waits at most 30 seconds, and the process is returned even if it is still
            // running.
            process.WaitForExit(30000);
            return process;
        }

        private string AppFile(string name) => Path.Combine(appDir, name);

        [Fact]
        public void VersionOptionRaisesMinorVersionAndStagesCopies()
        {
            // Only the first line changes: "3.9.2" has its minor part raised from 9 to 10 and its
            // third part dropped, giving "3.10".
            File.WriteAllLines(AppFile("version.txt"), new[] { "3.9.2", "1.4", "2.0" });

            var process = Run("-v");

            Assert.Equal(0, process.ExitCode);
            Assert.Equal(new[] { "3.10", "1.4", "2.0" }, File.ReadAllLines(AppFile("version.txt")));
            // Staged copies keep the content of their originals, while update.exe and the updater
            // itself are not staged.
            Assert.Equal("old dll", File.ReadAllText(AppFile("NewMelnoDex.dll")));
            Assert.True(File.Exists(AppFile("NewTeoSchool.exe")));
            Assert.True(File.Exists(AppFile("NewTeoSchool.exe.config")));
            Assert.False(File.Exists(AppFile("Newupdate.exe")));
            Assert.False(File.Exists(AppFile("NewWaitForCloseUpdater.exe")));
        }

        [Fact]
        public void DeleteOptionRemovesStagedCopies()
        {
            File.WriteAllLines(AppFile("version.txt"), new[] { "3.9" });
            // This first run creates the staged copies that "-d" must delete, leaving the
            // originals in place.
            Run("-v");

            Assert.Equal(0, Run("-d").ExitCode);

            Assert.False(File.Exists(AppFile("NewMelnoDex.dll")));
            Assert.False(File.Exists(AppFile("NewTeoSchool.exe")));
            Assert.True(File.Exists(AppFile("MelnoDex.dll")));
        }

        [Fact]
        public void VersionOptionWithoutVersionFileFails()
        {
            var process = Run("-v");

            Assert.NotEqual(0, process.ExitCode);
            Assert.Contains("FileNotFoundException", process.StandardError.ReadToEnd());
        }

        [Fact]
        public void BareRunReplacesFilesRemovesUpdatersAndStartsTheApplication()
        {
            // The program compiled into NewTeoSchool.exe writes started.txt, which shows that the
            // swapped-in application was launched.
            File.WriteAllText(AppFile("marker.cs"), "class P { static void Main() { System.IO.File.WriteAllText(\"started.txt\", \"ok\"); } }");
            Process.Start(new ProcessStartInfo("mcs", "-out:NewTeoSchool.exe marker.cs") { WorkingDirectory = appDir, UseShellExecute = false }).WaitForExit();
            File.WriteAllText(AppFile("NewMelnoDex.dll"), "new dll");
            // Newtonsoft.Json.dll already begins with "New", so the later checks confirm that it
            // is neither replaced by nor consumed as a staged copy.
            File.WriteAllText(AppFile("Newtonsoft.Json.dll"), "json");
            File.WriteAllText(AppFile("NewNewtonsoft.Json.dll"), "new json");
            File.WriteAllText(AppFile("$update.exe"), "x");
            File.WriteAllText(AppFile("miniupdate.exe"), "x");

            Assert.Equal(0, Run(string.Empty).ExitCode);

            Assert.Equal("new dll", File.ReadAllText(AppFile("MelnoDex.dll")));
            Assert.False(File.Exists(AppFile("NewTeoSchool.exe")));
            Assert.Equal("json", File.ReadAllText(AppFile("Newtonsoft.Json.dll")));
            Assert.True(File.Exists(AppFile("NewNewtonsoft.Json.dll")));
            Assert.False(File.Exists(AppFile("update.exe")));
            Assert.False(File.Exists(AppFile("$update.exe")));
            Assert.False(File.Exists(AppFile("miniupdate.exe")));
            // The application starts in the background, so this polls up to 100 times at 100 ms
            // intervals, about 10 seconds in all.
            for (int i = 0; i < 100 && !File.Exists(AppFile("started.txt")); i++)
            {
                Thread.Sleep(100);
            }

            Assert.True(File.Exists(AppFile("started.txt")));
        }
    }
}
