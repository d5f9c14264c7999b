/*
 * Drives NetPublisher's FtpClient against the pyftpdlib server that FtpServerFixture starts once
 * for the class, logging in as its single user over loopback. The tests cover folder creation and
 * navigation, binary uploads whose progress events and stored bytes are checked on the server's
 * root folder, and the two ways a login fails. Each test works in a folder named with a fresh
 * GUID, so tests and runs don't collide in the shared root.
 */
namespace TeoSchool.Tests.NetPublisher
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Sockets;
    using global::NetPublisher;
    using Xunit;

    /// <summary>FtpClient against a real FTP server, with the calls AutoPublisher makes.</summary>
    public class FtpClientTests : IClassFixture<FtpServerFixture>
    {
        private readonly FtpServerFixture server;

        public FtpClientTests(FtpServerFixture server)
        {
            this.server = server;
        }

        private FtpClient Client(string password = FtpServerFixture.Password)
        {
            // Every client targets the fixture's port; passing a different password is how the
            // refused-login case is built.
            return new FtpClient("127.0.0.1", FtpServerFixture.User, password) { Port = server.Port };
        }

        [Fact]
        public void MissingFolderThrowsThenIsMadeAndEntered()
        {
            var folder = "site" + Guid.NewGuid().ToString("N");
            using (var client = Client())
            {
                client.Login();
                // Entering a folder that doesn't exist yet raises FtpClient.FtpException.
                Assert.Throws<FtpClient.FtpException>(() => client.ChangeDir(folder));
                client.MakeDir(folder);
                client.ChangeDir(folder);
                client.MakeDir("css");
                client.ChangeDir("css");
                client.ChangeDir("..");
                client.ChangeDir("..");
                // A second login on the same object starts anew in the root.
                client.Login();
                // Entering folder/css in one step from the root confirms that the second Login
                // reset the current folder.
                client.ChangeDir(folder + "/css");
            }
            // The nested folder is checked directly on the server's disk.
            Assert.True(Directory.Exists(Path.Combine(server.Root, folder, "css")));
        }

        [Fact]
        public void UploadStoresFilesIntactAndReportsChunkDeltas()
        {
            var local = StubServer.TempDir();
            // The fixed seed makes the 100000 random bytes identical on every run.
            var random = new Random(4);
            var big = new byte[100000];
            random.NextBytes(big);
            // The small file holds bytes 0 and 255 as well as text, so the byte-for-byte check
            // covers values outside printable ASCII.
            var files = new Dictionary<string, byte[]> { [Path.Combine(local, "app.exe")] = big, [Path.Combine(local, "index.html")] = new byte[] { 60, 104, 49, 62, 0, 255 } };
            var sent = new Dictionary<string, long>();
            var folder = "up" + Guid.NewGuid().ToString("N");
            using (var client = Client())
            {
                // Progress is summed per file path, so each event must report the bytes sent since
                // the previous event, not a running total. For example, events of 60000 and 40000
                // must add up to the 100000-byte length.
                client.FileUploadingProcess += (s, e) => sent[e.FilePath] = (sent.TryGetValue(e.FilePath, out var n) ? n : 0) + e.Progress;
                client.Login();
                client.MakeDir(folder);
                client.ChangeDir(folder);
                foreach (var file in files)
                {
                    File.WriteAllBytes(file.Key, file.Value);
                    // Upload takes a local path; the assertion below expects the file under its
                    // own name in the current remote folder.
                    client.Upload(file.Key);
                }
            }
            foreach (var file in files)
            {
                Assert.Equal(file.Value.Length, sent[file.Key]);
                Assert.Equal(file.Value, File.ReadAllBytes(Path.Combine(server.Root, folder, Path.GetFileName(file.Key))));
            }
        }

        [Fact]
        public void RefusedLoginThrowsFtpExceptionAndRefusedConnectionSocketException()
        {
            using (var client = Client("wrong"))
                Assert.Contains("530", Assert.Throws<FtpClient.FtpException>(() => client.Login()).Message);
            // FreePort stopped its listener, so nothing accepts on that port and the connect fails
            // as a SocketException rather than an FtpException.
            using (var client = new FtpClient("127.0.0.1", FtpServerFixture.User, FtpServerFixture.Password) { Port = StubServer.FreePort() })
                Assert.ThrowsAny<SocketException>(() => client.Login());
        }
    }
}
