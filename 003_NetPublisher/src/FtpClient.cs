using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace NetPublisher
{
    /// <summary>
    /// A plain FTP client over sockets: one control connection, binary passive uploads into the
    /// current remote folder. Every protocol line goes to Trace, which the window's log shows.
    /// </summary>
    internal class FtpClient : IDisposable
    {
        /// <summary>
        /// A refused command; the message is the server's reply, such as "550 No such file or directory.".
        /// </summary>
        public class FtpException : Exception
        {
            public FtpException(string message) : base(message)
            {
            }

            public FtpException(string message, Exception innerException) : base(message, innerException)
            {
            }
        }

        private const int BufferSize = 8192;
        private static readonly Regex PassiveRegex = new Regex(@"(\d+),(\d+),(\d+),(\d+),(\d+),(\d+)");
        private readonly string _server;
        private readonly string _userName;
        private readonly string _password;
        private TcpClient _client;
        private StreamReader _reader;
        private StreamWriter _writer;

        public FtpClient(string server, string userName, string password)
        {
            _server = server;
            _userName = userName;
            _password = password;
            Port = 21;
        }

        public int Port { get; set; }

        /// <summary>
        /// Raised for each chunk sent: Progress is the bytes of that chunk, FilePath the full local path.
        /// </summary>
        public event EventHandler<ProcessDoneEventArgs> FileUploadingProcess;

        /// <summary>
        /// Opens a new control connection (closing any earlier one) and logs in in binary mode. A
        /// refused connection throws SocketException, a refused login FtpException.
        /// </summary>
        public void Login()
        {
            Close();
            _client = new TcpClient(_server, Port);
            var stream = _client.GetStream();
            _reader = new StreamReader(stream, new UTF8Encoding(false));
            _writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
            Expect(ReadReply(), 220);
            var reply = SendCommand("USER " + _userName);
            if (reply.StartsWith("331", StringComparison.Ordinal))
                reply = SendCommand("PASS " + _password);
            Expect(reply, 230);
            Expect(SendCommand("TYPE I"), 200);
        }

        /// <summary>
        /// Throws FtpException when the folder does not exist.
        /// </summary>
        public void ChangeDir(string dir)
        {
            Expect(SendCommand("CWD " + dir), 250);
        }

        public void MakeDir(string dir)
        {
            Expect(SendCommand("MKD " + dir), 257);
        }

        /// <summary>
        /// Stores the file under its own name in the current remote folder over a passive data
        /// connection.
        /// </summary>
        public void Upload(string localPath)
        {
            try
            {
                var reply = SendCommand("PASV");
                Expect(reply, 227);
                var address = PassiveRegex.Match(reply).Groups;
                var host = String.Join(".", address[1].Value, address[2].Value, address[3].Value, address[4].Value);
                var port = Int32.Parse(address[5].Value, CultureInfo.InvariantCulture) * 256 + Int32.Parse(address[6].Value, CultureInfo.InvariantCulture);
                using (var input = File.OpenRead(localPath))
                using (var data = new TcpClient(host, port))
                {
                    Expect(SendCommand("STOR " + Path.GetFileName(localPath)), 125, 150);
                    using (var output = data.GetStream())
                    {
                        var buffer = new byte[BufferSize];
                        int count;
                        while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, count);
                            if (FileUploadingProcess != null)
                                FileUploadingProcess(this, new ProcessDoneEventArgs(0, count, localPath));
                        }
                    }
                }
                Expect(ReadReply(), 226, 250);
            }
            catch (IOException ex)
            {
                throw new FtpException("Upload failed: " + localPath, ex);
            }
            catch (SocketException ex)
            {
                throw new FtpException("Upload failed: " + localPath, ex);
            }
        }

        public void Dispose()
        {
            Close();
        }

        private void Close()
        {
            if (_client == null) return;
            try
            {
                if (_client.Connected)
                    SendCommand("QUIT");
            }
            catch (IOException)
            {
            }
            catch (FtpException)
            {
            }
            _client.Close();
            _client = null;
        }

        private string SendCommand(string command)
        {
            if (_client == null) throw new FtpException("Not connected to " + _server);
            Trace.WriteLine(command.StartsWith("PASS ", StringComparison.Ordinal) ? "PASS ****" : command);
            _writer.WriteLine(command);
            return ReadReply();
        }

        /// <summary>
        /// Reads a whole reply, multi-line ones included, and returns its last line ("250 ...").
        /// </summary>
        private string ReadReply()
        {
            string line;
            do
            {
                line = _reader.ReadLine();
                if (line == null) throw new FtpException("Connection closed by " + _server);
                Trace.WriteLine(line);
            }
            while (line.Length < 4 || line[3] == '-' || !Char.IsDigit(line[0]));
            return line;
        }

        private static void Expect(string reply, params int[] codes)
        {
            foreach (var code in codes)
            {
                if (reply.StartsWith(code.ToString(CultureInfo.InvariantCulture), StringComparison.Ordinal))
                    return;
            }
            throw new FtpException(reply);
        }
    }
}
