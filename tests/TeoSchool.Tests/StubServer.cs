/*
 * Test helpers shared by several classes. The fixture launches stubs/stub_server.py with python3
 * on a free loopback port and gives it a temp data folder. Static helpers locate the repository
 * root, pick a free port, create a temp folder, and build an AppDomain whose config file carries
 * given appSettings. The constructor returns only after reading the first line the stub writes to
 * standard output. Dispose kills the process.
 */
namespace TeoSchool.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>Starts stubs/stub_server.py on a free loopback port for one test class (IClassFixture).</summary>
    public sealed class StubServer : IDisposable
    {
        private readonly Process process;

        public StubServer()
        {
            Port = FreePort();
            DataDir = TempDir();
            process = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(RepoRoot, "stubs", "stub_server.py")}\" --port {Port} --data \"{DataDir}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            // Blocks until the stub prints its first line; ReadLine returns null if the process
            // exits first, and the constructor returns in both cases.
            process.StandardOutput.ReadLine();
        }

        public int Port { get; }

        public string DataDir { get; }

        public string Url => $"http://127.0.0.1:{Port}/";

        /// <summary>
        /// Climbs from the assembly folder one parent at a time until a folder holding
        /// TeoSchool.sln is found. TrimEnd removes the trailing separator so that GetDirectoryName
        /// moves up a level instead of only dropping that separator.
        /// </summary>
        public static string RepoRoot
        {
            get
            {
                var dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "TeoSchool.sln")))
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                return dir;
            }
        }

        /// <summary>
        /// Binding port 0 lets the operating system choose; the listener is stopped before
        /// returning so the caller can bind that port itself.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string TempDir()
        {
            // The "N" GUID format gives 32 hex digits with no dashes, so every call makes a new
            // folder under the system temp path.
            var dir = Path.Combine(Path.GetTempPath(), "teo-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// An AppDomain over the test folder whose config file holds these appSettings, given as
        /// key, value, key, value...; the code reads its addresses from there.
        /// </summary>
        public static AppDomain DomainWithSettings(string name, params string[] keysAndValues)
        {
            var config = Path.Combine(TempDir(), "app.config");
            var settings = new System.Text.StringBuilder();
            // Keys and values are paired by index, so ("A","1","B","2") gives two add elements;
            // the array must have an even length.
            for (int i = 0; i < keysAndValues.Length; i += 2)
                settings.Append($"<add key=\"{keysAndValues[i]}\" value=\"{keysAndValues[i + 1]}\" />");
            File.WriteAllText(config, $"<configuration><appSettings>{settings}</appSettings></configuration>");
            // ApplicationBase stays the test folder so the new domain loads the same assemblies;
            // ConfigurationFile is what makes configuration reads in that domain see these
            // settings.
            return AppDomain.CreateDomain(name, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
        }

        public void Dispose()
        {
            try { process.Kill(); } catch (InvalidOperationException) { }
            Thread.Sleep(50);
        }
    }
}
