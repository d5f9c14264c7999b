/*
 * Runs HttpDownloader against a python3 http.server on a free local port that serves a temporary
 * folder holding a 12000-byte teo-school/update.exe. The tests check progress events and the saved
 * bytes, check that setting Cancel in a progress handler stops the download, and check that a file
 * the server lacks ends with errors. Each test instance gets its own folder, port and server
 * process, and Dispose kills that process.
 */
namespace TeoSchool.Tests.MelnoDex
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;
    using global::MelnoDex.Update;
    using Xunit;

    /// <summary>
    /// The updater's downloads from a plain static file server (python3 -m http.server) serving a
    /// folder laid out as the README describes.
    /// </summary>
    public sealed class HttpDownloaderTests : IDisposable
    {
        private readonly string root = StubServer.TempDir();
        /// <summary>
        /// Byte i holds i modulo 256, so a shifted or cut copy fails the byte-for-byte comparison.
        /// </summary>
        private readonly byte[] update = Enumerable.Range(0, 12000).Select(i => (byte)i).ToArray();
        private readonly Process process;
        private readonly int port;

        public HttpDownloaderTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "teo-school"));
            File.WriteAllBytes(Path.Combine(root, "teo-school", "update.exe"), update);
            port = StubServer.FreePort();
            process = Process.Start(new ProcessStartInfo("python3", $"-m http.server {port} --bind 127.0.0.1 --directory \"{root}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Draining both redirected streams keeps the server's request log from filling a pipe
            // and stalling it.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Waits until the server accepts connections, trying up to 100 times 50 ms apart
            // (about 5 seconds); if it never answers, the downloads fail instead.
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// Runs one download to its end: every progress event is recorded and has Cancel set to the
        /// cancel argument, and the test fails unless DownloadFinished is raised within 10 seconds.
        /// </summary>
        private HttpDownloader Download(string name, string target, List<PercentChangedEventArgs> progress, bool cancel)
        {
            var downloader = new HttpDownloader(new Uri($"http://127.0.0.1:{port}/teo-school/{name}"), target);
            var finished = new ManualResetEventSlim();
            downloader.DownloadPercentChanged += (s, e) =>
            {
                progress.Add(e);
                e.Cancel = cancel;
            };
            downloader.DownloadFinished += (s, e) => finished.Set();
            downloader.StartAsync();
            Assert.True(finished.Wait(10000));
            return downloader;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DownloadsTheFileWithProgressAndStopsWhenCancelled(bool cancel)
        {
            var target = Path.Combine(root, "$update.exe");
            var progress = new List<PercentChangedEventArgs>();

            var downloader = Download("update.exe", target, progress, cancel);

            Assert.False(downloader.HasErrors);
            Assert.All(progress, e => Assert.Equal(12000, e.TotalBytes));
            if (cancel)
            {
                // Cancelling in the first event stops the download, so no further event follows
                // and the target holds exactly the bytes reported.
                Assert.Single(progress);
                Assert.True(progress[0].CompleteBytes < 12000);
                Assert.Equal(progress[0].CompleteBytes, new FileInfo(target).Length);
            }
            else
            {
                // The percentages never go down.
                Assert.Equal(progress.Select(e => e.Percents).OrderBy(p => p), progress.Select(e => e.Percents));
                Assert.Equal(new[] { 100, 12000 }, new[] { progress.Last().Percents, progress.Last().CompleteBytes });
                Assert.Equal(update, File.ReadAllBytes(target));
            }
        }

        [Fact]
        public void MissingFileFinishesWithErrors()
        {
            var progress = new List<PercentChangedEventArgs>();

            var downloader = Download("faq.xml", Path.Combine(root, "faq.xml"), progress, false);

            // The server answers 404 for the missing file, which sets HasErrors and raises no
            // progress event.
            Assert.True(downloader.HasErrors);
            Assert.Empty(progress);
        }

        public void Dispose()
        {
            try { process.Kill(); } catch (InvalidOperationException) { }
        }
    }
}
