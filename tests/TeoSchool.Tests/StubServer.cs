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
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            DataDir = TempDir();
            process = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(RepoRoot, "stubs", "stub_server.py")}\" --port {Port} --data \"{DataDir}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            process.StandardOutput.ReadLine();
        }

        public int Port { get; }

        public string DataDir { get; }

        public string Url => $"http://127.0.0.1:{Port}/";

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

        public static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "teo-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public void Dispose()
        {
            try { process.Kill(); } catch (InvalidOperationException) { }
            Thread.Sleep(50);
        }
    }
}
