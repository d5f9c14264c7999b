/*
 * Runs pyftpdlib as a child python3 process for one test class. It serves a fresh temp folder as
 * root on a free loopback port, with one user allowed to write (-w). The constructor returns only
 * once a TCP connection to the port succeeds, trying 100 times with 100 ms pauses (about ten
 * seconds), and throws otherwise. Dispose kills the process and waits up to five seconds for it to
 * exit.
 */
namespace TeoSchool.Tests.NetPublisher
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>Starts Debian's pyftpdlib on a free loopback port with a temp root and one writable user.</summary>
    public sealed class FtpServerFixture : IDisposable
    {
        public const string User = "bob";
        public const string Password = "secret";
        private readonly Process process;

        public FtpServerFixture()
        {
            Port = StubServer.FreePort();
            Root = StubServer.TempDir();
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {Port} -w -d \"{Root}\" -u {User} -P {Password}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // The empty handlers, together with asynchronous reading, keep both redirected pipes
            // drained, so the server never blocks once a pipe buffer fills.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    // A successful connect means the server is listening; the probe connection is
                    // disposed at once.
                    using (new TcpClient("127.0.0.1", Port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("pyftpdlib did not start (is python3-pyftpdlib installed?)");
        }

        public int Port { get; }

        public string Root { get; }

        public void Dispose()
        {
            // Kill throws InvalidOperationException if the process has already exited; that case
            // is ignored so the wait still runs.
            try { process.Kill(); } catch (InvalidOperationException) { }
            process.WaitForExit(5000);
        }
    }
}
