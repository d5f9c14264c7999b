/*
 * Checks how NetPublisher reads its publish settings. It covers the solution path and FTP server
 * lines that PublishFileParser.Create reads from the config file beside the assembly, and the
 * split of a single server line by FtpConnectionString. It also covers PrevFileInfo.IsNewer, which
 * decides whether a file has changed since a snapshot was taken.
 */
namespace TeoSchool.Tests.NetPublisher
{
    using System;
    using System.IO;
    using global::NetPublisher;
    using Xunit;

    /// <summary>PublishFiles.txt reading, server lines and the change check behind "New only".</summary>
    public class PublishFileParserTests
    {
        [Fact]
        public void CreateReadsSolutionPathAndServerLines()
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var config = Path.Combine(baseDir, PublishFileParser.PublishConfigFile);
            // The two SolutionPath lines differ in letter case. The expected folder comes from the
            // later one, so the key is matched regardless of case and later lines win.
            File.WriteAllLines(config, new[]
            {
                "@SolutionPath=/nowhere", "@solutionpath=../site", "",
                "@FtpServer=bob:pw@127.0.0.1:2121/www", "@FtpServer=user:password@ftp.server.com/path", "bin/*.dll",
            });
            try
            {
                // The config file is deleted in finally, so a failing assertion can't leave it
                // behind for other tests.
                var parser = PublishFileParser.Create();

                // "../site" resolves against the parent of the base directory; for a base of
                // /x/bin/ it gives /x/site.
                Assert.Equal(Path.Combine(new DirectoryInfo(baseDir).Parent.FullName, "site"), parser.SolutionFolder);
                Assert.Equal(2, parser.FtpServers.Count);
                Assert.Equal("127.0.0.1", parser.FtpServers[0].Server);
                // The rejected server line is still kept in the list, which is why Count is 2.
                Assert.False(parser.FtpServers[1].IsValid);
                Assert.Empty(parser.Files);
            }
            finally
            {
                File.Delete(config);
            }
        }

        [Theory]
        [InlineData("@FtpServer=web-1:p:w@ftp.example.org:2121/www/site one", true, "web-1", "p:w", "ftp.example.org", 2121, "www/site one")]
        [InlineData("@FtpServer=bob:pw@ftp.example.org", true, "bob", "pw", "ftp.example.org", null, "")]
        [InlineData("@FtpServer=bob.smith:pw@ftp.example.org/www", false, null, null, null, null, null)]
        [InlineData("@FtpServer=user:password@ftp.server.com/path", false, null, null, null, null, null)]
        public void ConnectionStringSplitsServerLine(string line, bool valid, string user, string password, string server, int? port, string path)
        {
            // In the first case the user ends at the first colon and the password "p:w" keeps its
            // own colon. The port is read after the host, and the rest, spaces included, becomes
            // the path. Without a port, Port is null and Path is empty. A dot in the user name, or
            // the line in the last case, makes the line invalid, and every part is then null.
            var connection = new FtpConnectionString(line);

            Assert.Equal(valid, connection.IsValid);
            Assert.Equal(user, connection.UserName);
            Assert.Equal(password, connection.Password);
            Assert.Equal(server, connection.Server);
            Assert.Equal(port, connection.Port);
            Assert.Equal(path, connection.Path);
        }

        [Theory]
        [InlineData(".html", "<p>1</p>", false, false)]
        [InlineData(".html", "<p>1</p>", true, false)]
        [InlineData(".html", "<p>2</p>", true, true)]
        [InlineData(".png", "<p>1</p>", true, true)]
        [InlineData(".png", "<p>22</p>", false, true)]
        public void IsNewerComparesSizeTimeAndTextContent(string extension, string newContent, bool touched, bool expected)
        {
            var file = new FileInfo(Path.Combine(StubServer.TempDir(), "page" + extension));
            File.WriteAllText(file.FullName, "<p>1</p>");
            File.SetLastWriteTime(file.FullName, new DateTime(2020, 1, 1));
            // The snapshot is taken after forcing a fixed write time, so the later write can keep
            // or change that time on purpose.
            var previous = new PrevFileInfo(new FileInfo(file.FullName));

            File.WriteAllText(file.FullName, newContent);
            File.SetLastWriteTime(file.FullName, touched ? new DateTime(2021, 1, 1) : new DateTime(2020, 1, 1));

            // "<p>2</p>" has the same length as "<p>1</p>", so size alone can't reveal the change.
            // For .html a new time with the same text gives false while changed text gives true,
            // so text content decides. For .png a new time alone gives true, and a size change
            // gives true even with the old time.
            Assert.Equal(expected, previous.IsNewer(new FileInfo(file.FullName)));
        }
    }
}
