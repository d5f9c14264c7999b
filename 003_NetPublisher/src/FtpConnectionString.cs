/*
 * Parses an FtpServer=user:pass@server[:port]/path line into read-only parts. A line that does not
 * match, or equals the sample placeholder, leaves IsValid false and every part null.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace NetPublisher
{
    public class FtpConnectionString
	{
		#region Static Fields
	    
	    /// <summary>
	    /// Unanchored, so text before FtpServer= is ignored; the lazy password stops at the first @
	    /// followed by server characters. "FtpServer=bob:x1@host:21/in" gives bob, x1, host, 21,
	    /// in.
	    /// </summary>
	    private static readonly Regex ConnectionStringRegex = new Regex (@"FtpServer=(?<User>[\w-]+):(?<Pass>.+?)@(?<Server>[\w\.-]+)(:(?<Port>\d+))?/?(?<Path>.*)", RegexOptions.Compiled);

		#endregion

		#region Fields

		private readonly string _userName;
		private readonly string _password;
		private readonly string _server;
		private readonly string _path;
	    private readonly bool _isValid;
		private readonly int? _port;

        #endregion

		#region Properties

	    public string UserName
	    {
	        get { return _userName; }
	    }

	    public string Password
	    {
	        get { return _password; }
	    }

	    public string Server
	    {
	        get { return _server; }
	    }

	    public string Path
	    {
	        get { return _path; }
	    }

        public bool IsValid
        {
            get { return _isValid; }
        }

		public int? Port
		{
			get { return _port; }
		}

		public bool IsSelected { get; set; }

		#endregion

		#region Constructors

		public FtpConnectionString (string lineToParse)
		{
			//Default Value Skip
			if (lineToParse == "@FtpServer=user:password@ftp.server.com/path")
				return;

			var match = ConnectionStringRegex.Match (lineToParse);

			// Returns before _isValid is set, so callers must check IsValid before using the
			// parts.
			if (!match.Success)
				return;

			_isValid = true;
			_userName =	match.Groups["User"].Value;
			_password = match.Groups["Pass"].Value;
			_server = match.Groups["Server"].Value;
			_path = match.Groups["Path"].Value;

			// The Port group is empty when no :digits follow the server, which leaves Port null.
			if (match.Groups["Port"] != null && !string.IsNullOrWhiteSpace(match.Groups["Port"].Value))
				_port = int.Parse(match.Groups["Port"].Value, CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
